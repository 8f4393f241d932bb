namespace LORRIVEX.Framework.UI.ViewModels.Interfaces
{
    using System;
    using System.Drawing;
    using System.Threading.Tasks;

    /// <summary>
    /// Edits the database settings.
    /// </summary>
    public interface IDatabaseSettingsViewModel
    {
        /// <summary>
        /// Writes the settings and offers a restart.
        /// </summary>
        Task SaveAsync();

        /// <summary>
        /// Puts back the saved values.
        /// </summary>
        void Cancel();
    }

    /// <summary>
    /// A notification with a link.
    /// </summary>
    public interface INotificationItemViewModel
    {
        /// <summary>
        /// Opens the link with the shell.
        /// </summary>
        void OpenLink();
    }

    /// <summary>
    /// The kinds of feedback.
    /// </summary>
    public enum FeedbackType
    {
        Bug,
        General,
        NewFeature,
        Suggestion
    }

    /// <summary>
    /// Where feedback goes.
    /// </summary>
    public class FeedbackConfiguration
    {
        public string Recipient { get; set; }

        public string Sender { get; set; }

        public string SmtpHost { get; set; }

        public int SmtpPort { get; set; } = 25;

        /// <summary>
        /// Gets or sets the folder mails are written to instead of being sent, if any.
        /// </summary>
        public string PickupDirectory { get; set; }

        public string PrivacyUrl { get; set; }

        public string SurveyUrl { get; set; }
    }

    /// <summary>
    /// Sends feedback.
    /// </summary>
    public interface IFeedbackViewModel
    {
        /// <summary>
        /// Raised when sending ended: an empty string, or the error's text.
        /// </summary>
        event EventHandler<string> FeedbackMessageSent;

        FeedbackType FeedbackType { get; }

        FeedbackConfiguration Configuration { get; }

        Bitmap Screenshot { get; set; }

        int Rating { get; set; }

        string RatingText { get; set; }

        /// <summary>
        /// Sends the feedback in the background.
        /// </summary>
        void SendFeedback();
    }
}
