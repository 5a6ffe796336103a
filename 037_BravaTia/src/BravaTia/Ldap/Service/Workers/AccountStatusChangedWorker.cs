/*
 * Handles an account's status change by passing this assembly's name and the account id to the
 * upgrade service's ProcessDeleteDbAsync, returning that response unchanged.
 */
using System;
using System.Reflection;
using System.Threading.Tasks;
using AutoMapper;
using FluentValidation;
using Microsoft.Extensions.Logging;
using BravaTia.Ldap.Models;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.Interface;
using BravaTia.Ldap.Models.Response;
using BravaTia.Ldap.Models.Interface.ServiceWorkers;

namespace BravaTia.Ldap.Service.Workers
{
    public class AccountStatusChangedWorker : BaseWorker, IAccountStatusChangedWorker
    {
        private readonly IUpgradeService _upgradeService;

        public AccountStatusChangedWorker(ILogger<ProductActivationWorker> logger, ILdapServiceAppConfig appConfig, IUpgradeService upgradeService)
            : base(logger, appConfig)
        {
            _upgradeService = upgradeService;
        }

        public async Task<BaseResponse> HandleAccountStatusChangedAsync(string accountId)
        {
            // The name is taken from the runtime type's assembly.
            var assemblyName = GetType().Assembly.GetName();
            var response = await _upgradeService.ProcessDeleteDbAsync(assemblyName, accountId);
            return response;
        }
    }
}
