namespace LORRIVEX.Framework.UI.ViewModels.Views
{
    using System.Diagnostics;
    using LORRIVEX.Framework.Exceptions;
    using LORRIVEX.Framework.Resources;
    using LORRIVEX.Framework.UI.ViewModels.Interfaces;

    /// <summary>
    /// A notification: its text, its image and the link it opens.
    /// </summary>
    public class NotificationItemViewModel : INotificationItemViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NotificationItemViewModel"/> class.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="link">The link, if any.</param>
        /// <param name="image">The image's path or URI, if any.</param>
        public NotificationItemViewModel(string text, string link, string image = null)
        {
            Text = text;
            Link = link;
            Image = image;
        }

        /// <summary>
        /// Gets the text.
        /// </summary>
        public string Text { get; }

        /// <summary>
        /// Gets the link, if any.
        /// </summary>
        public string Link { get; }

        /// <summary>
        /// Gets the image's path or URI, if any.
        /// </summary>
        public string Image { get; }

        /// <inheritdoc />
        public void OpenLink()
        {
            if (string.IsNullOrWhiteSpace(Link))
            {
                throw new FrameworkException(LocalizableStrings.notification_nolink);
            }

            Process.Start(new ProcessStartInfo(Link) { UseShellExecute = true });
        }
    }
}
