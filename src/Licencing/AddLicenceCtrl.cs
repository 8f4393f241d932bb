/*
 * Page for adding licence keys, either typed into the licence box or imported from an XML file
 * picked in a dialog. The enabled state of the licence box records which route was chosen: enabled
 * means manual text, disabled means the box only shows the imported file name. Next passes the
 * keys to the view model by that route and then reloads the licence, and Back returns to the
 * licence detail view.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Microsoft.Win32;

using LORRIVEX.Framework.UI.ViewModels.Licencing;
using LORRIVEX.Framework.UI.ViewModels.Licencing.Interfaces;
using DevExpress.Xpf.Editors;

namespace LORRIVEX.Framework.UI.WPF.Licencing
{
    /// <summary>
    /// Interaction logic for AddLicenceCtrl.xaml
    /// </summary>
    internal partial class AddLicenceCtrl : PageControlBase
    {
        internal AddLicenceCtrl(ILicencingViewModel model)
            : base(model)
        {
            this.InitializeComponent();
        }

        internal override void InitializeUI()
        {
            uiNext.IsEnabled = false;
            uiLicence.IsEnabled = false;
            uiLicence.Text = String.Empty;
        }

        /// <summary>
        /// One dialog is kept for the control's lifetime so that Next can still read the chosen
        /// FileName after the import click has finished.
        /// </summary>
        private OpenFileDialog _openFileDialog = new OpenFileDialog();

        private void uiAddManually_Click(object sender, RoutedEventArgs e)
        {
            uiAddManually.Focus();
            uiLicence.IsEnabled = true;
            uiLicence.Text = "";
            uiLicence.Focus();
        }

        private void uiImport_Click(object sender, RoutedEventArgs e)
        {
            _openFileDialog.Filter = "XML Files|*.xml";

            if (_openFileDialog.ShowDialog() == true)
            {
                uiLicence.IsEnabled = false;
                uiLicence.Text = _openFileDialog.FileName;
                uiNext.IsEnabled = true;
            }
            else
            {
                // A cancelled dialog leaves no usable route, so Next is disabled along with the
                // box.
                uiLicence.IsEnabled = false;
                uiNext.IsEnabled = false;
            }
        }

        private void uiBack_Click(object sender, RoutedEventArgs e)
        {
            OnChangeViewContext(ViewContext.LicenceDetail);
        }

        private void uiNext_Click(object sender, RoutedEventArgs e)
        {
            uiNext.IsEnabled = false;

            // An enabled box means manual entry; otherwise the file from the last successful
            // import is used.
            if (uiLicence.IsEnabled)
            {
                Model.AddLicenceKeysFromString(uiLicence.Text);
            }
            else
            {
                Model.AddLicenceKeysFromFile(_openFileDialog.FileName);
            }

            Model.ReloadLicence();
        }

        private void uiLicence_EditValueChanging(object sender, DevExpress.Xpf.Editors.EditValueChangingEventArgs e)
        {
            uiNext.IsEnabled = this.uiLicence.Text.Length > 0;
        }

        private void uiLicence_KeyUp(object sender, KeyEventArgs e)
        {
            uiNext.IsEnabled = this.uiLicence.Text.Length > 0;
        }

    }
}
