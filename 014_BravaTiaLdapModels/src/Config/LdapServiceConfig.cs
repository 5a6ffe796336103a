/*
 * Settings of the LDAP service that are saved to a file: the connection to the BravaTia server,
 * the database connection, Kestrel hosting, and service state flags. ToString joins three summary
 * strings, each built from a subset of the fields. The database summary masks DbPassword, and
 * JalderenPassword, both GUIDs and most of the flags appear in none of the summaries.
 */
using System;
using BravaTia.Ldap.Models.Enum;

namespace BravaTia.Ldap.Models.Config
{

    /// <summary>
    /// Use serialization, because this class is saved to file
    /// </summary>
    [Serializable]
    public class LdapServiceConfig
    {
        //bravaTia server settings       
        public string JalderenServiceHost { get; set; }

        /// <summary>
        /// Port of the server named by JalderenServiceHost.
        /// </summary>
        public int JalderenServicePort { get; set; }
        public string JalderenUserName { get; set; }
        public string JalderenPassword { get; set; }
        public string JalderenGuid { get; set; }

        //database settings
        public DataBaseType DbType { get; set; }
        public string DbServer { get; set; }
        public int DbPort { get; set; }
        public string DbName { get; set; }
        public string DbUser { get; set; }
        public string DbPassword { get; set; }
        public bool EncryptedConnectionSql { get; set; }
        public bool TrustServerCertificate { get; set; }        
        public KesterelConfig Kestrel { get; set; }

        public DateTime ActiveUsersRefreshDate { get; set; }
        public bool LdapServiceApproved { get; set; }
        public bool RequiredJalderenMigration { get; set; }        
        public bool AutoDatabaseCreation { get; set; }
        /// <summary>
        /// This property and SameGuidAsJalderenServer default to true when the object is
        /// constructed; every other flag defaults to false.
        /// </summary>
        public bool NeedSendLdapServiceUrlToJalderen { get; set; } = true; 
        public bool SameGuidAsJalderenServer { get; set; } = true;
        public string LdapServiceHost { get; set; }
        public string LdapServiceGuid { get; set; }
        public string QuartzDbName { get; set; } = "dss_quartz";
        public int FirebirdDbType { get; set; } = 1;
        public bool AllowMySqlNoneSsl { get; set; }

        public override string ToString()
        {
            // The three sections are separated by a space and a newline.
            return $"General config:{GeneralConfigString}" +
                   $" \n BravaTia config:{JalderenConfigString}" +
                   $" \n DB config: {DbConfigString}";
        }

        public string GeneralConfigString => $"ActiveUsersRefreshDate={ActiveUsersRefreshDate}, Kestrel: {Kestrel}, " +
                                             $"LdapServiceApproved={LdapServiceApproved}, " +
                                             $"NeedSendLdapServiceUrlToJalderen={NeedSendLdapServiceUrlToJalderen}";


        /// <summary>
        /// The actual password never appears here; the string always shows ***.
        /// </summary>
        public string DbConfigString => $"DbServer={DbServer}," +
                                        $"DbType={DbType}," +
                                        $"DbName={DbName}," +
                                        $"DbUser={DbUser}," +
                                        $"DbPassword=***," +
                                        $"DbPort={DbPort}";

        /// <summary>
        /// JalderenPassword and JalderenGuid are left out.
        /// </summary>
        public string JalderenConfigString =>
                $"JalderenServiceHost={JalderenServiceHost}," +
                $"JalderenServicePort={JalderenServicePort}," +
                $"JalderenUserName={JalderenUserName}";            
    }
}
