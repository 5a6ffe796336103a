using System.Windows;
using CloudBrokerAgentUI.Interfaces;

namespace CloudBrokerAgentUI.Services;

public class WpfWindowProvider : IWindowProvider
{
    /// <summary>The active window, else the main window.</summary>
    public Window GetActiveWindow()
        => Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive) ?? Application.Current.MainWindow;
}
