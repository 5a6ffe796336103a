/*
 * Contract that exposes the loaded agent config and a connection string, reloads the config, and
 * writes either the current config or a given one to file.
 */
using BravaTia.Ldap.Models.Config;

namespace BravaTia.Ldap.Models.Interface
{
    public interface ILdapAgentConfigFactory
    {
        LdapAgentConfig Config { get; }

        string ConnectionString { get; }

        void ReloadConfig();

        void WriteConfigFile();

        void WriteConfigFile(LdapAgentConfig config);
    }
}
