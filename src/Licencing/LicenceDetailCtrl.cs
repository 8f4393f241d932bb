/*
 * Licence detail page: it binds the view model as data context, gives the tooltip converter the
 * same model, and on each InitializeUI fetches the licence entries, localizes their ValidUntil
 * values and shows them in the grid.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using LORRIVEX.Framework.UI.ViewModels.Licencing.Interfaces;
using LORRIVEX.Framework.Licencing;

namespace LORRIVEX.Framework.UI.WPF.Licencing
{
    /// <summary>
    /// Interaction logic for LicenceDetailCtrl.xaml
    /// </summary>
    internal partial class LicenceDetailCtrl : PageControlBase
    {

        private List<LicenceEntry> _licenceEntries = new List<LicenceEntry>();

        internal LicenceDetailCtrl(ILicencingViewModel model) : base(model)
        {
            InitializeComponent();

            DataContext = Model;

            ValueToTooltipConverter.Model = model;
        }

        internal override void InitializeUI()
        {
            _licenceEntries = Model.GetLicenceEntries();

            foreach(var entry in _licenceEntries)
                entry.ValidUntil = Model.GetLocalizedLicenceDescription(entry.ValidUntil);

            uiLicenceGrid.ItemsSource = _licenceEntries;
        }
    }
}
