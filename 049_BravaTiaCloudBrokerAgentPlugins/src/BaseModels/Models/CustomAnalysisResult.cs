namespace BravaTia.CloudBrokerAgent.Plugins.BaseModels.Models;

/// <summary>
/// A custom analysis: on success Result holds the licence data, on failure the error text.
/// </summary>
public class CustomAnalysisResult
{
    public bool IsSuccessful { get; set; }
    public string Result { get; set; } = string.Empty;
}
