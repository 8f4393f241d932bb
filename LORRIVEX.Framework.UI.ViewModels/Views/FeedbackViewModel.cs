namespace LORRIVEX.Framework.UI.ViewModels.Views
{
    using System;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Net.Mail;
    using System.Text;
    using System.Threading.Tasks;
    using LORRIVEX.Framework.UI.ViewModels.Interfaces;
    using LORRIVEX.Logging;

    /// <summary>
    /// Sends feedback as a mail.
    /// </summary>
    public class FeedbackViewModel : IFeedbackViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FeedbackViewModel"/> class.
        /// </summary>
        /// <param name="feedbackType">The kind of feedback.</param>
        /// <param name="configuration">Where the feedback goes.</param>
        /// <param name="screenshot">A screenshot to include, if any.</param>
        public FeedbackViewModel(FeedbackType feedbackType, FeedbackConfiguration configuration, Bitmap screenshot = null)
        {
            FeedbackType = feedbackType;
            Configuration = configuration;
            Screenshot = screenshot;
        }

        /// <inheritdoc />
        public event EventHandler<string> FeedbackMessageSent;

        /// <inheritdoc />
        public FeedbackType FeedbackType { get; }

        /// <inheritdoc />
        public FeedbackConfiguration Configuration { get; }

        /// <inheritdoc />
        public Bitmap Screenshot { get; set; }

        /// <inheritdoc />
        public int Rating { get; set; }

        /// <inheritdoc />
        public string RatingText { get; set; }

        /// <summary>
        /// Gets or sets the message.
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// Gets or sets the sender's e-mail address, if given.
        /// </summary>
        public string Email { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the screenshot is sent.
        /// </summary>
        public bool IncludeScreenshot { get; set; } = true;

        /// <inheritdoc />
        public void SendFeedback()
        {
            Task.Run(() =>
            {
                try
                {
                    Send();
                    FeedbackMessageSent?.Invoke(this, string.Empty);
                }
                catch (Exception exception)
                {
                    ApplicationLogger.LogError(string.Empty, exception);
                    FeedbackMessageSent?.Invoke(this, exception.Message);
                }
            });
        }

        private void Send()
        {
            var body = new StringBuilder()
                .AppendLine("Type: " + FeedbackType)
                .AppendLine("Rating: " + Rating + " (" + RatingText + ")")
                .AppendLine("E-mail: " + Email)
                .AppendLine()
                .AppendLine(Message);
            using (var mail = new MailMessage(Configuration.Sender, Configuration.Recipient, "Feedback: " + FeedbackType, body.ToString()))
            using (var client = new SmtpClient(Configuration.SmtpHost, Configuration.SmtpPort))
            {
                if (!string.IsNullOrWhiteSpace(Email))
                {
                    mail.ReplyToList.Add(Email);
                }

                // FeedbackView shows the screenshot for every type but General.
                if (IncludeScreenshot && Screenshot != null && FeedbackType != FeedbackType.General)
                {
                    var png = new MemoryStream();
                    Screenshot.Save(png, ImageFormat.Png);
                    png.Position = 0;
                    mail.Attachments.Add(new Attachment(png, "screenshot.png", "image/png"));
                }

                if (!string.IsNullOrEmpty(Configuration.PickupDirectory))
                {
                    client.DeliveryMethod = SmtpDeliveryMethod.SpecifiedPickupDirectory;
                    client.PickupDirectoryLocation = Configuration.PickupDirectory;
                }

                client.Send(mail);
            }
        }
    }
}
