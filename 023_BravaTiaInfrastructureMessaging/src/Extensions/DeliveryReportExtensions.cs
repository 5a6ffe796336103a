/*
 * Converts a producer delivery report into a ProduceResult, logs it and passes it to an optional
 * callback. BravaTiaKafkaProducerBase.Produce uses it as its delivery handler.
 */
using Confluent.Kafka;
using BravaTia.Infrastructure.Messaging.Abstractions.Enums;
using BravaTia.Infrastructure.Messaging.Abstractions.Models;
using Serilog;

namespace BravaTia.Infrastructure.Messaging.Extensions
{
    public static class DeliveryReportExtensions
    {
        public static void HandleDelivery<TKey, TValue>(this DeliveryReport<TKey, TValue> deliveryReport,
            Action<ProduceResult>? callback)
        {
            // Only Persisted counts as success; NotPersisted and PossiblyPersisted both map to
            // Failure.
            var result = new ProduceResult
            {
                Result = deliveryReport.Status == PersistenceStatus.Persisted ? Result.Success : Result.Failure,
                RawResult = deliveryReport
            };

            switch (result.Result)
            {
                case Result.Success:
                    Log.Debug("Result: {Result} [Status: {Status} offset: {Offset} timestamp: {TimeStamp}]",
                        result.Result, deliveryReport.Status, deliveryReport.Offset.Value,
                        deliveryReport.Timestamp);
                    break;
                case Result.Failure:
                    // Both outcomes are logged at Debug through the static Serilog logger; only
                    // the failure line includes the error.
                    Log.Debug(
                        "Result: {Result} [Status: {Status} offset: {Offset} timestamp: {TimeStamp} error: {Error}]",
                        result.Result, deliveryReport.Status, deliveryReport.Offset.Value,
                        deliveryReport.Timestamp, deliveryReport.Error);
                    break;
            }

            callback?.Invoke(result);
        }
    }
}
