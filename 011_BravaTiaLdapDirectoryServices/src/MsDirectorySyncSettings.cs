using BravaTia.Ldap.Models.Class;

namespace BravaTia.Ldap.DirectoryServices
{
    /// <summary>
    /// Settings for Windows Active Directory synchronization
    /// </summary>
    public class MsDirectorySyncSettings: DirectorySyncSettings
    {
        /// <summary>
        /// Parameterless constructor adds no state; all settings come from DirectorySyncSettings.
        /// </summary>
        public MsDirectorySyncSettings() { }
    }
}
