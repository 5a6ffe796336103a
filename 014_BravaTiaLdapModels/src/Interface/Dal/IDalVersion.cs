using BravaTia.Ldap.Models.Class;
using System.Threading.Tasks;

namespace BravaTia.Ldap.Models.Interface.Dal
{
    /// <summary>
    /// Data-access contract for the service version records kept in the database.
    /// </summary>
    public interface IDalVersion
    {
        /// <summary>
        /// Determines if there is already version data recorded.
        /// </summary>
        /// <returns>Boolean flag</returns>
        bool HasVersionData();

        /// <summary>
        /// Saves a new version entry.
        /// </summary>
        /// <param name="ldapServiceVersionData">New checkpoint data to store in the database</param>
        /// <returns>Task</returns>
        Task SaveVersionData(LdapServiceVersion ldapServiceVersionData);
    }
}
