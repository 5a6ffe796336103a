/*
 * Finds a registered consumer by exact, case-sensitive identifier and throws
 * BravaTiaKafkaConsumerException when none matches.
 */
using BravaTia.Infrastructure.Messaging.Abstractions.Consume;
using BravaTia.Infrastructure.Messaging.Abstractions.Models.Exceptions;

namespace BravaTia.Infrastructure.Messaging.Extensions
{
    public static class BravaTiaKafkaConsumerExtension
    {
        public static IBravaTiaKafkaConsumer GetByIdentifier(this IEnumerable<IBravaTiaKafkaConsumer> consumers, string identifier)
        {
            // SingleOrDefault throws InvalidOperationException if two consumers share the
            // identifier.
            var consumer = consumers.SingleOrDefault(singletons => singletons.Identifier == identifier);
            if (consumer == null)
                throw new BravaTiaKafkaConsumerException($"No consumer with identifier {identifier} was found. Check that configuration is present in appsettings, and it was properly registered with AddKafkaConsumer method.");
            return consumer;
        }
    }
}
