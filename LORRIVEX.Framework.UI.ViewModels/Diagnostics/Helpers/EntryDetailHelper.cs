namespace LORRIVEX.Framework.UI.ViewModels.Diagnostics.Helpers
{
    using System;
    using System.Collections;
    using System.Formats.Nrbf;
    using System.IO;
    using System.IO.Compression;
    using System.Linq;
    using System.Text;

    /// <summary>
    /// Recognises and converts log messages that hold base64 of gzip data or of a .NET binary
    /// serialized stream.
    /// </summary>
    public class EntryDetailHelper
    {
        /// <summary>
        /// Gets the instance.
        /// </summary>
        public static EntryDetailHelper Instance { get; } = new EntryDetailHelper();

        /// <summary>
        /// Tells whether the message is base64 of gzip data.
        /// </summary>
        public bool MessageIsZipped(string message)
        {
            var data = FromBase64(message);
            return data != null && data.Length > 2 && data[0] == 0x1f && data[1] == 0x8b;
        }

        /// <summary>
        /// Tells whether the message is base64 of a .NET binary serialized stream.
        /// </summary>
        public bool MessageIsBinarySerialized(string message)
        {
            var data = FromBase64(message);
            return data != null && NrbfDecoder.StartsWithPayloadHeader(data);
        }

        /// <summary>
        /// Unzips or dumps the message; a message of another format comes back unchanged.
        /// </summary>
        /// <param name="text">The message.</param>
        /// <param name="conversionType">The conversion.</param>
        /// <param name="levels">How deep a record tree is dumped.</param>
        /// <param name="showArrays">Whether array items are dumped.</param>
        /// <returns>The converted text.</returns>
        public string ConvertText(string text, ConversionType conversionType, int levels, bool showArrays)
        {
            if (conversionType == ConversionType.Unzip && MessageIsZipped(text))
            {
                using (var zip = new GZipStream(new MemoryStream(FromBase64(text)), CompressionMode.Decompress))
                using (var reader = new StreamReader(zip, Encoding.UTF8))
                {
                    return reader.ReadToEnd();
                }
            }

            if (conversionType == ConversionType.Deserialize && MessageIsBinarySerialized(text))
            {
                var dump = new StringBuilder();
                Dump(NrbfDecoder.Decode(new MemoryStream(FromBase64(text))), null, 0, levels, showArrays, dump);
                return dump.ToString();
            }

            return text;
        }

        private static byte[] FromBase64(string text)
        {
            try
            {
                return string.IsNullOrWhiteSpace(text) ? null : Convert.FromBase64String(text.Trim());
            }
            catch (FormatException)
            {
                return null;
            }
        }

        private static void Dump(object value, string name, int level, int levels, bool showArrays, StringBuilder dump)
        {
            var indent = new string(' ', level * 2) + (name == null ? string.Empty : name + " = ");
            var record = value as SerializationRecord;
            if (record is PrimitiveTypeRecord primitive)
            {
                value = primitive.Value;
            }
            else if (record != null)
            {
                dump.AppendLine(indent + record.TypeName.FullName);
                if (level + 1 < levels && record is ClassRecord classRecord)
                {
                    foreach (var member in classRecord.MemberNames)
                    {
                        Dump(classRecord.GetRawValue(member), member, level + 1, levels, showArrays, dump);
                    }
                }
                else if (level + 1 < levels && showArrays && record is ArrayRecord)
                {
                    var items = (IEnumerable)record.GetType().GetMethod("GetArray", new[] { typeof(bool) })?.Invoke(record, new object[] { true });
                    var index = 0;
                    foreach (var item in items ?? Enumerable.Empty<object>())
                    {
                        Dump(item, "[" + index++ + "]", level + 1, levels, showArrays, dump);
                    }
                }

                return;
            }

            dump.AppendLine(indent + (value ?? "null"));
        }
    }
}
