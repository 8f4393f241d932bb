/*
 * Exercises the update check, feedback mail and notification link view models against files in the
 * per-test temporary folder that TestSupport creates and deletes. The update checks read a
 * manifest next to the test assembly or one written during the test, and compare its version with
 * the installed version passed to the constructor. Feedback goes to a pickup directory, so each
 * mail lands as a file the test can read back. Send waits for the FeedbackMessageSent event,
 * because the result arrives there rather than as a return value, and an empty string means
 * success.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using LORRIVEX.Framework.Exceptions;
using LORRIVEX.Framework.Resources;
using LORRIVEX.Framework.UI.ViewModels.Interfaces;
using LORRIVEX.Framework.UI.ViewModels.Updater;
using LORRIVEX.Framework.UI.ViewModels.Views;
using Xunit;

namespace LORRIVEX.Framework.Tests
{
    /// <summary>
    /// CheckForUpdatesView, FeedbackView and NotificationItemView through their view models.
    /// </summary>
    public class UpdatesFeedbackNotificationTests : IDisposable
    {
        /// <summary>
        /// Each test gets its own folder and message handler, and Dispose below releases both.
        /// </summary>
        private readonly TestSupport _support = new TestSupport();

        public void Dispose()
        {
            _support.Dispose();
        }

        [Fact]
        public async Task CheckForUpdatesReadsTheManifest()
        {
            // Against the shipped manifest, installed 1.0.0 is older than 1.1.0, so an update is
            // reported; installed 1.1.0 equals it, so none is.
            var shipped = new Uri(Path.Combine(AppContext.BaseDirectory, "update-manifest.xml"));
            var newer = await new CheckForUpdatesViewModel(shipped, new Version(1, 0, 0)).CheckForUpdatesAsync();
            Assert.True(newer.UpdateAvailable);
            Assert.False(newer.Mandatory);
            Assert.Equal("1.1.0", newer.Manifest.Version);
            Assert.EndsWith("Setup-1.1.0.msi", newer.Manifest.DownloadUrl);

            var equal = await new CheckForUpdatesViewModel(shipped, new Version(1, 1, 0)).CheckForUpdatesAsync();
            Assert.False(equal.UpdateAvailable);

            // This manifest holds only Version and Mandatory. Installed 1.1.0 is below 2.0, so the
            // update is mandatory. Once 2.0 is installed, Mandatory also reads false.
            File.WriteAllText(_support.PathOf("mandatory.xml"), "<Update><Version>2.0</Version><Mandatory>true</Mandatory></Update>");
            var mandatory = await new CheckForUpdatesViewModel(new Uri(_support.PathOf("mandatory.xml")), new Version(1, 1, 0)).CheckForUpdatesAsync();
            Assert.True(mandatory.UpdateAvailable && mandatory.Mandatory);
            Assert.False((await new CheckForUpdatesViewModel(new Uri(_support.PathOf("mandatory.xml")), new Version(2, 0)).CheckForUpdatesAsync()).Mandatory);

            // A manifest that does not exist makes the check fault rather than report no update;
            // any exception type passes.
            await Assert.ThrowsAnyAsync<Exception>(() => new CheckForUpdatesViewModel(new Uri(_support.PathOf("missing.xml")), new Version(1, 0)).CheckForUpdatesAsync());
        }

        [Fact]
        public void FeedbackIsMailedWithWhatWasEntered()
        {
            // The pickup folder must exist before sending; the failure test below uses a missing
            // one.
            var pickup = _support.PathOf("Mail");
            Directory.CreateDirectory(pickup);
            var model = NewFeedback(FeedbackType.General, pickup);
            model.Message = "The new log viewer is very helpful.";
            model.Email = "anna@example.com";
            model.Rating = 4;
            model.RatingText = "Very good";
            Assert.Equal(string.Empty, Send(model));
            var mail = File.ReadAllText(Directory.GetFiles(pickup).Single());
            Assert.Contains("To: support@localhost", mail);
            Assert.Contains("Reply-To: anna@example.com", mail);
            Assert.Contains("Type: General", mail);
            Assert.Contains("Rating: 4 (Very good)", mail);
            Assert.Contains("The new log viewer is very helpful.", mail);

            // Deleting the first mail lets Single below find just the second one.
            File.Delete(Directory.GetFiles(pickup).Single());
            model = NewFeedback(FeedbackType.Bug, pickup);
            model.Message = "Saving a role fails now and then.";
            Assert.Equal(string.Empty, Send(model));
            mail = File.ReadAllText(Directory.GetFiles(pickup).Single());
            // With no Email set, the mail carries no Reply-To header.
            Assert.DoesNotContain("Reply-To", mail);
            Assert.Contains("Type: Bug", mail);
        }

        [Fact]
        public void AFailingSendRaisesTheErrorText()
        {
            // The pickup points at a folder that was never created, so the send fails. The error
            // text comes back through the event instead of as an exception.
            var model = NewFeedback(FeedbackType.Suggestion, _support.PathOf("no such folder"));
            model.Message = "A suggestion that cannot be sent.";
            var error = Send(model);
            Assert.False(string.IsNullOrWhiteSpace(error));
        }

        [Fact]
        public void OpeningAMissingLinkThrowsAMessageForTheUser()
        {
            // A null link makes OpenLink throw FrameworkException with the localized no-link text
            // as its message.
            var model = new NotificationItemViewModel("A new version is there.", null);
            var exception = Assert.Throws<FrameworkException>(() => model.OpenLink());
            Assert.Equal(LocalizableStrings.notification_nolink, exception.Message);
        }

        private static FeedbackViewModel NewFeedback(FeedbackType type, string pickup)
        {
            // Settings for localhost with a pickup directory; the To header checked above comes
            // from Recipient.
            return new FeedbackViewModel(type, new FeedbackConfiguration { Sender = "feedback@localhost", Recipient = "support@localhost", SmtpHost = "localhost", PickupDirectory = pickup });
        }

        private static string Send(FeedbackViewModel model)
        {
            string result = null;
            // The event handler sets this. Wait fails the test if nothing arrives within 10
            // seconds, so a send that never reports cannot hang the run.
            var sent = new ManualResetEventSlim();
            model.FeedbackMessageSent += (s, e) =>
            {
                result = e;
                sent.Set();
            };
            model.SendFeedback();
            Assert.True(sent.Wait(10000));
            return result;
        }
    }
}
