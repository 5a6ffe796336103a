using System.Windows;

namespace CloudBrokerAgentUI.Interfaces;

/// <summary>
/// Provides the active WPF window.
/// </summary>
public interface IWindowProvider
{
    /// <summary>
    /// Returns the window that is active at call time.
    /// </summary>
    Window GetActiveWindow();
}
