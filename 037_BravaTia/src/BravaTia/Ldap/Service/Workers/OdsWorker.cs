/*
 * Publishes deleted directory users for one customer to the ODS topic through a Kafka client.
 * Deleted entities are filtered to users and Microsoft users that have an email, then projected
 * into directory entities. The entities are wrapped in a request tagged with the customer name and
 * sent. Send failures and exceptions are logged and not rethrown.
 */
using Microsoft.Extensions.Logging;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.Config;
using BravaTia.Ldap.Models.Interface;
using BravaTia.Ldap.Models.LdapModels;
using BravaTia.Ldap.Models.Request;
using BravaTia.Microservices;

namespace BravaTia.Ldap.Service.Workers;

public class OdsWorker
{
    private readonly ILdapServiceAppConfig _appConfig;
    private readonly ILogger _logger;
    private readonly string _customerName;

    public OdsWorker(ILogger logger, ILdapServiceAppConfig appConfig, string customerName)
    {
        _logger = logger;
        _appConfig = appConfig;
        _customerName = customerName;
    }

    public async Task SendDeletedEntitiesAsync(IList<LdapEntity> deletedEntities)
    {
        try
        {
            // Spaces are stripped from the name, so "A B" becomes "AB". Distinct removes only
            // duplicates that DirectoryEntity's own equality recognises.
            var odsEntities = deletedEntities.Where(x => (x.BravatiaObjectType == Ldap.Models.Enum.BravaTiaObjectTypes.User || x.BravatiaObjectType == Ldap.Models.Enum.BravaTiaObjectTypes.MicrosoftUser) && !string.IsNullOrEmpty(x.Email))
                                             .Select(m => new DirectoryEntity
                                             {
                                                 Name = m.Name.Replace(" ", ""),
                                                 Email = m.Email,
                                                 ObjectType = m.BravatiaObjectType
                                             })
                                             .Distinct()
                                             .ToList();
            // When no deleted entity qualifies, nothing is sent and nothing is logged.
            if (!odsEntities.Any())
            {
                return;
            }

            var directoryWorkerRequest = new DirectoryWorkerRequest()
            {
                CustomerName = _customerName,
                Entities = odsEntities
            };
            var kafkaClient = new KafkaClient(_appConfig.ProducerConfig, _logger);
            var result = await kafkaClient.SendDataAsync(_appConfig.OdsTopic, directoryWorkerRequest, _customerName);
            if (result.HasError)
            {
                // Turning the send error into an exception routes it to the catch below for
                // logging and skips the success message.
                throw new Exception(result.ErrorMessage);
            }
            _logger.LogInformation($"OdsWorker | SendDeletedEntitiesAsync produce a message for customer '{_customerName}'.");
        }
        catch (Exception ex)
        {
            // The error is logged with the customer name and not rethrown, so the caller continues
            // normally.
            _logger.LogError(ex, $"OdsWorker | SendDeletedEntitiesAsync error for customer {_customerName}.");
        }
    }
}
