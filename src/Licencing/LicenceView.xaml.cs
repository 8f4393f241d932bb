/*
 * Hosts the licencing screen: one of four cached page controls is placed in uiPanel according to a
 * ViewContext, and the matching menu item is checked. Menu clicks and the add and activate
 * controls only set CurrentViewContext on the model; the page is swapped when the model raises
 * ViewContextChanged, which calls ShowPage. The model also raises MessageHandling to ask for a
 * dialog, and the view shows it on the UI thread and writes the user's answer back into the event
 * arguments. All UI work is marshalled to the dispatcher thread first, so events may arrive from
 * any thread.
 */
using LORRIVEX.Framework.UI.ViewModels.Licencing;
using LORRIVEX.Framework.UI.ViewModels.Licencing.Interfaces;
using LORRIVEX.Logging;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using LORRIVEX.Framework.UI.WPF.Helpers;
using LORRIVEX.Framework.UI.WPF.Licencing;
using LORRIVEX.Framework.UI.Interfaces;

namespace LORRIVEX.Framework.UI.WPF.Licencing
{
    /// <summary>
    /// Interaction logic for LicenceView.xaml
    /// </summary>
    public partial class LicenceView : ViewBase
    {
        #region Private Field

        /// <summary>
        /// Page controls are created on first display and then reused; each one is reinitialized
        /// every time it is shown.
        /// </summary>
        LicenceOverviewCtrl _overviewControl;
        LicenceDetailCtrl _detailControl;
        AddLicenceCtrl _addControl;
        ActivateLicenceCtrl _activateControl;

        #endregion

