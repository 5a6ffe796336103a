/*
 * Serves LDAP check work in two directions. Agents pull the pending path and domain checks for
 * their agent id and post the results back. Request-side callers store a check, then poll the data
 * layer until a result row appears or the configured timeout passes. Path checks and domain checks
 * follow the same shape: save a request, race a polling task against a delay of
 * LdapCheckWaitTimeoutSec, reject a missing or invalid result, and delete the result row once it
 * has been read. Every public method catches the exceptions raised inside its try block and
 * reports them through the returned response object instead of throwing.
 */
using System.Web;
using AutoMapper;
using Microsoft.Extensions.Logging;
using BravaTia.Ldap.Common;
using BravaTia.Ldap.Models;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.DTOs.LdapDomains;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Models.Interface;
using BravaTia.Ldap.Models.Interface.Dal;
using BravaTia.Ldap.Models.Interface.ServiceWorkers;
using BravaTia.Ldap.Models.Response;

namespace BravaTia.Ldap.Service.Workers;

public class LdapCheckWorker: BaseWorker, ILdapCheckWorker
{
   private readonly IDalLdapCheck _dalLdapCheck;
    private readonly IDalDomains _dalDomains;
    private readonly IMapper _mapper;

    public LdapCheckWorker(
        ILogger<LdapCheckWorker> logger,
        ILdapServiceAppConfig appConfig,
        IDalLdapCheck dalLdapCheck,
        IDalDomains dalDomains,
        IMapper mapper
        ): base(logger, appConfig)
    {
        _dalLdapCheck = dalLdapCheck;
        _dalDomains = dalDomains;
        _mapper = mapper;
    }

    

    public async Task<LdapCheckResponse> GetLdapCheckRequests(int agentId)
    {
        Logger.LogDebug($"GetLdapCheckRequests: agentId={agentId}");

        var response = new LdapCheckResponse();

        try
        {
            // Items are loaded before domains; if loading items throws, domains are never loaded
            // and the response carries only the error.
            await SetCheckItems(response, agentId);

            await SetCheckDomains(response, agentId);

            
            // The null-conditional makes a null list compare as false, so an agent with no pending
            // work produces no debug entry.
            if((response.Domains?.Count > 0) || (response.Items?.Count > 0))
            {
                Logger.LogDebug($"GetLdapCheckRequests: response={response}");
            }

        }
        catch (Exception exc)
        {
            WriteErrorResponse(response, exc, $"GetLdapCheckRequests error. agentId={agentId}");
        }

        

        return response;
    }


    public async Task<BaseResponse> SaveLdapPathCheckResult(LdapCheckResponse checkResult)
    {
        Logger.LogDebug($"SaveLdapPathCheckResult: checkResult={checkResult}");

        var response = new BaseResponse();
        
        try
        {

            // A null or empty list is turned into an exception, so the caller gets an error
            // response instead of a silent success.
            if (checkResult.Items == null || checkResult.Items.Count == 0)
            {
                throw new Exception("checkResult.Items is empty");
            }

            await _dalLdapCheck.SaveLdapPathCheckResult(checkResult.Items);


        }
        catch (Exception exc)
        {
            WriteErrorResponse(response, exc, $"SaveLdapPathCheckResult error: checkResult={checkResult}");
        }
        
        return response;
    }

    public async Task<BaseResponse> SaveLdapDomainCheckResult(LdapCheckResponse checkResult)
    {
        Logger.LogDebug($"SaveLdapDomainCheckResult: checkResult={checkResult}");

        var response = new BaseResponse();

        try
        {

            if (checkResult.Domains == null || checkResult.Domains.Count == 0)
            {
                throw new Exception("checkResult.Domains is empty");
            }

            await _dalLdapCheck.SaveCheckedDomainsAsync(checkResult.Domains);


        }
        catch (Exception exc)
        {
            WriteErrorResponse(response, exc, $"SaveLdapDomainCheckResult error: checkResult={checkResult}");
        }

        return response;
    }



