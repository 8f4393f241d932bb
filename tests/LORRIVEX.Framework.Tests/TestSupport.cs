using System;
using System.Collections.Generic;
using System.IO;
using LORRIVEX.Framework.Authorization;
using LORRIVEX.Framework.UI.ViewModels.Helpers;
using Xunit;

// The message, file picker and restart helpers are static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LORRIVEX.Framework.Tests
{
    /// <summary>
    /// A temporary folder for a test's files, and the messages the view models show meanwhile.
    /// </summary>
    public class TestSupport : IDisposable
    {
        private readonly Func<string, MessageType, Exception, MessageResult> _handler;

        public TestSupport()
        {
            Folder = Path.Combine(Path.GetTempPath(), "lorrivex-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            _handler = (message, type, exception) =>
            {
                Messages.Add(message);
                return Answer;
            };
            MessageServiceHelper.MessageRequestedEvent += _handler;
        }

        public string Folder { get; }

        public List<string> Messages { get; } = new List<string>();

        /// <summary>
        /// Gets or sets the answer to every message.
        /// </summary>
        public MessageResult Answer { get; set; } = MessageResult.OK;

        public string PathOf(string name)
        {
            return Path.Combine(Folder, name);
        }

        public AuthorizationService NewAuthorization()
        {
            return new AuthorizationService(PathOf("authorization.json"));
        }

        public void Dispose()
        {
            MessageServiceHelper.MessageRequestedEvent -= _handler;
            try
            {
                Directory.Delete(Folder, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
