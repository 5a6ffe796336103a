/*
 * Serializes producer keys and values with Newtonsoft.Json. Raw byte arrays are rejected, strings
 * must already be valid JSON and pass through unchanged, and other values are serialized, so a
 * null value becomes the text null.
 */
using Newtonsoft.Json;
using BravaTia.Infrastructure.Messaging.Abstractions.Models.Exceptions;

namespace BravaTia.Infrastructure.Messaging.Produce
{
    internal static class BravaTiaKafkaProducerHelper
    {
        internal static string GetSerializedMessage<T>(T message)
            => message switch
            {
                byte[] => throw new ProducerSerializationException("Raw byte[] values are not allowed. Please use the object type value."),
                string jsonMessage when IsValidJsonString(jsonMessage) => jsonMessage,
                string jsonMessage => throw new ProducerSerializationException("Provided string message is not a valid json. Please use the object type or provide a valid json string. Message: " + jsonMessage),
                _ => JsonConvert.SerializeObject(message)
            };

        /// <summary>
        /// Strings pass through unchanged; other keys are JSON-serialized, so a key of 42 becomes
        /// the text 42.
        /// </summary>
        internal static string GetSerializedKey<T>(T key)
            => key is string keyString ? keyString : JsonConvert.SerializeObject(key);

        /// <summary>
        /// Any parse error means the string is invalid: hello fails, while {"a":1} passes.
        /// </summary>
        private static bool IsValidJsonString(string message)
        {
            try
            {
                Newtonsoft.Json.Linq.JToken.Parse(message);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
