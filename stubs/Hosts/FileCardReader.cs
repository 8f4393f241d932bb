// Stand-in for a card reader device (not a real driver): reports each UID written as a line to a
// file it watches.
namespace LORRIVEX.Stubs.Hosts
{
    using System;
    using System.IO;
    using System.Threading;
    using LORRIVEX.Framework.Authorization;

    /// <summary>
    /// A card reader that reads card UIDs, one a line, appended to a file.
    /// </summary>
    public class FileCardReader : ICardReader
    {
        private readonly string _path;
        private Timer _timer;
        private long _position;

        /// <summary>
        /// Initializes a new instance of the <see cref="FileCardReader"/> class.
        /// </summary>
        /// <param name="path">The file the UIDs are appended to.</param>
        public FileCardReader(string path)
        {
            _path = path;
        }

        /// <inheritdoc />
        public event EventHandler<string> CardRead;

        /// <inheritdoc />
        public void Start()
        {
            _position = File.Exists(_path) ? new FileInfo(_path).Length : 0;
            _timer = new Timer(x => Poll(), null, 100, 100);
        }

        /// <inheritdoc />
        public void Stop()
        {
            _timer?.Dispose();
            _timer = null;
        }

        private void Poll()
        {
            lock (this)
            {
                if (!File.Exists(_path) || new FileInfo(_path).Length <= _position)
                {
                    return;
                }

                using (var stream = new FileStream(_path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    stream.Position = _position;
                    var text = new StreamReader(stream).ReadToEnd();
                    var end = text.LastIndexOf('\n');
                    if (end < 0)
                    {
                        return;
                    }

                    _position += System.Text.Encoding.UTF8.GetByteCount(text.Substring(0, end + 1));
                    foreach (var line in text.Substring(0, end).Split('\n'))
                    {
                        if (line.Trim().Length > 0)
                        {
                            CardRead?.Invoke(this, line.Trim());
                        }
                    }
                }
            }
        }
    }
}
