/*
 * Tests drive the log view model over logs that ApplicationLogger writes into a per-test folder,
 * using the shipped viewer configuration with its folders rewritten to point there. The
 * constructor copies the configuration, redirects the logger, then builds the model and hooks
 * AddDocument to number items the way the viewer tree does. Dispose points the logger back at its
 * default folder before the folder is deleted. The tests cover parsing of multi-line exception
 * entries, monitoring of appended lines, and collection and manual file loading. They also cover
 * packaging and mailing of collection files, the expert-mode conversions of zipped and
 * binary-serialized messages, and exception name lookup.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Threading;
using LORRIVEX.Framework.UI.ViewModels.Diagnostics;
using LORRIVEX.Framework.UI.ViewModels.Diagnostics.EventHandlers;
using LORRIVEX.Framework.UI.ViewModels.Diagnostics.Helpers;
using LORRIVEX.Logging;
using Xunit;

namespace LORRIVEX.Framework.Tests
{
    /// <summary>
    /// LogViewer with DocumentPage, EntryDetailView and ExpertModeView through the log view model,
    /// on logs ApplicationLogger wrote.
    /// </summary>
    public class LogViewerTests : IDisposable
    {
        private readonly TestSupport _support = new TestSupport();
        private readonly LogViewModel _model;
        private readonly List<AddDocumentEventArgs> _added = new List<AddDocumentEventArgs>();

        public LogViewerTests()
        {
            // The shipped configuration, its folders moved into the test's folder.
            var shipped = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Diagnostics", "LogViewerConfiguration.json"));
            // Replacing the {Temp}/LORRIVEX placeholder with the test folder, backslashes turned
            // into forward slashes, sends the configured locations into this test's folder, where
            // the tests later find Logs, Temp and Mail.
            File.WriteAllText(_support.PathOf("logviewer.json"), shipped.Replace("{Temp}/LORRIVEX", _support.Folder.Replace("\\", "/")));
            // Redirected before any test writes, so every entry lands in the Logs folder that the
            // rewritten configuration names.
            ApplicationLogger.Configure(_support.PathOf("Logs"));
            _model = new LogViewModel(_support.PathOf("logviewer.json"));

            // As the log viewer's tree does: each added item gets the next id.
            _model.AddDocument += (s, e) =>
            {
                // The id written back becomes the FileParentId of later file items: a location
                // reports parent 0, gets id 1, and its files then report parent 1.
                e.NewAddedItem = _added.Count + 1;
                _added.Add(e);
            };
        }

        public void Dispose()
        {
            // The logger is static, so leaving it on this folder would send later entries into a
            // deleted directory.
            ApplicationLogger.Configure(ApplicationLogger.DefaultFolder);
            _support.Dispose();
        }

        [Fact]
        public void ALogApplicationLoggerWroteIsParsedWithItsMultiLineException()
        {
            ApplicationLogger.LogError("first", null);
            // The second entry carries an exception that was really thrown, so its text spans
            // several lines including a stack trace.
            ApplicationLogger.LogError("second", Thrown());

            Assert.Equal(new[] { "Application" }, _model.GetCollections());
            _model.SelectedCollection = "Application";
            // Item 0 is the collection's location and item 1 its first file, per the numbering
            // above; the location's PatternType tells the model how to parse the file.
            var file = _added[1].File;
            var entries = _model.AddSelectedFile(file.FullName, file, _added[0].Location.PatternType);

            Assert.Equal(new[] { "ERROR", "ERROR" }, entries.Select(x => x.Level));
            Assert.Equal("first", entries[0].Message);
            // The exception lines must be folded into the message of the entry they follow:
            // message, newline, exception type and text, then the stack trace naming Thrown.
            Assert.StartsWith("second" + Environment.NewLine + "System.InvalidOperationException: broken", entries[1].Message);
            Assert.Contains(nameof(Thrown), entries[1].Message);
            // The parsed date must lie within a minute of the local clock.
            Assert.True((DateTime.Now - entries[1].Date).TotalMinutes < 1);
            // The returned list is the very instance stored under the key, not a copy.
            Assert.Same(entries, _model.SelectedFiles[file.FullName]);
            Assert.Equal(file.FullName, _model.DefaultFiles.Single().Key.FullName);

            _model.CloseFile(file.FullName);
            Assert.Empty(_model.SelectedFiles);
        }

        [Fact]
        public void MonitoringRaisesTheAppendedEntriesOfAFileThatStartsWithAByteOrderMark()
        {
            Directory.CreateDirectory(_support.PathOf("Logs"));
            // The log begins with only the UTF-8 preamble before the logger appends, so parsing
            // and monitoring have to cope with those leading bytes.
            File.WriteAllBytes(ApplicationLogger.LogFile, Encoding.UTF8.GetPreamble());
            ApplicationLogger.LogError("before", null);
            _model.SelectedCollection = "Application";
            var file = _added[1].File;
            // The key "tab" differs from the file path; monitoring and SelectedFiles are both
            // addressed by this key.
            _model.AddSelectedFile("tab", file, _added[0].Location.PatternType);
            var changes = new List<DocumentChangedEventArgs>();
            var changed = new ManualResetEventSlim();
            // The handler records the change and sets an event the test waits on, so the
            // assertions run only after the model has reported.
            _model.DocumentChanged += (s, e) =>
            {
                changes.Add(e);
                changed.Set();
            };

            _model.EnableMonitoring("tab", true);
            ApplicationLogger.LogError("after", null);
            // Waits up to five seconds for the append to be noticed; a timeout fails the test
            // instead of hanging it.
            Assert.True(changed.Wait(5000));
            _model.EnableMonitoring("tab", false);

            Assert.Equal("tab", changes[0].TabName);
            Assert.Same(file, changes[0].ChangedFile);
            // Only the new entry is raised, while the stored list holds both, so monitoring
            // appends to the existing entries instead of reloading the file.
            Assert.Equal(new[] { "after" }, changes[0].NewEntries.Select(x => x.Message));
            Assert.Equal(new[] { "before", "after" }, _model.SelectedFiles["tab"].Select(x => x.Message));
        }

        [Fact]
        public void SelectingACollectionRaisesItsLocationsAndFilesAndFilesAreAddedByHand()
        {
            Directory.CreateDirectory(_support.PathOf("Logs"));
            File.WriteAllText(_support.PathOf("Logs/b.log"), string.Empty);
            File.WriteAllText(_support.PathOf("Logs/a.log"), string.Empty);
            File.WriteAllText(_support.PathOf("Logs/other.txt"), string.Empty);

            _model.SelectedCollection = "Application";
            // Selecting the collection raises its location once, then one item per file; other.txt
            // is left out, and a.log comes before b.log although b.log was written first.
            Assert.Equal(new[] { "Application logs", "Application logs", "Application logs" }, _added.Select(x => x.Location.Name));
            Assert.Equal(new[] { null, "a.log", "b.log" }, _added.Select(x => x.File?.Name));
            Assert.Equal(new[] { 0, 1, 1 }, _added.Select(x => x.FileParentId));

            // Manual loading accepts a file outside the pattern and first raises its own location,
            // id 4; both manual files hang under that one location, so the second call adds no new
            // location.
            _model.LoadFileManually(_support.PathOf("Logs/other.txt"));
            _model.LoadFileManually(_support.PathOf("Logs/a.log"));
            Assert.Equal(new[] { null, "other.txt", "a.log" }, _added.Skip(3).Select(x => x.File?.Name));
            Assert.Equal(new[] { 0, 4, 4 }, _added.Skip(3).Select(x => x.FileParentId));
            Assert.Equal("ApplicationLogger", _added[4].Location.PatternType);
        }

        [Fact]
        public void APackageHoldsTheCollectionsFilesAndIsMailed()
        {
            ApplicationLogger.LogError("packed", null);
            Directory.CreateDirectory(_model.TempFilesFolder);
            File.WriteAllText(Path.Combine(_model.TempFilesFolder, "dump.tmp"), "temporary");
            var output = _support.PathOf("Output");
            Directory.CreateDirectory(output);

            // With no collection selected there is nothing to save and the call returns false.
            Assert.False(_model.SaveCollectionFiles(output, false, false, out _));
            _model.SelectedCollection = "Application";
            // With both flags false the single archive holds just the log and sent stays false.
            Assert.True(_model.SaveCollectionFiles(output, false, false, out var sent));
            Assert.False(sent);
            Assert.Equal(new[] { "Logs/application.log" }, Entries(Directory.GetFiles(output).Single()));

            // The output folder is emptied so the single-archive checks below see only the new
            // package.
            Directory.Delete(output, true);
            Directory.CreateDirectory(output);
            // With both flags true the archive also holds the temp folder's files under Temp/, and
            // sent is true.
            Assert.True(_model.SaveCollectionFiles(output, true, true, out sent));
            Assert.True(sent);
            Assert.Equal(new[] { "Logs/application.log", "Temp/dump.tmp" }, Entries(Directory.GetFiles(output).Single()));
            var mail = File.ReadAllText(Directory.GetFiles(_support.PathOf("Mail")).Single());
            Assert.Contains("To: support@localhost", mail);
            // The archive is named in the mail's attachment; quotes are stripped because the name
            // parameter may be quoted.
            Assert.Contains("name=" + Path.GetFileName(Directory.GetFiles(output).Single()), mail.Replace("\"", string.Empty));
        }

        [Fact]
        public void EntriesAreUnzippedAndDeserializedInExpertMode()
        {
            var zipped = new MemoryStream();
            using (var gzip = new GZipStream(zipped, CompressionMode.Compress))
            {
                gzip.Write(Encoding.UTF8.GetBytes("the unpacked text"));
            }

            // Base64 of gzip bytes is the form the helper has to recognise as zipped.
            var zippedText = Convert.ToBase64String(zipped.ToArray());
            var serialized = new MemoryStream();
#pragma warning disable SYSLIB0011
            // An Order graph, binary-serialized and Base64-encoded, gives a message the helper has
            // to recognise as serialized.
            new BinaryFormatter().Serialize(serialized, new Order { Name = "Widget", Items = new[] { 7, 8 } });
#pragma warning restore SYSLIB0011
            var serializedText = Convert.ToBase64String(serialized.ToArray());
            var helper = EntryDetailHelper.Instance;

            Assert.True(helper.MessageIsZipped(zippedText));
            Assert.False(helper.MessageIsZipped(serializedText));
            Assert.True(helper.MessageIsBinarySerialized(serializedText));
            Assert.False(helper.MessageIsBinarySerialized("plain text"));
            // Text that isn't in the requested form comes back unchanged instead of failing.
            Assert.Equal("plain text", helper.ConvertText("plain text", ConversionType.Unzip, 6, true));
            Assert.Equal(zippedText, helper.ConvertText(zippedText, ConversionType.Deserialize, 6, true));

            var detail = new EntryDetailViewModel { Entry = new UI.ViewModels.Diagnostics.Entities.LogEntry { Message = zippedText } };
            // Outside expert mode the detail view leaves the text as it is; only after ExpertMode
            // is set does the same call unzip it, keeping the input in OriginalText.
            detail.ConvertText(ConversionType.Unzip, 6, false);
            Assert.Equal(zippedText, detail.ConvertedText);
            detail.ExpertMode = true;
            detail.ConvertText(ConversionType.Unzip, 6, false);
            Assert.Equal("the unpacked text", detail.ConvertedText);
            Assert.Equal(zippedText, detail.OriginalText);

            // The depth argument bounds how far the graph is expanded: at 6 the first line is the
            // type name, fields are indented two spaces and array items four ("    [1] = 8"). At 2
            // the array shows only its type name, and at 1 only the type name and a newline come
            // back.
            var lines = helper.ConvertText(serializedText, ConversionType.Deserialize, 6, true).Split(Environment.NewLine);
            Assert.Equal(typeof(Order).FullName, lines[0]);
            Assert.Contains("  Name = Widget", lines);
            Assert.Contains("    [1] = 8", lines);
            var shallow = helper.ConvertText(serializedText, ConversionType.Deserialize, 2, false);
            Assert.Contains("  Items = System.Int32[]", shallow);
            Assert.DoesNotContain("[0]", shallow);
            Assert.Equal(typeof(Order).FullName + Environment.NewLine, helper.ConvertText(serializedText, ConversionType.Deserialize, 1, true));
        }

        [Fact]
        public void ExceptionNamesAreResolved()
        {
            // The first exception type name is found even after a prefix; the description is the
            // framework's own message for that type, and the link ends in the lower-cased full
            // type name.
            Assert.True(ExceptionHelper.Instance.AppendExceptionDescription("at x: System.IO.FileNotFoundException: no file", out var text, out var url));
            Assert.StartsWith("System.IO.FileNotFoundException: " + new FileNotFoundException().Message, text);
            Assert.EndsWith("/system.io.filenotfoundexception", url);
            // An unknown type gives false and a null link.
            Assert.False(ExceptionHelper.Instance.AppendExceptionDescription("Some.Unknown.ThingException happened", out text, out url));
            Assert.Null(url);
        }

        /// <summary>
        /// Returns an exception that was actually thrown, so its stack trace names this method.
        /// </summary>
        private static Exception Thrown()
        {
            try
            {
                throw new InvalidOperationException("broken");
            }
            catch (Exception exception)
            {
                return exception;
            }
        }

        /// <summary>
        /// Entry names are sorted so the assertions don't depend on the order inside the archive.
        /// </summary>
        private static string[] Entries(string zip)
        {
            using (var archive = ZipFile.OpenRead(zip))
            {
                return archive.Entries.Select(x => x.FullName).OrderBy(x => x).ToArray();
            }
        }

        /// <summary>
        /// BinaryFormatter requires [Serializable]; the public fields then appear by name in the
        /// deserialized text.
        /// </summary>
        [Serializable]
        public class Order
        {
            public string Name;
            public int[] Items;
        }
    }
}
