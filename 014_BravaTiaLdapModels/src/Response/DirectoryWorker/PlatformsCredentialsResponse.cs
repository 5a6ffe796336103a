/*
 * BaseResponse carrying a list of extended platform-credential DTOs in CredentialsList.
 */
using System.Collections.Generic;
using BravaTia.Ldap.Models.DTOs.PlatformsCredentialsService;

namespace BravaTia.Ldap.Models.Response.DirectoryWorker
{
    public class PlatformsCredentialsResponse : BaseResponse
    {
        public IList<PlatformCredentialsExtendedDto> CredentialsList { get; set; }
    }
}
