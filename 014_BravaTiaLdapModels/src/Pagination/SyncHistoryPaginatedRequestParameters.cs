/*
 * Request parameters for sync history, which sort by end date, newest first, by default.
 */
using BravaTia.Ldap.Models.Enum;

namespace BravaTia.Ldap.Models.Pagination
{
  public class SyncHistoryPaginatedRequestParameters : PaginatedRequestParameters
  {
    public SyncHistoryPaginatedRequestParameters()
    {
      SortBy = "enddate";
      OrderDir = OrderDir.Desc;
    }
  }
}
