/*
 * Lets the user order additional DMX credits and dongle features for a HASP dongle, and turns the
 * order into text. The constructor builds the feature list from default feature data. It then
 * queries the dongle through the extended access service to set the displayed DMX baseline and
 * passes the available feature bits to the feature manager. The XAML is loaded last. Changing the
 * additional credit count announces both that count and the derived total. Proceeding validates
 * the customer data, builds the order text around the service-generated order string, closes this
 * window and shows the text in a modal window.
 */
namespace Sympholight.Hasp {
    using Torverex.Base;
    using Torverex.Base.Protection;
    using Torverex.Dali.Annotations;
    using ActiproSoftware.Windows.Themes;
    using MessageBoxThemed;
    using System.ComponentModel;
    using System.Windows;
    using System.Collections.ObjectModel;
    using System.Runtime.CompilerServices;
    
    
    /// <summary>
    /// Interaktionslogik für OrderCreditsWindow.xaml
    /// </summary>
    public partial class OrderCreditsWindow : ActiproSoftware.Windows.Controls.Ribbon.RibbonWindow, INotifyPropertyChanged {

        /// <summary>
        /// HASP extended access
        /// </summary>
        private readonly IHaspExtendedAccess haspExtendedAccess = IoC.Get<IHaspExtendedAccess>();

        /// <summary>
        /// HASP serial number
        /// </summary>
        private readonly uint serialNo;

        /// <summary>
        /// Current automation credits
        /// </summary>
        private readonly int currentAutomationCredits;

        /// <summary>
        /// Current DMX credits
        /// </summary>
        private readonly int currentDmxCredits;

        /// <summary>
        /// Feature Manager
        /// </summary>
        private readonly DongleFeatures featureManager;

        /// <summary>
        /// Additional DMX credits
        /// </summary>
        private int additionalDmxCredits;

        /// <summary>
        /// Backing field for <see cref="FeatureList"/>.
        /// </summary>
        private ObservableCollection<DongleFeatureItem> featureList;

        /// <summary>
        /// Dongle Serial No
        /// </summary>
        private readonly string dongleSerialNo;

        /// <summary>
        /// Customer Name
        /// </summary>
        private string customerName;

        /// <summary>
        /// Customer Company
        /// </summary>
        private string customerCompany;

        /// <summary>
        /// Customer Email
        /// </summary>
        private string customerEmail;

        /// <summary>
        /// Customer Phone
        /// </summary>
        private string customerPhone;

        /// <summary>
        /// DMX credits read from the dongle
        /// </summary>
        private readonly int dongleDmxCredits;

        /// <summary>
        /// The caller's automation and DMX credit counts are used only as current values in the
        /// order string; the DMX credits shown in the window come from the dongle query below.
        /// </summary>
        public OrderCreditsWindow(uint dongleId, int currentAutomationCredits, int currentDmxCredits){
            // The feature list the window exposes is the one held by a feature manager built from
            // the default feature data.
            this.featureManager = new DongleFeatures(DefaultFeatures.DefaultDataUlong);
            this.FeatureList = this.featureManager.FeatureList;
            this.serialNo = dongleId;
            this.currentAutomationCredits = currentAutomationCredits;
            this.currentDmxCredits = currentDmxCredits;
            this.dongleSerialNo = string.Format(Properties.Resources.OrderCreditsWindow_BaseSerialNo, this.serialNo);

            bool isDemoVersion;
            bool isHaspPresent;
            int daysLeft;
            int demoTimescale;
            int currentFeatures;
            int remainingCredits;
            ulong availableFeatures;
            // If the query returns false, dongleDmxCredits stays 0 and the feature manager keeps
            // its default features; the other out values are not used here.
            if (haspExtendedAccess.GetCurrentInformation(
                out isDemoVersion,
                out isHaspPresent,
                out daysLeft,
                out demoTimescale,
                out currentFeatures,
                out remainingCredits,
                out availableFeatures))
            {
                // The displayed DMX baseline adds the default DMX allowance to the credits the
                // dongle reports; for example, 40 remaining credits and a DmxDefault of 10 give
                // 50.
                this.dongleDmxCredits = remainingCredits + DefaultFeatures.DmxDefault;
                this.featureManager.UpdateFeatures(availableFeatures);
            }

            // The XAML is loaded only after every field is set, so anything it reads from this
            // window while loading sees the final values.
            this.InitializeComponent();
        }
        public ObservableCollection<DongleFeatureItem> FeatureList {
            get => this.featureList;
            set => this.featureList = value;
        }

        public string DongleSerialNo => this.dongleSerialNo;

        /// <summary>
        /// The customer properties raise no change notification, so values flow from the view into
        /// the fields and are read when the user proceeds.
        /// </summary>
        public string CustomerName {
            get => this.customerName;
            set => this.customerName = value;
        }

        public string CustomerCompany {
            get => this.customerCompany;
            set => this.customerCompany = value;
        }

        public string CustomerEmail {
            get => this.customerEmail;
            set => this.customerEmail = value;
        }

