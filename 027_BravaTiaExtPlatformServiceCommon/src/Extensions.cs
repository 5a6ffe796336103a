/*
 * Two string helpers: one collapses words into a single capitalised identifier, and the other
 * pretty-prints JSON or falls back to the input.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Json;

namespace BravaTia.ExtPlatformService.Common
{
    public static class Extensions
    {
        public static string ToPascalCase(this string text)
        {
            // Lowercasing first lets all-caps words be title-cased too: "ORDER id" becomes "Order
            // Id" and then "OrderId".
            return CultureInfo.InvariantCulture.TextInfo.ToTitleCase(text.ToLowerInvariant())
                .Replace("-", "").Replace("_", "").Replace(" ", "");
        }

        public static string BeautifyJson(this string text)
        {
            try
            {
                using var stream = new MemoryStream();
                // The writer is disposed before the stream is read, so everything it wrote has
                // been flushed.
                using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true }))
                {
                    var document = JsonDocument.Parse(text);
                    document.WriteTo(writer);
                }
                return Encoding.UTF8.GetString(stream.ToArray());
            }
            catch
            {
                // Invalid JSON or null input returns the text unchanged.
                return text;
            }
        }
    }
}
