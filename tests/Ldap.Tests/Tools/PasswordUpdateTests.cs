using System.Diagnostics;
using BravaTia.Ldap.Agent.Models;
using BravaTia.Ldap.Models.Config;
using BravaTia.Microservices.Common;
using Ldap.Tests.Agent;
using Microsoft.Extensions.Configuration;
using Xunit;

namespace Ldap.Tests.Tools;

public class PasswordUpdateTests
{
    private const string Tool = "BravaTia.Ldap.AgentPasswordUpdate";

    /// <summary>
    /// The agent password update tool (012), run from a subfolder of the agent's folder with both
    /// options, rewrites the agent's shipped appsettings.json and kestrel.config: the agent's settings
    /// class reads Settings:Password back and its config factory the certificate password, and both
    /// decrypt (as the agent's token request and its Kestrel setup do) to the passwords typed in; the
    /// other settings stay.
    /// </summary>
    [Fact]
    public async Task BothPasswords_AreWrittenEncrypted()
    {
        var agent = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "agent-" + Guid.NewGuid().ToString("N")[..8])).FullName;
        var tools = Directory.CreateDirectory(Path.Combine(agent, "PasswordUpdate")).FullName;
        // The tool finds the agent's folder from its own executable's path, so the executable is a copy; its libraries are links.
        foreach (var file in Directory.GetFiles(AppContext.BaseDirectory))
            if (Path.GetFileName(file) == Tool) File.Copy(file, Path.Combine(tools, Tool));
            else File.CreateSymbolicLink(Path.Combine(tools, Path.GetFileName(file)), file);
        foreach (var file in new[] { "appsettings.json", "kestrel.config", "ldapAgentConfig.json" })
            File.Copy(Path.Combine(AgentHost.Root, "043_BravaTiaLdapAgent", file), Path.Combine(agent, file));

        using var process = Process.Start(new ProcessStartInfo(Path.Combine(tools, Tool)) { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true })!;
        await process.StandardInput.WriteAsync("3\ncert-pw\nservice-pw\n");
        process.StandardInput.Close();
        var output = await process.StandardOutput.ReadToEndAsync();
        await process.WaitForExitAsync();
        Assert.Contains("Successfully overwritten Directory Synchronization Service password.", output);

        var settings = new AgentConfigApp(new ConfigurationBuilder().SetBasePath(agent).AddJsonFile("appsettings.json").Build());
        Assert.Equal(("agent", "api/auth", "service-pw"), (settings.UserName, settings.PostApiAuthPath, Encryptor.SafeDecrypt(settings.Password)));
        var kestrel = new LdapAgentConfigFactory(Path.Combine(agent, "ldapAgentConfig.json"), Path.Combine(agent, "kestrel.config")).Config.Kesterel;
        Assert.Equal((8090, "localhost.pfx", "cert-pw"), (kestrel.Port, kestrel.CertFileName, Encryptor.Decrypt(kestrel.CertPassword)));
        Directory.Delete(agent, true);
    }
}
