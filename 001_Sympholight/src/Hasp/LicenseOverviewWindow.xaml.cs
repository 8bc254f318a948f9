/*
 * Shows graphics-engine and license status for data binding, and lets the user order credits or
 * apply an upgrade key file. Engine events and the constructor both go through
 * HandleDirectXSurfaceLost and HandleDeviceChanged. These queue their work on the window's
 * dispatcher: the status text is set first, then UpdateData is queued behind it. UpdateData
 * queries the dongle service and fills the bound properties, the dongle id and the credit fields
 * that the order dialog reads later.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows;
using log4net;
using Microsoft.Win32;
using Torverex.Base;
using Torverex.Base.Protection;
using Torverex.Contracts.Internal.EventArgs;
using Torverex.Dali.Annotations;
using Torverex.Devices;
using Torverex.License.Contracts.Internal;
using ActiproSoftware.Windows.Themes;
using LogManager = log4net.LogManager;

namespace Sympholight.Hasp
{
      public partial class LicenseOverviewWindow : INotifyPropertyChanged
      {
            #region fields

            /// <summary>
            /// Both services are resolved in field initializers, which run before the constructor
            /// body, so the constructor can subscribe to their events.
            /// </summary>
            private readonly IDirectXCapsUi directXEngine = IoC.Get<IDirectXCapsUi>();
            private readonly IHaspExtendedAccess haspAccess = IoC.Get<IHaspExtendedAccess>();

            /// <summary>
            /// UpdateData fills these and the order dialog reads them; until the first queued
            /// UpdateData runs, they stay zero.
            /// </summary>
            private uint dongleId;
            private int creditsAvailable;
            private int creditsUsed;
            private string licenseStatus;
            private string dongleInformation;
            private string dongleSerialNo;
            private int dmxCredits;
            private string currentFeaturesText;
            private ulong features;

            #endregion

            #region initialization

            public LicenseOverviewWindow()
            {
                  InitializeComponent();

                  directXEngine.DirectXSurfaceLost += HandleDirectXSurfaceLost;
                  directXEngine.DeviceChanged += HandleDeviceChanged;
                  // Calls the handler once by hand, with Unknown as the old value and the current
                  // capabilities as the new one. This fills the status text and dongle data
                  // without waiting for an engine event.
                  HandleDirectXSurfaceLost(this, new ValueChangedEventArgs<DirectXCapabilities>(DirectXCapabilities.Unknown, directXEngine.AvailableCaps));
            }

            #endregion

            #region properties

            public string LicenseStatus
            {
                  get { return licenseStatus; }
                  set
                  {
                        licenseStatus = value;
                        OnPropertyChanged("LicenseStatus");
                  }
            }

            public string DongleInformation
            {
                  get { return dongleInformation; }
                  set
                  {
                        dongleInformation = value;
                        OnPropertyChanged("DongleInformation");
                  }
            }

            public string DongleSerialNo
            {
                  get { return dongleSerialNo; }
                  set
                  {
                        dongleSerialNo = value;
                        OnPropertyChanged("DongleSerialNo");
                  }
            }

            public int DmxCredits
            {
                  get { return dmxCredits; }
                  set
                  {
                        dmxCredits = value;
                        OnPropertyChanged("DmxCredits");
                  }
            }

            public string CurrentFeaturesText
            {
                  get { return currentFeaturesText; }
                  set
                  {
                        // Unlike the other setters, this one skips the notification when the text
                        // is unchanged, so a repeated refresh with the same features does not
                        // touch the binding.
                        if (currentFeaturesText == value)
                              return;

                        currentFeaturesText = value;
                        OnPropertyChanged("CurrentFeaturesText");
                  }
            }

            #endregion

            #region event handling

            public event PropertyChangedEventHandler PropertyChanged;

            [NotifyPropertyChangedInvocator]
            protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
            {
                  PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }

            #endregion

            #region internal methods

            private void HandleDirectXSurfaceLost(object sender, ValueChangedEventArgs<DirectXCapabilities> e)
            {
                  // The work is queued on the window's dispatcher, so the bound properties are set
                  // on its thread, whichever thread raised the event.
                  Dispatcher.BeginInvoke(new System.Action(() =>
                  {
                        // Capability values not listed here leave LicenseStatus as it was.
                        switch (e.NewValue)
                        {
                              case DirectXCapabilities.Unknown:
                                    LicenseStatus = "Installed engine check pending";
                                    break;
                              case DirectXCapabilities.Unusable:
                                    LicenseStatus = "Installed version of DirectX inadequate";
                                    break;
                              case DirectXCapabilities.FeatureLevel1:
                                    LicenseStatus = "Adequate for Feature Level 1";
                                    break;
                              case DirectXCapabilities.FeatureLevel2:
                                    LicenseStatus = "Adequate for Feature Level 2";
                                    break;
                              case DirectXCapabilities.FeatureLevel3:
                                    LicenseStatus = "Adequate for Feature Level 3";
                                    break;
                        }

                        // Every status update is followed by a dongle refresh; that refresh is
                        // queued again, so it runs after this callback.
                        HandleDeviceChanged(sender, EventArgs.Empty);
                  }), null);
            }

            private void HandleDeviceChanged(object sender, System.EventArgs e)
            {
                  Dispatcher.BeginInvoke(new System.Action(UpdateData), null);
            }

            #endregion

            #region ui event handling

            private void HandleButtonClickOrderCredits(object sender, RoutedEventArgs e)
            {
                  // Passes the values stored by the last UpdateData run; the dialog is modal,
                  // owned by this window and centered on it.
                  var dialog = new OrderCreditsWindow(dongleId, creditsAvailable, creditsUsed)
                  {
                        ShowActivated = true,
                        Owner = this,
                        WindowStartupLocation = WindowStartupLocation.CenterOwner
                  };
                  // Gives the dialog the same Actipro theme as this window.
                  ThemeManager.SetTheme(dialog, ThemeManager.GetTheme(this));
                  dialog.ShowDialog();
            }

            private void HandleButtonClickUpgradeFromFile(object sender, RoutedEventArgs e)
            {
                  var openFileDialog = new OpenFileDialog
                  {
                        DefaultExt = ".torverex.key",
                        Filter = "Sympholight key files (.torverex.key)|*.torverex.key"
                  };

                  var result = openFileDialog.ShowDialog();
                  // A null or false result means the user cancelled, so no file is read.
                  if (result != true)
                        return;

                  try
                  {
                        using (var fileStream = File.OpenRead(openFileDialog.FileName))
                        {
                              // The second output is discarded, so success is judged only by the
                              // absence of an exception.
                              haspAccess.SetCreditsFromUpgradeFile(fileStream, out var _);

                              // Queues a refresh so the new credits appear; it runs after this
                              // handler returns and the stream is closed.
                              HandleDeviceChanged(null, System.EventArgs.Empty);
                        }
                  }
                  catch (System.Exception ex)
                  {
                        // Any failure, including opening the file, is only logged, so the user
                        // sees no message and the displayed data stays the same.
                        LogManager.GetLogger("Sympholight", "License").Error("Upgrade from key file failed. " + ex.Message);
                  }
            }

            private void HandleButtonClickClose(object sender, RoutedEventArgs e)
            {
                  Close();
            }

            #endregion

            #region internal methods

            private void UpdateData()
            {
                  // A null id becomes 0, which later selects Dongleless and prints as ten zeros.
                  dongleId = haspAccess.GetDongleId() ?? 0;

                  // On success, the credit counts and feature bits are written straight into the
                  // fields through the out parameters.
                  if (haspAccess.GetCurrentInformation(out var isTrial, out var canShowInstallCount, out var _, out var _,
                        out creditsAvailable, out creditsUsed, out features))
                  {
                        // The order matters: canShowInstallCount is checked before isTrial, so a
                        // trial with counts shown reads Trial, and a non-trial with a nonzero id
                        // reads Key.
                        if (canShowInstallCount)
                              DongleInformation = "Trial";
                        else if (isTrial)
                              DongleInformation = "Trial (install counts disabled)";
                        else if (dongleId != 0)
                              DongleInformation = "Key";
                        else
                              DongleInformation = "Dongleless";

                        // Shows one more than the used credits; for example, 3 used gives 4.
                        DmxCredits = creditsUsed + 1;

                        var haspFeatures = new DongleFeatures(features);
                        CurrentFeaturesText = haspFeatures.GetCurrentFeaturesText("Features: ", ", ");
                  }
                  else
                  {
                        // When the query fails, fixed values are shown instead, while dongleId
                        // keeps what GetDongleId returned.
                        DongleInformation = "SecureServer key";
                        DmxCredits = 16;
                        CurrentFeaturesText = "";
                  }
                  // The format pads the id to ten digits, so an id of 1234 shows as License ID:
                  // 0000001234.
                  DongleSerialNo = $"License ID: {dongleId:0000000000}";
            }

            #endregion
      }
}
