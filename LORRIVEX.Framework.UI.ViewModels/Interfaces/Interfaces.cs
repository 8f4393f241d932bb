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
        /// <summary>
        /// Gets or sets the address the feedback goes to.
        /// </summary>
        public string Recipient { get; set; }

        /// <summary>
        /// Gets or sets the address the feedback comes from.
        /// </summary>
        public string Sender { get; set; }

        /// <summary>
        /// Gets or sets the SMTP host.
        /// </summary>
        public string SmtpHost { get; set; }

        /// <summary>
        /// Gets or sets the SMTP port.
        /// </summary>
        public int SmtpPort { get; set; } = 25;

        /// <summary>
        /// Gets or sets the folder mails are written to instead of being sent, if any.
        /// </summary>
        public string PickupDirectory { get; set; }

        /// <summary>
        /// Gets or sets the privacy statement's address, if any.
        /// </summary>
        public string PrivacyUrl { get; set; }

        /// <summary>
        /// Gets or sets the survey's address, if any.
        /// </summary>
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

        /// <summary>
        /// Gets the kind of feedback.
        /// </summary>
        FeedbackType FeedbackType { get; }

        /// <summary>
        /// Gets where the feedback goes.
        /// </summary>
        FeedbackConfiguration Configuration { get; }

        /// <summary>
        /// Gets or sets the screenshot, if any.
        /// </summary>
        Bitmap Screenshot { get; set; }

        /// <summary>
        /// Gets or sets the rating, 1 to 5.
        /// </summary>
        int Rating { get; set; }

        /// <summary>
        /// Gets or sets the rating's text.
        /// </summary>
        string RatingText { get; set; }

        /// <summary>
        /// Sends the feedback in the background.
        /// </summary>
        void SendFeedback();
    }
}
