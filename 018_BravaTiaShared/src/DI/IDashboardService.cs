/*
 * Sends a license release request and returns its outcome as a string ServiceResult.
 */
using System.Threading.Tasks;
using BravaTia.Shared.Domain;
using BravaTia.Shared.Models;

namespace BravaTia.Shared.DI;

public interface IDashboardService
{
    Task<ServiceResult<string>> RequestLicenseRelease(ReleaseLicenseRequest releaseLicenseRequest);
}
