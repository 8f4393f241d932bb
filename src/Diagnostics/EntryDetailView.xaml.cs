/*
 * Shows one log entry's original and converted text, with a menu that toggles word wrap on both
 * text boxes and asks the entry viewmodel to unzip or deserialize that text. The view binds to the
 * entry viewmodel, while the deserialization-level and show-arrays controls bind to the log
 * viewmodel. Each conversion reads those two settings from the log viewmodel at the moment the
 * menu item is clicked.
 */
namespace LORRIVEX.Framework.UI.WPF.Diagnostics
{
    using System;
    using System.Windows;
    using DevExpress.Xpf.Bars;
    using LORRIVEX.Framework.UI.ViewModels.Diagnostics.Helpers;
    using LORRIVEX.Framework.UI.ViewModels.Diagnostics.Interfaces;

    /// <summary>
    /// Interaction logic for EntryDetailView.xaml
    /// </summary>
    public partial class EntryDetailView : ViewBase
    {
        private IEntryDetailViewModel _model;
        private ILogViewModel _logViewModel;
        /// <summary>
        /// Starts false, so the first click turns wrapping on; the text boxes are set from this
        /// flag and never read back.
        /// </summary>
        private bool _wordWrapEnabled;

        /// <summary>
        /// Initializes a new instance of the <see cref="EntryDetailView"/> class.
        /// </summary>
        /// <param name="model">The viewmodel.</param>
        /// <param name="logViewModel">The log viewmodel.</param>
        public EntryDetailView(IEntryDetailViewModel model, ILogViewModel logViewModel)
        {
            if (model == null)
            {
                throw new ArgumentNullException("model");
            }

            if (logViewModel == null)
            {
                throw new ArgumentNullException("logViewModel");
            }

            // Both arguments are checked before InitializeComponent, so a missing viewmodel fails
            // before any controls are built.
            InitializeComponent();

            this._model = model;
            this._logViewModel = logViewModel;
            this.DataContext = this._model;

            // These controls override the inherited DataContext so their bindings reach the log
            // viewmodel's settings, which the Unzip and Deserialize handlers pass on.
            this.uiDeserializationLevel.DataContext = this._logViewModel;
            this.uiShowArrays.DataContext = this._logViewModel;
        }

        private void mniWordWrap_ItemClick(object sender, ItemClickEventArgs e)
        {
            this._wordWrapEnabled = !this._wordWrapEnabled;
            this.uiOriginal.TextWrapping = this._wordWrapEnabled ? TextWrapping.Wrap : TextWrapping.NoWrap;
            this.uiConverted.TextWrapping = this._wordWrapEnabled ? TextWrapping.Wrap : TextWrapping.NoWrap;
        }

        private void mniUnzip_ItemClick(object sender, ItemClickEventArgs e)
        {
            this._model.ConvertText(ConversionType.Unzip, this._logViewModel.DeserializeLevels, this._logViewModel.DeserializeShowArrays);
        }

        private void mniDeserialize_ItemClick(object sender, ItemClickEventArgs e)
        {
            this._model.ConvertText(ConversionType.Deserialize, this._logViewModel.DeserializeLevels, this._logViewModel.DeserializeShowArrays);
        }
    }
}
