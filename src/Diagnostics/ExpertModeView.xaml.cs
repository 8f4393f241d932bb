/*
 * Shows a password dialog that unlocks expert mode by hashing the typed password with MD5 into hex
 * and comparing it with the hash held by the log viewmodel. OK or Enter runs the check, while
 * Cancel or Escape closes with a false dialog result. A match closes with a true result, and a
 * mismatch shows a localized error and closes without setting the result.
 */
namespace LORRIVEX.Framework.UI.WPF.Diagnostics
{
    using System;
    using System.Security.Cryptography;
    using System.Text;
    using System.Windows;
    using System.Windows.Input;
    using LORRIVEX.Framework.UI.ViewModels.Diagnostics.Interfaces;
    using LORRIVEX.Framework.UI.ViewModels.Helpers;
    using LORRIVEX.Framework.Resources;

    using Logging;
    using LORRIVEX.Framework.UI.WPF.Helpers;

    /// <summary>
    /// Interaction logic for ExpertModeView.xaml
    /// </summary>
    public partial class ExpertModeView : ViewBase
    {
        private ILogViewModel _model;

        /// <summary>
        /// Initializes a new instance of the <see cref="ExpertModeView"/> class.
        /// </summary>
        /// <param name="model">The viewmodel.</param>
        public ExpertModeView(ILogViewModel model)
        {
            if (model == null)
            {
                throw new ArgumentNullException("model");
            }

            this.InitializeComponent();

            this._model = model;

            // Focus starts in the password box so the user can type and press Enter at once.
            this.uiPassword.Focus();
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            this.PerformValidation();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.PerformClose();
        }

        private void PerformValidation()
        {
            // Both sides are trimmed and lowercased because ConvertToMd5 emits uppercase hex: a
            // hash byte 0x0A becomes "0A" and then "0a", so the stored hash may use either case.
            if (this.ConvertToMd5(this.uiPassword.Password).Trim().ToLowerInvariant() == this._model.ExpertModePassword.Trim().ToLowerInvariant())
            {
                this.DialogResult = true;
                this.Close();
            }
            else
            {
                MessageHandlerHelper.ShowMessage(LocalizableStrings.diagnostics_expertmodeerror, MessageType.Error, null);
                // The dialog closes on a wrong password too, so each attempt needs the dialog to
                // be opened again.
                this.Close();
            }
        }

        private void PerformClose()
        {
            this.DialogResult = false;
            this.Close();
        }

        private string ConvertToMd5(string input)
        {
            var md5Hasher = MD5.Create();
            byte[] data;
            var sBuilder = new StringBuilder();

            try
            {
                // ASCII encoding replaces characters outside that range, so different non-ASCII
                // passwords can hash alike.
                data = Encoding.ASCII.GetBytes(input);
                data = md5Hasher.ComputeHash(data);

                sBuilder = new StringBuilder();
                foreach (var t in data)
                {
                    // X2 writes each byte as two uppercase hex digits, so the 16-byte hash yields
                    // 32 characters.
                    sBuilder.Append(t.ToString("X2"));
                }
            }
            catch (Exception ex)
            {
                // A failure is only logged, and the caller then compares whatever hex was built
                // before it.
                ApplicationLogger.LogError(string.Empty, ex);
            }

            md5Hasher.Dispose();
            return sBuilder.ToString();
        }

        private void ViewBase_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Enter)
            {
                this.PerformValidation();
            }
            else if (e.Key == Key.Escape)
            {
                this.PerformClose();
            }
        }
    }
}
