/*
 * Wraps the agent's broker hub receiver endpoints for the UI: listing, reading, saving, updating
 * and deleting receivers, testing their connection, clearing a receiver's buffer, and reading or
 * switching the chrome debug flag. Each method builds a URL from BaseUrl and calls IApiService. On
 * any exception it logs the error and returns a fallback value instead of throwing: an empty list,
 * null, a ConnectionFailed response, false, or a short failure text. Callers therefore see
 * failures only through these fallbacks.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CloudBrokerAgentUI.Core.Configuration;
using CloudBrokerAgentUI.Core.Interfaces;
using CloudBrokerAgentUI.Core.Models;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using BravaTia.CloudBrokerAgent.Domain.Responses;

namespace CloudBrokerAgentUI.Core.Services
{
    public class ReceiverService : IReceiverService
    {
        private IApiService _apiService;
        private ILogger<ReceiverService> _logger;
        private readonly ApiSettings _apiSettings;
        /// <summary>
        /// These route pieces are joined only in CheckById; the other methods spell out their
        /// routes in full.
        /// </summary>
        private const string BrokerHubReceiversKey = "/api/v1/BrokerhubReceivers/";
        private const string BufferingKey = "/api/v1/Buffer/";
        private const string CheckConnectionKey = "CheckConnection/";
 
        public ReceiverService(IApiService apiService, IOptions<ApiSettings> apiSettings, ILogger<ReceiverService> logger)
        {
            _apiService = apiService;
            _logger = logger;
            _apiSettings = apiSettings.Value;
        }
        public async Task<List<BrokerHubReceiverDto>> GetAll()
        {
            try
            {
                string url = _apiSettings.BaseUrl + "/api/v1/BrokerhubReceivers/GetAll";
                return await _apiService.GetAsync<List<BrokerHubReceiverDto>>(url, null);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error getting all broker hub receivers");
                // An empty list is returned on failure, so a failed fetch and a hub with no
                // receivers look the same to the caller.
                return new List<BrokerHubReceiverDto>();
            }
        }

        public async Task<string> Update(BrokerHubReceiverDto brokerHubReceiverDto)
        {
            try
            {
                string url = _apiSettings.BaseUrl + "/api/v1/BrokerhubReceivers/brokerhubReceiver";
                // The PUT goes to the same brokerhubReceiver route that Save posts to and Delete
                // deletes on; only the HTTP verb selects the operation.
                return await _apiService.PutAsync(url, brokerHubReceiverDto);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error updating broker hub receiver");
                return "Update failed";
            }
        }
        public async Task<BrokerHubReceiverDto?> GetById(int receiverId)
        {
            try
            {
                // The agent reads the id from the query string.
                string url = _apiSettings.BaseUrl + $"/api/v1/BrokerhubReceivers/brokerhubReceiver?receiverId={receiverId}";
                return await _apiService.GetAsync<BrokerHubReceiverDto>(url, null);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error getting broker hub receiver by ID");
                // On any failure the caller receives null instead of an exception.
                return null;
            }
        }
        public async Task<BrokerhubreceiverConnectionResponse?> CheckByData(BrokerHubReceiverDto brokerHubReceiverDto)
        {
            try
            {
                // A null secret is replaced by an empty string before posting, so the body never
                // carries null for ClientSecret; the caller's DTO is changed in place.
                brokerHubReceiverDto.ClientSecret = string.IsNullOrEmpty(brokerHubReceiverDto.ClientSecret) ? string.Empty: brokerHubReceiverDto.ClientSecret;
                string url = _apiSettings.BaseUrl + $"/api/v1/BrokerhubReceivers/CheckConnection/ByData";
                return await _apiService.PostAsync<BrokerhubreceiverConnectionResponse>(url, brokerHubReceiverDto);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error checking broker hub connection");
                // Failure is expressed as a ConnectionFailed result with the text "Connection
                // Failed", so the UI can show it like any other check outcome.
                return new BrokerhubreceiverConnectionResponse(BravaTia.CloudBrokerAgent.Domain.Enums.BrokerhubreceiverConnectionStatus.ConnectionFailed, "Connection Failed");
            }
        }
        public async Task<BrokerhubreceiverConnectionResponse?> CheckById(int id)
        {
            try
            {
                // For id 7 this gives
                // {BaseUrl}/api/v1/BrokerhubReceivers/CheckConnection/ById?brokerHubReceiverId=7,
                // and the same id is also sent as the post body.
                string url = $"{_apiSettings.BaseUrl}{BrokerHubReceiversKey}{CheckConnectionKey}ById?brokerHubReceiverId={id}";
                return await _apiService.PostAsync<BrokerhubreceiverConnectionResponse>(url, id);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error checking broker hub connection");
                return new BrokerhubreceiverConnectionResponse(BravaTia.CloudBrokerAgent.Domain.Enums.BrokerhubreceiverConnectionStatus.ConnectionFailed, "Connection Failed");
            }
        }
        public async Task<string> Delete(int? id)
        {
            try
            {
                string url = _apiSettings.BaseUrl + "/api/v1/BrokerhubReceivers/brokerhubReceiver";
                // The id is not placed in the URL; it is handed to DeleteAsync as its second
                // argument, the same way ClearBufferByReceiverId passes its receiver id, and a
                // null id is passed through unchanged.
                return await _apiService.DeleteAsync(url,id);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error deleting broker hub receiver");
                return "Delete failed";
            }
        }
        public async Task<string> Save(BrokerHubReceiverDto brokerHubReceiverDto)
        {
            try
            {
                // This applies the same null-to-empty rule as CheckByData to the caller's object
                // before it is posted.
                brokerHubReceiverDto.ClientSecret = string.IsNullOrEmpty(brokerHubReceiverDto.ClientSecret) ? string.Empty : brokerHubReceiverDto.ClientSecret;
                string url = _apiSettings.BaseUrl + $"/api/v1/BrokerhubReceivers/brokerhubReceiver";
                return await _apiService.PostAsync(url, brokerHubReceiverDto);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error saving broker hub receiver");
                return "Save failed";
            }
        }
        public async Task<string> ClearBufferByReceiverId(int receiverId)
        {
            try
            {
                string url = _apiSettings.BaseUrl + "/api/v1/Buffer/ClearByReceiverId";
                // Clears buffered data for one receiver through the Buffer route; a failure is
                // logged with the receiver id and reported as "Clear process failed".
                return await _apiService.DeleteAsync(url,receiverId);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error clearing buffer for receiver: {ReceiverId}", receiverId);
                return "Clear process failed";
            }
        }
        public async Task<string> UpdateChromeEnabled(bool enable)
        {
            try
            {
                string url = _apiSettings.BaseUrl + "/api/v1/BrokerhubReceivers/chromedebug";
                // The flag is sent as the PUT body, and GetChromeDebug reads it back from the same
                // route.
                return await _apiService.PutAsync(url,enable);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error updating broker hub receiver");
                return "Update failed";
            }
        }
        public async Task<bool> GetChromeDebug()
        {
            try
            {
                string url = _apiSettings.BaseUrl + "/api/v1/BrokerhubReceivers/chromedebug";
                return await _apiService.GetAsync<bool>(url, null);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error getting the data in broker hub receiver");
               // False is returned on failure, so an agent that cannot be reached reads as
               // debugging disabled.
               return false;
            }

        }
    }
} 