    public async Task<LdapCheckResponse> LdapCheckRequestAsync(LdapCheck checkRequest )
    {
        Logger.LogDebug($"LdapCheckRequestAsync started: checkRequest={checkRequest}");

        var response = new LdapCheckResponse();

        try
        {
            

            // Saves the request and stores the returned id in checkRequest.CheckId before polling
            // starts, so the request object passed to the poll carries its stored id.
            await SetCheckLdapPathRequest (checkRequest);

            // The timeout task is never cancelled; the polling loop stops on its own once the
            // same timeout has passed.
            var waitTimeout = Task.Delay(AppConfig.LdapCheckWaitTimeoutSec * 1000);

            // wait until check will be completed
            var getResultTask = GetLdapCheckResult(checkRequest) ;
            // With LdapCheckWaitTimeoutSec of 30 the delay is 30000 ms, and whichever task
            // finishes first ends the wait.
            await Task.WhenAny(waitTimeout, getResultTask);


            // If the delay won, the polling task is still running and is left to end at its own
            // deadline.
            if (getResultTask.IsCompleted == false)
            {
                throw new Exception($"GetLdapCheckResult error. Timeout {AppConfig.LdapCheckWaitTimeoutSec} seconds was over");
            }


            // Result does not block here because the task is known to be complete; if the poll
            // faulted, the exception is rethrown here and handled by the catch below.
            var checkResult = getResultTask.Result;

            // The poll also finishes with null when its own deadline passes just before the delay
            // completes.
            if (checkResult == null)
            {
                throw new Exception("GetLdapCheckResult unexpected error. No data");
            }



            if (checkResult.IsValid == false)
            {
                // The invalid row is deleted before throwing, so it is not left behind for a later
                // lookup.
                await _dalLdapCheck.DeleteCheckResultAsync(checkResult);

                throw new Exception("Error check LDAP path");
            }

            

            response.Items = new List<LdapCheck>
            {
                checkResult
            };


            // The row is removed only after the result object has been placed in response.Items.
            await _dalLdapCheck.DeleteCheckResultAsync(checkResult);

            Logger.LogDebug($"LdapCheckRequestAsync finished. response={response}");


        }

        catch (Exception exc)
        {
            WriteErrorResponse(response, exc, $"LdapCheckRequestAsync error.checkRequest={checkRequest}", "Error check LDAP path");
        }

        return response;
    }

    public async Task<GenericResponse> CheckDomainAsync(CheckLdapDomainDto checkDomainDto)
    {
        // Mapping happens outside the try, so a mapping failure propagates to the caller instead
        // of becoming an error response.
        var domain = _mapper.Map<CheckLdapDomain>(checkDomainDto);

        var response = new GenericResponse();

        Logger.LogDebug($"CheckDomain: domain={domain}");

        try
        {

            // The domain is saved as not yet checked.
            domain.Checked = '0';

            //propertie is not encrypted
            domain.Password = HttpUtility.UrlEncode(domain.Password);
            domain.Password = HttpUtility.UrlDecode(domain.Password);

            // Both secrets are encrypted before the domain is saved, so SaveDomainToCheckAsync
            // receives only the encrypted values.
            domain.Password = Encryptor.SafeEncrypt(domain.Password);
            domain.ClientSecret = Encryptor.SafeEncrypt(domain.ClientSecret);

            // The returned id is the key the poll below uses to find the result for this domain.
            var domainId = await _dalLdapCheck.SaveDomainToCheckAsync(domain);
       

            // wait until check will be completed. Checking of LDAP domain differs from checking of LDAP path
            var waitTimeout = Task.Delay(AppConfig.LdapCheckWaitTimeoutSec * 1000);

            var getResultTask = GetCheckDomainResult(domainId);
            await Task.WhenAny(waitTimeout, getResultTask);


            if (getResultTask.IsCompleted == false)
            {
                throw new Exception($"Timeout {AppConfig.LdapCheckWaitTimeoutSec} seconds was over");
            }

            var checkResult = getResultTask.Result;


            if (checkResult == null)
            {
                throw new Exception("CheckDomain unexpected error. No data");
            }

            // Any Valid value other than '1' counts as a failure, and the row is deleted before
            // throwing.
            if (checkResult.Valid != '1')
            {
                await _dalLdapCheck.DeleteCheckDomainAsync(checkResult);
   
                throw new Exception("Check domain error");
            }

            // Only a Valid of '1' reaches this line, so BoolVal is always true on success.
            response.BoolVal = checkResult.Valid == '1';

            await _dalLdapCheck.DeleteCheckDomainAsync(checkResult);

            Logger.LogDebug($"CheckDomain finished. result={checkResult}");

        }
        catch (Exception exc)
        { 
            CreateErrorResponse(response, exc, $"CheckDomain error: domain={domain}", "Check domain error");
        }

        return response;
    }