        #region Private Properties
        /// <summary>
        /// Casts the base ViewModel, giving null if it is not an ILicencingViewModel.
        /// </summary>
        private ILicencingViewModel MyViewModel
        {
            get { return ViewModel as ILicencingViewModel; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Standard Constructor
        /// </summary>
        public LicenceView(ILicencingViewModel model)
            : 
            base(model)
        {
            InitializeComponent();

            // Handlers are attached before the first ShowPage, so later model events are not
            // missed.
            this.MyViewModel.MessageHandling += _model_MessageHandling;
            this.MyViewModel.ViewContextChanged += _model_ViewContextChanged;
            this.ShowPage(ViewContext.Overview);
        }


        #endregion

        #region Licence Message

        private void _model_ViewContextChanged(object sender, ViewContext e)
        {
            this.ShowPage(e);
        }

        /// <summary>
        /// Maps the message type to a dialog and returns the answer through e.Response. Response is
        /// true only when Information or Error is confirmed with OK, or a Question is answered Yes.
        /// Any other type, or any other answer, leaves it false.
        /// </summary>
        private void _model_MessageHandling(object sender, MessageHandlingEventArgs e)
        {
            bool result = false;
            switch (e.MessageType)
            {
                case MessageHandlingType.Information:
                    result = ShowInformation(e.Title, e.Message);
                    break;

                case MessageHandlingType.Question:
                    result = ShowQuestion(e.Title, e.Message);
                    break;

                case MessageHandlingType.Error:
                    result = ShowError(e.Title, e.Message);
                    break;

                default:
                    break;
            }
            // Each Show method blocks until the dialog closes, even across threads, so the code
            // that raised the event can read Response once the event returns.
            e.Response = result;
        }

        #endregion

        #region Private MEthods
        private bool ShowInformation(string title, string message)
        {
            var result = false;
            // On a non-UI thread this runs the same method on the dispatcher, waits for it and
            // passes back its result.
            if (!this.CheckAccess())
            {
                result = this.Dispatcher.Invoke(() => ShowInformation(title, message));
                return result;
            }

            result = MessageHandlerHelper.ShowMessage(message) == ViewModels.Helpers.MessageResult.OK;
            return result;
        }
        private bool ShowError(string title, string message)
        {
            var result = false;
            if (!this.CheckAccess())
            {
                result = this.Dispatcher.Invoke(() => ShowError(title, message));
                return result;
            }

            result = MessageHandlerHelper.ShowMessage(message, LORRIVEX.Framework.UI.ViewModels.Helpers.MessageType.Error) == ViewModels.Helpers.MessageResult.OK;
            return result;
        }

        private bool ShowQuestion(string title, string message)
        {
            var result = false;
            if (!this.CheckAccess())
            {
                result = this.Dispatcher.Invoke(() => ShowQuestion(title, message));
                return result;
            }

            result = MessageHandlerHelper.ShowMessage(message, LORRIVEX.Framework.UI.ViewModels.Helpers.MessageType.Question) == ViewModels.Helpers.MessageResult.Yes;
            return result;
        }

        #endregion


        private void LicenceView_Load(object sender, EventArgs e)
        {
            this.ShowPage(ViewContext.Overview);
        }

        /// <summary>
        /// Rebuilds the menu state and swaps the hosted page; calls from other threads are
        /// forwarded to the dispatcher and wait for it to finish.
        /// </summary>
        private void ShowPage(ViewContext context)
        {
            //Handle Cross-Thread operations
            if (!this.CheckAccess())
            {
                this.Dispatcher.Invoke(() => ShowPage(context));
                return;
            }

            try
            {
                var activations = MyViewModel.GetActivations();
                var descVisible =  MyViewModel.ProductDescriptionFileAvailable;
                mniLicenceDetails.IsEnabled = descVisible;
                mniAddLicence.IsEnabled = descVisible;
                // Activate needs the description file plus either no activations (null or empty)
                // or a non-blank BaseLicenceKey. For example, with the file present, two
                // activations and a blank key, the item is disabled.
                mniActivateLicence.IsEnabled = descVisible && (activations == null || activations.Length == 0 || !string.IsNullOrWhiteSpace(MyViewModel.BaseLicenceKey));

                // Everything is unchecked first, so only the page chosen below ends up checked.
                mniOverview.IsChecked = false;
                mniLicenceDetails.IsChecked = false;
                mniAddLicence.IsChecked = false;
                mniActivateLicence.IsChecked = false;

                // Only one page is hosted at a time; a cached control is removed here and added
                // back when it is shown again.
                uiPanel.Children.Clear();

                switch (context)
                {
                    case ViewContext.Overview:
                        mniOverview.IsChecked = true;
                        if (this._overviewControl == null)
                        {
                            this._overviewControl = new LicenceOverviewCtrl(MyViewModel);
                        }
                        this._overviewControl.HorizontalAlignment = HorizontalAlignment.Stretch;
                        this._overviewControl.VerticalAlignment = VerticalAlignment.Stretch;
                        this._overviewControl.InitializeUI();
                        uiPanel.Children.Add(this._overviewControl);
                        break;

                    case ViewContext.LicenceDetail:
                        mniLicenceDetails.IsChecked = true;
                        if (this._detailControl == null)
                        {
                            this._detailControl = new LicenceDetailCtrl(MyViewModel);
                        }
                        this._detailControl.HorizontalAlignment = HorizontalAlignment.Stretch;
                        this._detailControl.VerticalAlignment = VerticalAlignment.Stretch;
                        this._detailControl.InitializeUI();
                        uiPanel.Children.Add(this._detailControl);
                        break;

                    case ViewContext.AddLicence:
                        mniAddLicence.IsChecked = true;
                        if (this._addControl == null)
                        {
                            this._addControl = new AddLicenceCtrl(MyViewModel);
                            // The handler is attached only when the control is created, so reusing
                            // the control does not subscribe twice.
                            this._addControl.ChangeViewContext += this._addControl_ChangeViewContext;
                        }
                        this._addControl.HorizontalAlignment = HorizontalAlignment.Stretch;
                        this._addControl.VerticalAlignment = VerticalAlignment.Stretch;
                        this._addControl.InitializeUI();
                        uiPanel.Children.Add(this._addControl);
                        break;

                    case ViewContext.Activate:
                        mniActivateLicence.IsChecked = true;
                        if (this._activateControl == null)
                        {
                            this._activateControl = new ActivateLicenceCtrl(MyViewModel);
                            this._activateControl.ChangeViewContext += this._activateControl_ChangeViewContext;
                        }
                        this._activateControl.HorizontalAlignment = HorizontalAlignment.Stretch;
                        this._activateControl.VerticalAlignment = VerticalAlignment.Stretch;
                        this._activateControl.InitializeUI();
                        uiPanel.Children.Add(this._activateControl);
                        break;

                    // An unknown context leaves the panel empty and no menu item checked.
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and not rethrown, so the panel may be left partly updated.
                ApplicationLogger.LogError("", ex);
            }
        }

        /// <summary>
        /// Routes the activate control's navigation request through the model on the UI thread
        /// instead of calling ShowPage directly.
        /// </summary>
        private void _activateControl_ChangeViewContext(object sender, ViewContext e)
        {
            if (!this.CheckAccess())
            {
                this.Dispatcher.Invoke(() => _activateControl_ChangeViewContext(sender, e));
                return;
            }
            this.MyViewModel.CurrentViewContext = e;
        }

        /// <summary>
        /// Does the same for the add control; the page changes only when the model raises
        /// ViewContextChanged.
        /// </summary>
        private void _addControl_ChangeViewContext(object sender, ViewContext e)
        {
            if (!this.CheckAccess())
            {
                this.Dispatcher.Invoke(() => _addControl_ChangeViewContext(sender, e));
                return;
            }
            this.MyViewModel.CurrentViewContext = e;
        }

        /// <summary>
        /// Like all menu handlers, this only sets the model's context and leaves the page switch to
        /// the model's event.
        /// </summary>
        private void mniOverview_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            this.MyViewModel.CurrentViewContext = ViewContext.Overview;
        }

        private void mniLicenceDetails_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            this.MyViewModel.CurrentViewContext = ViewContext.LicenceDetail;
        }

        private void mniAddLicence_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            this.MyViewModel.CurrentViewContext = ViewContext.AddLicence;
        }

        private void mniActivateLicence_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            this.MyViewModel.CurrentViewContext = ViewContext.Activate;
        }
    }
}
