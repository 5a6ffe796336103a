/*
 * Returns the workstations as a list inside a ServiceResult.
 */
using BravaTia.Shared.Domain;
using BravaTia.Shared.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BravaTia.Shared.DI;

public interface IWorkstationsService
{
    Task<ServiceResult<List<Workstation>>> GetAllWorkstations();
}
