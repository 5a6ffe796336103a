/*
 * BaseResponse whose Items each report, for one sync definition and entity pair, whether
 * validation succeeded, an error message and a sync job id.
 */
using System.Collections.Generic;

namespace BravaTia.Ldap.Models.Response
{
    public class SyncNowValidateItem
    {
        public int SyncDefId { get; set; }
        public int EntityId { get; set; }
        public bool ValidateSuccess { get; set; }
        public string ErrorMessage { get; set; }
        public int SyncJobId { get; set; }
    }

    public class SyncNowValidateResponse: BaseResponse
    {
        public List<SyncNowValidateItem> Items { get; set; }
    }
}
