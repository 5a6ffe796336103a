/*
 * Web listener settings: the port defaults to 8000, plus an SSL switch and a certificate file with
 * its password.
 */
using System;

using BravaTia.Ldap.Models.Attributes;

namespace BravaTia.Ldap.Models.Config
{
    [AllowedBinaryDeserialization]
    [Serializable]
    public class KesterelConfig
    {
        public int Port { get; set; }= 8000;
        public bool UseSsl { get; set; }
        public string CertFileName { get; set; }
        public string CertPassword { get; set; }
        /// <summary>
        /// Leaves out CertPassword, so the printed text never carries the certificate password.
        /// </summary>
        public override string ToString() => $"Port={Port}, UseSsl={UseSsl}, CertFileName={CertFileName}";
    }
}
