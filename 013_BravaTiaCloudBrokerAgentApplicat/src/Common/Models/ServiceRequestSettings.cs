/*
 * Reads per-request identity values from the current HTTP context's claims: tenant name, email and
 * display name. The constructor resolves the customer name once, trying customer_name, then
 * cloud_customer_name, then "none". Email and Name read claims again on each access. Each read of
 * TenantId also opens a tenant logging context, and Dispose releases the handle from the last such
 * read.
 */
using Microsoft.AspNetCore.Http;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces;
using BravaTia.CloudBrokerAgent.Helpers.Extensions;
using BravaTia.CloudBrokerAgent.Helpers.Utils;

namespace BravaTia.CloudBrokerAgent.Application.Common.Models;

public class ServiceRequestSettings : IServiceRequestSettings
{
    private const string NoneValue = "none";
    private readonly string _customerName;
    private IDisposable _customerLoggerDisposable;
    private readonly IHttpContextAccessor _httpContextAccessor;

    public ServiceRequestSettings(IHttpContextAccessor accessor)
    {
        _customerName = accessor.GetClaimValue("customer_name") ?? accessor.GetClaimValue("cloud_customer_name") ??
                        NoneValue;
        _httpContextAccessor = accessor;
    }

    public string TenantId => GetTenantNameWithLogger();

    /// <summary>
    /// A missing email claim yields "none", but a missing name claim yields an empty string.
    /// </summary>
    public string Email => _httpContextAccessor.GetClaimValue("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/emailaddress") ?? NoneValue;

    public string Name => _httpContextAccessor.GetClaimValue("name") ?? string.Empty;

    public void Dispose()
    {
        _customerLoggerDisposable?.Dispose();
        GC.SuppressFinalize(this);
    }

    private string GetTenantNameWithLogger()
    {
        // The handle returned by LogTenantContext is kept in a field so Dispose can release it.
        _customerLoggerDisposable = _customerName.LogTenantContext();
        return _customerName;
    }
}
