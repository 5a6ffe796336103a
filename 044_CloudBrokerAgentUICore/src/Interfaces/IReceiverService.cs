/*
 * Contract for receiver records keyed by integer id: save, update, get one or all, and delete by
 * nullable id. Connection checks run either on supplied data or on a stored id. It also clears a
 * receiver's buffer and reads or sets a Chrome debug flag.
 */
using CloudBrokerAgentUI.Core.Models;
using BravaTia.CloudBrokerAgent.Domain.Responses;

namespace CloudBrokerAgentUI.Core.Interfaces;

public interface IReceiverService
{
    Task<string> Save(BrokerHubReceiverDto brokerHubReceiverDto);
    Task<string> Update(BrokerHubReceiverDto brokerHubReceiverDto);
    Task<BrokerHubReceiverDto> GetById(int id);
    Task<List<BrokerHubReceiverDto>> GetAll();
    Task<BrokerhubreceiverConnectionResponse> CheckByData(BrokerHubReceiverDto brokerHubReceiverDto);
    Task<BrokerhubreceiverConnectionResponse> CheckById(int id);
    Task<string> Delete(int? id);
    Task<string> ClearBufferByReceiverId(int receiverId);
    Task<string> UpdateChromeEnabled(bool enable);
    Task<bool> GetChromeDebug();
}
