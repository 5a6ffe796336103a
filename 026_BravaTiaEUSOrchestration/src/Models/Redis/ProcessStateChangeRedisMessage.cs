/*
 * Carries a process state change through Redis: an operation type, a customer identifier, the
 * affected released process and the sending instance identifier. Every field has a fixed type, so
 * unlike the payload messages no type name is stored and ReadJson converts each token directly. A
 * missing token stops reading with a NullReferenceException; writing uses the default serializer
 * because CanWrite is false. Deserialize is the string-based entry point.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using BravaTia.Shared.Models;

namespace BravaTia.EUS.Orchestration.Models.Redis;

[JsonConverter(typeof(ProcessStateChangeMessageConverter))]
public class ProcessStateChangeRedisMessage : RedisMessageBase
{
    public ProcessStateChangeOperationType ProcessStateChangeOperationType { get; }
    public string CustomerId { get; }
    /// <summary>
    /// Converted from its token with ToObject, so its JSON shape must match the ReleasedProcess
    /// type.
    /// </summary>
    public ReleasedProcess ReleasedProcess { get; }

    public ProcessStateChangeRedisMessage(
        ProcessStateChangeOperationType processStateChangeOperationType,
        string customerId,
        ReleasedProcess releasedProcess,
        Guid identifier) : base(identifier)
    {
        ProcessStateChangeOperationType = processStateChangeOperationType;
        CustomerId = customerId;
        ReleasedProcess = releasedProcess;
    }

    /// <summary>
    /// Prints only the released process's ProcessGuid, so ToString throws when ReleasedProcess is
    /// null.
    /// </summary>
    public override string ToString() =>
        $"[[ProcessStateChangeOperationType: {ProcessStateChangeOperationType}], [CustomerId: {CustomerId}], " +
        $"[EusInstanceIdentifier: {EusInstanceIdentifier}], [ReleasedProcess: {ReleasedProcess.ProcessGuid}]]";

    public static ProcessStateChangeRedisMessage Deserialize(string json) =>
        JsonConvert.DeserializeObject<ProcessStateChangeRedisMessage>(json)!;
}

public class ProcessStateChangeMessageConverter : JsonConverter
{
    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => JToken.FromObject(value).WriteTo(writer);

    public override object? ReadJson(
        JsonReader reader,
        Type objectType,
        object? existingValue,
        JsonSerializer serializer)
    {
        var jObject = JObject.Load(reader);

        var processStateChangeOperationType = jObject.SelectToken(nameof(ProcessStateChangeRedisMessage.ProcessStateChangeOperationType));
        var customerIdToken = jObject.SelectToken(nameof(ProcessStateChangeRedisMessage.CustomerId));
        var releasedProcessToken = jObject.SelectToken(nameof(ProcessStateChangeRedisMessage.ReleasedProcess));
        var eusInstanceIdentifierToken = jObject.SelectToken(nameof(ProcessStateChangeRedisMessage.EusInstanceIdentifier));

        // All four tokens must be present; the exception message lists each of them, missing ones
        // printing as empty.
        if (new[] { processStateChangeOperationType, customerIdToken, releasedProcessToken, eusInstanceIdentifierToken }.Any(t => t == null))
        {
            throw new NullReferenceException(
                $"{nameof(AgentsHubMethodsRedisMessageConverter)}::{nameof(ReadJson)}: " +
                $"None of the {nameof(AgentsHubMethodsRedisMessage)} properties can be null. " +
                $"{nameof(ProcessStateChangeRedisMessage.ProcessStateChangeOperationType)}:{processStateChangeOperationType}, " +
                $"{nameof(ProcessStateChangeRedisMessage.CustomerId)}:{customerIdToken}, " +
                $"{nameof(ProcessStateChangeRedisMessage.ReleasedProcess)}: {releasedProcessToken}, " +
                $"{nameof(ProcessStateChangeRedisMessage.EusInstanceIdentifier)}: {eusInstanceIdentifierToken}");
        }

        // The operation type is cast from its stored integer with no range check, and the
        // identifier string must be in a Guid format or the Guid constructor throws.
        return new ProcessStateChangeRedisMessage(
            (ProcessStateChangeOperationType)processStateChangeOperationType!.Value<int>(),
            customerIdToken!.Value<string>()!,
            releasedProcessToken!.ToObject<ReleasedProcess>()!,
            new Guid(eusInstanceIdentifierToken!.Value<string>()!));
    }

    public override bool CanWrite => false;

    public override bool CanConvert(Type objectType) => true;
}
