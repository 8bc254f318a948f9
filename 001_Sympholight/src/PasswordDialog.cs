using System;
using System.ComponentModel;
using System.Windows.Interop;
using ActiproSoftware.Windows.Controls.Ribbon;
using Sympholight.ShowManagement.UI.ConfigurationEditing;


namespace Sympholight {
    public class PasswordDialog : RibbonWindow, System.Windows.Markup.IComponentConnector {

        internal System.Windows.Controls.TextBlock txtPrompt;
        internal System.Windows.Controls.PasswordBox pbxPassword;
        private System.Windows.MessageBoxResult result;
        private bool _contentLoaded;

        public PasswordDialog(string prompt) {

            this.InitializeComponent();

            this.txtPrompt.Text = prompt ?? string.Empty;
        }

        public System.Windows.MessageBoxResult Result {
            get { return result; }
            set { result = value; }
        }

        public string Password 
        {
            get { return this.pbxPassword.Password; }
            set { this.pbxPassword.Password = value; }
        }

        private void HandleClickOnOk(object sender, System.Windows.RoutedEventArgs e) {
            Result = System.Windows.MessageBoxResult.OK;
            this.Close();
        }

        private void HandleClickOnCancel(object sender, System.Windows.RoutedEventArgs e) {
            Result = System.Windows.MessageBoxResult.Cancel;
            this.Close();
        }



        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "5.0.17.0"), System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/Sympholight;component/dialogs/passwordprompt.xaml", System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }

        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "5.0.17.0"), System.Diagnostics.DebuggerNonUserCodeAttribute(), System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
                case 1:
                    this.txtPrompt = ((System.Windows.Controls.TextBlock)(target));
                    return;
                case 2:
                    this.pbxPassword = ((System.Windows.Controls.PasswordBox)(target));
                    return;
                case 3:
                    ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.HandleClickOnOk);
                    return;
                case 4:
                    ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.HandleClickOnCancel);
                    return;
            }
            this._contentLoaded = true;
        }

    }

}
