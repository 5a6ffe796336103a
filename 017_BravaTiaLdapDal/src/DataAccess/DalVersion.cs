/*
 * Reports whether stored LdapServiceVersion data exists and saves it. Both jobs go to inherited
 * DalBase helpers, which get the logger and session builder passed in at construction.
 */
using Microsoft.Extensions.Logging;
using BravaTia.Ldap.Dal.Infrastructure;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.Interface.Dal;
using System.Threading.Tasks;

namespace BravaTia.Ldap.Dal.DataAccess
{
    public class DalVersion : DalBase, IDalVersion
    {
        #region Constructors

        public DalVersion(ILogger<DalVersion> logger, SessionFactoryBuilder applicationSession) : base(logger, applicationSession)
        {
            // Does nothing
        }
        
        #endregion
        
        #region Public Methods
        
        public bool HasVersionData()
        {
            // The answer depends only on the type; no argument picks out one particular record.
            return this.ObjectExists<LdapServiceVersion>();
        }

        public async Task SaveVersionData(LdapServiceVersion ldapServiceVersionData)
        {
            // Awaited, so any exception from the inherited upsert reaches this method's caller.
            await this.UpsertObjectAsync(ldapServiceVersionData);
        }
        
        #endregion
    }
}
