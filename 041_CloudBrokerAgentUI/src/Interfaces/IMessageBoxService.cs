using System.Windows;

namespace CloudBrokerAgentUI.Interfaces;

/// <summary>
/// Dialog contract that returns the standard MessageBoxResult, with a custom icon set.
/// </summary>
public interface IMessageBoxService
{
    MessageBoxResult Show(string message, string title = "BravaTia SaaS Agent Message", 
                          MessageBoxButton buttons = MessageBoxButton.OK, 
                          Views.CustomMessageBox.MessageBoxIcon icon = Views.CustomMessageBox.MessageBoxIcon.None, bool topmost = false);

    /// <summary>
    /// Same as above, with a timeout given in milliseconds.
    /// </summary>
    MessageBoxResult Show(string message, int timeoutMs, string title = "BravaTia SaaS Agent Message", 
                          MessageBoxButton buttons = MessageBoxButton.OK, 
                          Views.CustomMessageBox.MessageBoxIcon icon = Views.CustomMessageBox.MessageBoxIcon.None, bool topmost = false);

    /// <summary>
    /// Exdended dialog for the use case when we want to close a browser from the plugin and 
    /// there are multiple sessions and the user can choose what to close.
    /// </summary>
    ViewModels.Dialogs.CloseChromeConfirmationViewModel.ChromeConfirmationResult ShowCloseChromeConfirmation(Window owner = null, bool topmost = false);
}
