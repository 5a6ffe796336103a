/*
 * Deserializes JSON text or UTF-8 bytes with Newtonsoft.Json, turning every exception into a false
 * result with obj set to default instead of throwing.
 */
using Newtonsoft.Json;
using System.Text;

namespace BravaTia.CloudBrokerAgent.Helpers.Extensions.JsonExtension;

public static class JsonSerializerExtension
{
    /// <summary>
    /// Treats a JSON property with no matching member on T as an error, so such input returns
    /// false.
    /// </summary>
    private static readonly JsonSerializerSettings _baseSettings = new()
    {
        MissingMemberHandling = MissingMemberHandling.Error
    };

    
    public static bool TryDeserialize<T>(byte[] bytes, out T? obj)
    {
        return TryDeserializeLocal(out obj, () => JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(bytes), _baseSettings));
    }
    
    public static bool TryDeserialize<T>(string json, out T? obj)
    {
        return TryDeserializeLocal(out obj, () => JsonConvert.DeserializeObject<T>(json, _baseSettings));
    }
    
    private static bool TryDeserializeLocal<T>(out T? obj, Func<T> func)
    {
        try
        {
            obj = func();
            return true;
        }
        catch
        {
            obj = default;
            return false;
        }
    }
}
