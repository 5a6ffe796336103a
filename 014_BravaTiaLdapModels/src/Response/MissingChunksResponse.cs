/*
 * BaseResponse whose ChunksNumbers lists integer chunk numbers.
 */
using System.Collections.Generic;

namespace BravaTia.Ldap.Models.Response
{
    public class MissingChunksResponse : BaseResponse
    {
        public List<int> ChunksNumbers { get; set; }
    }
}
