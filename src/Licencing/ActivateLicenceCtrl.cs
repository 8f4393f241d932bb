/*
 * Licence activation page: it shows the base licence key and hardware id from the view model,
 * enables Next only once an activation code has been typed, and on Next passes that code to the
 * view model's ActivateLicence. Back asks the host, through the base class event, to switch to the
 * licence detail view.
 */
using System.Windows;
using System.Windows.Controls;

using LORRIVEX.Framework.UI.ViewModels.Licencing;
using LORRIVEX.Framework.UI.ViewModels.Licencing.Interfaces;

namespace LORRIVEX.Framework.UI.WPF.Licencing
{
    /// <summary>
    /// Interaction logic for ActivateLicenceCtrl.cs.xaml
    /// </summary>
    internal partial class ActivateLicenceCtrl : PageControlBase
    {
        public ActivateLicenceCtrl(ILicencingViewModel model) : base(model)
        {
            InitializeComponent();
        }

        internal override void InitializeUI()
        {
            uiBasicLicence.Text = Model.BaseLicenceKey;
            uiHardwareId.Text = Model.HardwareId;
            uiNext.IsEnabled = false;
        }

        private void uiActivationCode_EditValueChanged(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e)
        {
            uiNext.IsEnabled = uiActivationCode.Text.Length > 0;                
        }

        private void uiBack_Click(object sender, RoutedEventArgs e)
        {
            OnChangeViewContext(ViewContext.LicenceDetail);
        }

        private void uiNext_Click(object sender, RoutedEventArgs e)
        {
            // Both buttons are locked before the call so the same code cannot be submitted twice
            // by repeated clicks.
            uiNext.IsEnabled = false;
            uiBack.IsEnabled = false;
            Model.ActivateLicence(uiActivationCode.Text);
        }
    }
}
