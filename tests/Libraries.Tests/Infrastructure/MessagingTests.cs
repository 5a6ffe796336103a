/*
 * Checks how Kafka headers become message metadata and when a produce result raises
 * ProducerResultException.
 */
using System.Text;
using BravaTia.Infrastructure.Messaging.Abstractions;
using BravaTia.Infrastructure.Messaging.Abstractions.Enums;
using BravaTia.Infrastructure.Messaging.Abstractions.Extensions;
using BravaTia.Infrastructure.Messaging.Abstractions.Models;
using BravaTia.Infrastructure.Messaging.Abstractions.Models.Exceptions;
using Confluent.Kafka;
using Xunit;

namespace Libraries.Tests.Infrastructure;

public class MessagingTests
{
    [Theory]
    [InlineData("{\"Name\":\"svc\",\"Version\":\"1.0\"}", "svc")]
    [InlineData("not json", null)]
    public void Headers_MapToMetadata_FirstValueWins_AndABadProducedByLeavesOnlyItNull(string producedBy, string expectedName)
    {
        // The tenant header appears twice, and the first value, tenant-1, is the one mapped.
        var headers = new Headers
        {
            { KafkaHeaderConstants.TenantIdHeaderPropertyName, Encoding.UTF8.GetBytes("tenant-1") },
            { KafkaHeaderConstants.TenantIdHeaderPropertyName, Encoding.UTF8.GetBytes("tenant-2") },
            { KafkaHeaderConstants.ProducedByHeaderPropertyName, Encoding.UTF8.GetBytes(producedBy) },
            { KafkaHeaderConstants.TypeOfMessageHeaderPropertyName, Encoding.UTF8.GetBytes("My.Event") },
        };

        var metadata = headers.ToMessageHeader();

        Assert.Equal("tenant-1", metadata.TenantId);
        // Unparsable JSON in the produced-by header leaves only ProducedBy null while the other
        // fields still map.
        Assert.Equal(expectedName, metadata.ProducedBy?.Name);
        Assert.Equal("My.Event", metadata.TypeOfMessage);
        // No action-type header was given, so ActionType stays null.
        Assert.Null(metadata.ActionType);
    }

    [Theory]
    [InlineData(null, false)]
    [InlineData(Result.Success, false)]
    [InlineData(Result.Failure, true)]
    public void ThrowIfFailed_ThrowsOnlyForAFailedResult_WithTheRawResultInTheMessage(Result? result, bool throws)
    {
        // A null produce result is passed as well; ThrowIfFailed is called on it as an extension
        // method and must not throw.
        var produceResult = result == null ? null : new ProduceResult { Result = result.Value, RawResult = "broker down" };

        var ex = Record.Exception(() => produceResult.ThrowIfFailed());

        Assert.Equal(throws, ex is ProducerResultException);
        // The exception message carries the RawResult text.
        if (throws) Assert.Contains("broker down", ex.Message);
    }
}
