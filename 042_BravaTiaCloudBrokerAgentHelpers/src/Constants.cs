namespace BravaTia.CloudBrokerAgent.Helpers;

public static class Constants
{
    /// <summary>
    /// Name the SaaS Agent installer is kept under: "BravaTiaSaaSAgent_{version}.msi", the pattern
    /// the updater searches for.
    /// </summary>
    public static string GetMsiUpdaterFileName(string version) => $"BravaTiaSaaSAgent_{version}.msi";
}