        public string CustomerPhone {
            get => this.customerPhone;
            set => this.customerPhone = value;
        }

        /// <summary>
        /// Returns the dongle-derived value rather than the currentDmxCredits passed to the
        /// constructor.
        /// </summary>
        public int CurrentDmxCredits => this.dongleDmxCredits;

        public int AdditionalDmxCredits {
            get => this.additionalDmxCredits;
            set {
                // Returning on an unchanged value avoids raising notifications when a binding
                // writes back the same number.
                if (value == this.additionalDmxCredits)
                    return;

                this.additionalDmxCredits = value;

                this.OnPropertyChanged(nameof(this.AdditionalDmxCredits));
                // TotalDmxCredits has no setter or field of its own, so it must be announced here
                // whenever its input changes.
                this.OnPropertyChanged(nameof(this.TotalDmxCredits));
            }
        }

        /// <summary>
        /// For example, 50 current and 25 additional credits give a total of 75.
        /// </summary>
        public int TotalDmxCredits => this.CurrentDmxCredits + this.AdditionalDmxCredits;

        public event PropertyChangedEventHandler PropertyChanged;

        private void HandleButtonClickProceed(object sender, RoutedEventArgs e) {
            // Company is optional; name, email and phone must contain non-whitespace text, or the
            // order stops with a message.
            if (string.IsNullOrWhiteSpace(this.CustomerName)
                || string.IsNullOrWhiteSpace(this.CustomerEmail)
                || string.IsNullOrWhiteSpace(this.CustomerPhone)) {
                MessageBoxThemed.MessageBox.Show(
                    this,
                    Properties.Resources.OrderCreditsWindow_InformationMissing,
                    this.ApplicationName,
                    MessageBoxButton.OK,
                    MessageBoxImage.Asterisk,
                    MessageBoxResult.OK);
                return;
            }

            var additionalFeaures = featureManager.GetAdditionalFeatures();
            // An order needs either a positive additional credit count or a non-zero set of
            // additional feature bits; a zero or negative credit count with no features counts as
            // empty.
            if (this.AdditionalDmxCredits <= 0 && additionalFeaures == 0) {
                MessageBoxThemed.MessageBox.Show(
                    this,
                    Properties.Resources.OrderCreditsWindow_OrderEmpty,
                    this.ApplicationName,
                    MessageBoxButton.OK,
                    MessageBoxImage.Asterisk,
                    MessageBoxResult.OK);
                return;
            }

            // erzeuge Email Text
            string generatedOrderText =
                "Name:" + this.CustomerName +
                "\r\nCompany:" + this.CustomerCompany +
                "\r\nEmail:" + this.CustomerEmail +
                "\r\nPhone:" + this.CustomerPhone +
                "\r\n" +
                (this.AdditionalDmxCredits > 0
                ? $"Purchase {this.AdditionalDmxCredits} DMX Credits\r\n"
                : string.Empty) +
                "-------------------------------------------------------------------------------------------------\r\n";

            // Appends the service-built order string, passing the serial number, the constructor's
            // credit counts, the current and additional feature bits and the additional credits,
            // with each credit count cast to ushort.
            generatedOrderText += haspExtendedAccess.GenerateCreditsFeaturesOrderString(
                serialNo,
                (ushort) currentAutomationCredits,
                (ushort) currentDmxCredits,
                featureManager.GetCurrentFeatures(),
                0x000000,
                (ushort) AdditionalDmxCredits,
                additionalFeaures);

            generatedOrderText +=
                "\r\n" +
                "DMX-CREDITS and/or OPTIONS should be purchased.\r\n" +
                "-------------------------------------------------------------------------------------------------\r\n";

            // This window closes before the order window opens; the new window takes this window's
            // owner and theme, so it appears centered over the same owner.
            this.Close();

            var orderWindow = new GeneratedOrderWindow(generatedOrderText) {
                ShowActivated = true,
                Owner = this.Owner,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            ThemeManager.SetTheme(orderWindow, ThemeManager.GetTheme(this));
            // ShowDialog blocks until the order window is closed.
            orderWindow.ShowDialog();
        }

        private void HandleButtonClickClose(object sender, RoutedEventArgs e) => this.Close();

        /// <summary>
        /// Builds a bit mask of the features that are ordered but not already active, with one bit
        /// per feature at its BitIndex.
        /// </summary>
        private ulong GetPurchasedFeatures() {
            ulong featureValue = 0x0UL;

            foreach (var featureItem in this.FeatureList) {
                if (featureItem.IsActiveFeature || !featureItem.IsOrderedFeature)
                    continue;
                
                // Masking with 0x3F keeps the shift between 0 and 63; for example, BitIndex 3 sets
                // 0x8, and BitIndex 65 would set bit 1.
                featureValue |= 0x1UL << (featureItem.BitIndex & 0x3F);
            }

            return featureValue;
        }

        /// <summary>
        /// Raises PropertyChanged for the given name, which defaults to the calling member's name;
        /// nothing happens when no handler is attached.
        /// </summary>
        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null) => this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
