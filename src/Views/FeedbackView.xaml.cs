/*
 * Shows a feedback dialog whose layout depends on the feedback type and on the configured privacy
 * and survey URLs. Send validates the message and email, disables the inputs, copies the rating
 * and screenshot into the view model and calls SendFeedback. The result comes back through the
 * view model's FeedbackMessageSent event: an empty or whitespace string means success, and any
 * other text is an error. On success, the handler re-enables the UI, shows a message, increments a
 * static counter and closes the window. Once that counter reaches 20, later dialogs warn the user
 * and close on load.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net.Mail;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using DevExpress.XtraEditors.DXErrorProvider;

using LORRIVEX.Framework.Resources;
using LORRIVEX.Framework.UI.ViewModels.Interfaces;
using LORRIVEX.Logging;

namespace LORRIVEX.Framework.UI.WPF.Views
{
    /// <summary>
    /// Interaction logic for FeedbackView.xaml
    /// </summary>
    public partial class FeedbackView
    {
        #region Fields
        /// <summary>
        /// Static, so it counts successful sends across every FeedbackView in the process; nothing
        /// in this class resets it.
        /// </summary>
        private static int _sendCounter;
        #endregion

        #region Properties
        private IFeedbackViewModel MyViewModel
        {
            get { return ViewModel as IFeedbackViewModel; }
        }
        #endregion

        #region Constructors and Destructors
        public FeedbackView(IFeedbackViewModel viewModel)
            : base(viewModel)
        {
            MyViewModel.FeedbackMessageSent += Model_FeedbackMessageSent;

            DataContext = ViewModel;
            InitializeComponent();
        }
        #endregion

        #region Methods
        /// <summary>
        /// e carries the outcome: blank means the send succeeded; otherwise it is error text shown
        /// under the error heading, and the window stays open with the inputs re-enabled so the
        /// user can retry.
        /// </summary>
        private void Model_FeedbackMessageSent(object sender, string e)
        {
            try
            {
                // Dispatcher.Invoke moves the UI work onto the window's thread, since the event
                // may be raised from another thread.
                Dispatcher.Invoke(
                    new Action(() =>
                    { 
                        EnableUi(true);

                        if (String.IsNullOrWhiteSpace(e))
                        {
                            DevExpress.Xpf.Core.DXMessageBox.Show(
                                String.Format(LocalizableStrings.feedback_sendsuccess), 
                                LocalizableStrings.feedback_send,
                                MessageBoxButton.OK, 
                                MessageBoxImage.Asterisk);
                            _sendCounter++;
                            Close();
                        }
                        else
                        {
                            DevExpress.Xpf.Core.DXMessageBox.Show(
                                String.Format(LocalizableStrings.feedback_senderror + "\n{0}", e), 
                                LocalizableStrings.feedback_send,
                                MessageBoxButton.OK, 
                                MessageBoxImage.Error);
                        }
                    }));
            }
            catch(Exception ex)
            {
                ApplicationLogger.LogError("", ex);
            }
        }
        
        private void ViewBase_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The rating is hidden and reset to 5 by default; only the General case below
                // makes it visible.
                uiRating.Visibility = Visibility.Collapsed;
                uiRatingLabel.Visibility = Visibility.Collapsed; 
                uiRating.Rating = 5;

                // General shows the rating and hides the screenshot, and the other types add
                // type-specific text after the greeting. An unlisted type leaves the greeting text
                // as it is.
                switch (MyViewModel.FeedbackType)
                {
                    case FeedbackType.Bug:
                        uiGreeting.Text = LocalizableStrings.feedback_greeting + " " + LocalizableStrings.feedback_greetingbug;
                        break;
                    case FeedbackType.General:
                        uiGreeting.Text = LocalizableStrings.feedback_greeting;
                        uiRating.Visibility = Visibility.Visible;
                        uiRatingLabel.Visibility = Visibility.Visible;
                        uiIncludeScreenshot.Visibility = Visibility.Collapsed;
                        uiScreenshot.Visibility = Visibility.Collapsed;
                        break;
                    case FeedbackType.NewFeature:
                        uiGreeting.Text = LocalizableStrings.feedback_greeting + " " + LocalizableStrings.feedback_greetingnewfeature;
                        break;
                    case FeedbackType.Suggestion:
                        uiGreeting.Text = LocalizableStrings.feedback_greeting + " " + LocalizableStrings.feedback_greetingsuggestion;
                        break;
                }

                // A blank URL hides both the link and its label, so no dead link is shown.
                if (String.IsNullOrWhiteSpace(MyViewModel.Configuration.PrivacyUrl))
                {
                    uiPrivacy.Visibility = Visibility.Collapsed;
                    uiPrivacyLabel.Visibility = Visibility.Collapsed;
                }

                if (String.IsNullOrWhiteSpace(MyViewModel.Configuration.SurveyUrl))
                {
                    uiSurvey.Visibility = Visibility.Collapsed;
                    uiSurveyLabel.Visibility = Visibility.Collapsed;
                }
                
                // Setting the row height to 0 removes the space the screenshot would take, not
                // just the image.
                if (MyViewModel.Screenshot == null || MyViewModel.FeedbackType == FeedbackType.General)
                {
                    uiScreenshot.Visibility = Visibility.Collapsed;
                    uiIncludeScreenshot.Visibility = Visibility.Collapsed;
                    uiScreenshotRow.Height = new GridLength(0);
                }
                else
                {
                    uiScreenshot.Source = MyViewModel.Screenshot.GetBitmapImage();
                }

				//Anfang - Falls ein Benutzer mehr als 20 Mal zum Senden des Feedbacks ansetzt, ihn warnen. Hilft dass er weniger nervig ist, ist aber nur eine hilfreiche Barriere.
                if (_sendCounter >= 20)
                {
                    // The check runs after the layout setup, so the dialog closes right as it
                    // opens. For example, after 20 successful sends in this process, every later
                    // dialog shows this warning and closes.
                    DevExpress.Xpf.Core.DXMessageBox.Show(LocalizableStrings.feedback_tomanymails, LocalizableStrings.feedback_send, MessageBoxButton.OK, MessageBoxImage.Warning);
                    Close();
                }
				//Ende
            }
            catch(Exception ex)
            {
                ApplicationLogger.LogError("", ex);
            }
        }

        private bool ValidateFeedback()
        {
            // Turns on error display for the message editor so its validation warning is visible,
            // then requires both editors to be free of errors.
            uiMessage.ShowError = true;

            return !uiMessage.HasValidationError && !uiEmail.HasValidationError;
        }

        private void Send_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (ValidateFeedback())
                {
                    // Inputs stay disabled until Model_FeedbackMessageSent re-enables them.
                    EnableUi(false);

                    MyViewModel.RatingText = uiRating.RatingText;
                    MyViewModel.Rating = uiRating.Rating;
                    
                    // The screenshot is converted back to a System.Drawing bitmap. A BitmapImage
                    // uses the GetBitmap helper, and an InteropBitmap is re-encoded as PNG into
                    // memory. Any other source leaves the view model's screenshot unchanged.
                    if (uiScreenshot.Source != null && uiScreenshot.Source is BitmapImage)
                    {
                        MyViewModel.Screenshot = (uiScreenshot.Source as BitmapImage).GetBitmap(BitmapType.Png);
                    }
                    else if (uiScreenshot.Source != null && uiScreenshot.Source is InteropBitmap)
                    {
                        var bitmap = uiScreenshot.Source as BitmapSource;

                        using (MemoryStream outStream = new MemoryStream())
                        {
                            PngBitmapEncoder encoder = new PngBitmapEncoder();
                            encoder.Frames.Add(BitmapFrame.Create(bitmap));
                            encoder.Save(outStream);
                            // The encoder leaves the stream positioned at its end, so it is
                            // rewound before the Bitmap reads it.
                            outStream.Seek(0, SeekOrigin.Begin);
                            MyViewModel.Screenshot = new System.Drawing.Bitmap(outStream);
                        }
                    }

                    // The outcome of the send is not returned here; it arrives through the
                    // FeedbackMessageSent event.
                    MyViewModel.SendFeedback();
                }
            }
            catch(Exception ex)
            {
                // Send failures show the exception message under the error heading and are also
                // logged.
                DevExpress.Xpf.Core.DXMessageBox.Show(
                    LocalizableStrings.feedback_senderror + Environment.NewLine + ex.Message,
                    LocalizableStrings.feedback_send, MessageBoxButton.OK, MessageBoxImage.Error);
                ApplicationLogger.LogError("", ex);
            }
        }

        /// <summary>
        /// Passing false locks every input and shows the sending indicator, and passing true does
        /// the reverse.
        /// </summary>
        private void EnableUi(bool enable)
        {
            uiMessage.IsEnabled = enable;
            uiRating.IsEnabled = enable;
            uiIncludeScreenshot.IsEnabled = enable;
            uiScreenshot.IsEnabled = enable;
            uiEmail.IsEnabled = enable;
            uiPrivacy.IsEnabled = enable;
            uiSurvey.IsEnabled = enable;
            uiSend.IsEnabled = enable;

            uiSending.Visibility = enable ? Visibility.Collapsed : Visibility.Visible;
            uiSendingInfo.Visibility = enable ? Visibility.Collapsed : Visibility.Visible;
        }

        private void Survey_Click(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // The survey URL is opened with the system's default handler, and failures are
                // only logged.
                Process.Start(MyViewModel.Configuration.SurveyUrl);
            }
            catch (Exception ex)
            {
                ApplicationLogger.LogError("", ex);
            }
        }

        private void Privacy_Click(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Process.Start(MyViewModel.Configuration.PrivacyUrl);
            }
            catch (Exception ex)
            {
                ApplicationLogger.LogError("", ex);
            }
        }

        private void uiMessage_Validate(object sender, DevExpress.Xpf.Editors.ValidationEventArgs e)
        {
            // The message must be at least 20 characters long and not just whitespace. For
            // example, "Too short" (9 characters) fails, and so do 25 spaces or a non-string
            // value.
            if (e.Value == null || String.IsNullOrWhiteSpace(e.Value as string) || (e.Value as string).Length < 20)
            {
                e.IsValid = false;
                e.ErrorType = ErrorType.Warning;
                e.ErrorContent = LocalizableStrings.feedback_emptymessage;
            }
            else
            {
                e.IsValid = true;
            }

            // Marks the event handled so the validity set here is what the editor uses.
            e.Handled = true;
        }

        private void uiEmail_Validate(object sender, DevExpress.Xpf.Editors.ValidationEventArgs e)
        {
            // Email is optional, so a blank value passes. Anything else must parse as a
            // MailAddress; for example, "abc" throws FormatException and gets a warning.
            if (String.IsNullOrWhiteSpace(e.Value as string))
            {
                e.IsValid = true;
            }
            else
            {
                try
                {
                    new MailAddress(e.Value as string);
                    e.IsValid = true;
                }
                catch (FormatException)
                {
                    e.IsValid = false;
                    e.ErrorType = ErrorType.Warning;
                    e.ErrorContent = LocalizableStrings.feedback_invalidemail;
                }
            }

            e.Handled = true;
        }
        #endregion
    }
}
