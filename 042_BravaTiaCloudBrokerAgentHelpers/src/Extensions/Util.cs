/*
 * Reads and writes whole files as UTF-8 JSON with Newtonsoft.Json defaults; writing produces
 * indented JSON and replaces any existing file content.
 */
using Newtonsoft.Json;
using System.Text;

namespace BravaTia.CloudBrokerAgent.Helpers.Extensions;

internal static class Util
{
    private static readonly Encoding _filesEncoding = Encoding.UTF8;

    public static T? GetObjectFromFile<T>(string filePath)
    {
        // A missing file throws FileNotFoundException, and the JSON literal null returns default.
        return JsonConvert.DeserializeObject<T>(File.ReadAllText(filePath, _filesEncoding));
    }

    public static async Task<T?> GetObjectFromFileAsync<T>(string filePath)
    {
        var data = await File.ReadAllTextAsync(filePath, _filesEncoding);
        return JsonConvert.DeserializeObject<T>(data);
    }

    public static async Task WriteObjectInFileAsync<T>(string filePath, T obj)
    {
        var data = JsonConvert.SerializeObject(obj, Formatting.Indented);
        await File.WriteAllTextAsync(filePath, data, _filesEncoding);
    }
}
