/*
 * Tests of the messaging library: Kafka headers are mapped to message metadata, a produce result
 * throws only on failure, and the batch producer commits two transactional batches started at the
 * same moment through one producer. The batch test needs no broker because it runs against
 * librdkafka's in-process mock cluster.
 */
using System.Text;
using BravaTia.Infrastructure.Messaging.Abstractions;
using BravaTia.Infrastructure.Messaging.Abstractions.Enums;
using BravaTia.Infrastructure.Messaging.Abstractions.Extensions;
using BravaTia.Infrastructure.Messaging.Abstractions.Models;
using BravaTia.Infrastructure.Messaging.Abstractions.Models.Exceptions;
using BravaTia.Infrastructure.Messaging.Produce;
using Confluent.Kafka;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Libraries.Tests.Infrastructure;

public class MessagingTests
{
    [Theory]
    [InlineData("{\"Name\":\"svc\",\"Version\":\"1.0\"}", "svc")]
    [InlineData("not json", null)]
    public void Headers_MapToMetadata_FirstValueWins_AndABadProducedByLeavesOnlyItNull(string producedBy, string expectedName)
    {
        // The tenant header is added twice, so the assertion below can check that "tenant-1", the
        // first value, is kept. No action-type header is added, which is why ActionType is
        // expected to be null.
        var headers = new Headers
        {
            { KafkaHeaderConstants.TenantIdHeaderPropertyName, Encoding.UTF8.GetBytes("tenant-1") },
            { KafkaHeaderConstants.TenantIdHeaderPropertyName, Encoding.UTF8.GetBytes("tenant-2") },
            { KafkaHeaderConstants.ProducedByHeaderPropertyName, Encoding.UTF8.GetBytes(producedBy) },
            { KafkaHeaderConstants.TypeOfMessageHeaderPropertyName, Encoding.UTF8.GetBytes("My.Event") },
        };

        var metadata = headers.ToMessageHeader();

        Assert.Equal("tenant-1", metadata.TenantId);
        // A ProducedBy value that is not valid JSON yields a null ProducedBy, while the other
        // fields are still read.
        Assert.Equal(expectedName, metadata.ProducedBy?.Name);
        Assert.Equal("My.Event", metadata.TypeOfMessage);
        Assert.Null(metadata.ActionType);
    }

    [Theory]
    [InlineData(null, false)]
    [InlineData(Result.Success, false)]
    [InlineData(Result.Failure, true)]
    public void ThrowIfFailed_ThrowsOnlyForAFailedResult_WithTheRawResultInTheMessage(Result? result, bool throws)
    {
        // The null row checks that calling ThrowIfFailed on a null ProduceResult raises nothing.
        var produceResult = result == null ? null : new ProduceResult { Result = result.Value, RawResult = "broker down" };

        var ex = Record.Exception(() => produceResult.ThrowIfFailed());

        Assert.Equal(throws, ex is ProducerResultException);
        if (throws) Assert.Contains("broker down", ex.Message);
    }

    [Fact]
    public async Task BatchProducer_TwoBatchesSentAtOnceThroughTheSharedProducer_BothCommit()
    {
        // The transactional id is set because librdkafka needs one before it allows transactions.
        var settings = new ProducerSettings { Identifier = "batch", TopicName = "batch-topic", ProducerConfig = new ProducerConfig { TransactionalId = "batch-test" } };
        // No Kafka broker can be had: librdkafka's mock cluster takes the transactions.
        settings.ProducerConfig.Set("test.mock.num.brokers", "1");
        var producer = new BravaTiaKafkaBatchProducer(settings, NullLogger<BravaTiaKafkaBatchProducer>.Instance);
        var batch = new[] { new ProducerBatchMessage<string> { Value = "{\"n\":1}" }, new ProducerBatchMessage<string> { Value = "{\"n\":2}" } };

        // The same batch is sent twice at once, so both transactions go through one shared
        // producer and each must report Success.
        var results = await Task.WhenAll(producer.ProduceAsync(batch, "tenant"), producer.ProduceAsync(batch, "tenant"));

        Assert.All(results, r => Assert.Equal(Result.Success, r.Result));
    }
}
