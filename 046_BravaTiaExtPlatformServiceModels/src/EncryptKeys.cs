using System;

namespace BravaTia.ExtPlatformService.Models
{
    /// <summary>
    /// The one place that holds the 3DES key (24 bytes) and IV (8 bytes) shared by the service, the
    /// ETL and the values stored in appsettings.json.
    /// </summary>
    public static class EncryptKeys
    {
        public static byte[] Key { get; } = Convert.FromBase64String("ALAZgoYqWmZmQYLRdpC15VYp8ljG1cpt");
        public static byte[] Iv { get; } = Convert.FromBase64String("jjSV/g1R9AQ=");
    }
}
