namespace CloudBrokerAgentUI.ViewModels;

/// <summary>One recorded integration as the integration screen lists it.</summary>
public class IntegrationServiceItemData
{
    public string Name { get; set; } = string.Empty;
    public string Url { get; set; } = string.Empty;
}
