/*
 * Plain data holder pairing an address with a timeout and an access token.
 */
using System;

namespace BravaTia.EUS.Services
{
    public class BravatiaServerUrlRequest
    {
        public string Address { get; set; }
        public TimeSpan Timeout { get; set; }
        public string AccessToken { get; set; }
    }
}