    private async Task SetCheckLdapPathRequest(LdapCheck checkRequest)
    {
        // Checked is forced to false whatever the caller sent, so the stored request always starts
        // out unprocessed.
        checkRequest.Checked = false;
       checkRequest.CheckId = await _dalLdapCheck.SaveLdapCheckRequestAsync(checkRequest);
    }

    /// <summary>
    /// Polls until a row exists, at intervals of LdapCheckResultIntervalMs, and returns null once
    /// LdapCheckWaitTimeoutSec has passed; the caller also races it against a timeout.
    /// </summary>
    private async Task<CheckLdapDomain?> GetCheckDomainResult(int domainId)
    {
        CheckLdapDomain? result = null;
        var deadline = DateTime.UtcNow.AddSeconds(AppConfig.LdapCheckWaitTimeoutSec);

        while(DateTime.UtcNow < deadline)
        {
            var checkResult = await _dalLdapCheck.GetCheckedDomainAsync(domainId);

            var checkResource = checkResult;
            result = checkResource;

            if (result != null)
            {
                break;
            }

            // A fixed pause between queries; with 500 ms and a 30 second deadline, this gives at
            // most about 60 queries.
            await Task.Delay(AppConfig.LdapCheckResultIntervalMs);

        }


       
        return result;
    }

    /// <summary>
    /// Polls the same way as GetCheckDomainResult, but looks up the result by the whole request and
    /// passes LdapCheckExpireSec through to the data layer.
    /// </summary>
    private async Task<LdapCheck?> GetLdapCheckResult(LdapCheck checkRequest)
    {
        LdapCheck? result = null;
        var deadline = DateTime.UtcNow.AddSeconds(AppConfig.LdapCheckWaitTimeoutSec);

        while(DateTime.UtcNow < deadline)
        {
            var checkResult = await _dalLdapCheck.GetLdapCheckResultAsync(checkRequest, AppConfig.LdapCheckExpireSec);

            var checkResource = checkResult;
            result = checkResource;

            if (result != null)
            {
                break;
            }

            await Task.Delay(AppConfig.LdapCheckResultIntervalMs);

        }

        

        return result;
    }

    private async Task SetCheckItems(LdapCheckResponse response, int agentId)
    {
       
        var allItems = await _dalLdapCheck.GetCheckRequestsAsync(agentId);
      
        var items = allItems;

        if (items == null || items.Count == 0)
        {
            return;
        }

        foreach (var ldapPathCheck in items)
        {
            // looking for potential MS domain
            if (string.IsNullOrEmpty(ldapPathCheck.LdapPath) == true &&
                ldapPathCheck.Domain.Type is not (LdapServerType.AzureAd 
                or LdapServerType.Aws_Ec2 
                or LdapServerType.Okta
                or LdapServerType.GoogleWs))
            {
                ldapPathCheck.LdapPath = "LDAP://" + ldapPathCheck.Domain.DomainName;
            }

        }

        // The items are changed in place and handed to the agent as the same list.
        response.Items = items;
    }


    private async Task SetCheckDomains(LdapCheckResponse response, int agentId)
    {
        
        var allItems = await _dalLdapCheck.GetDomainsToCheckAsync(agentId);

       
        var items = allItems;


        // An empty list leaves response.Domains unset instead of assigning an empty list.
        if (items == null || items.Count == 0)
        {
            return;
        }

        response.Domains = items;
    }

}
