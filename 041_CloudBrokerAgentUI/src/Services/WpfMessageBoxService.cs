/*
 * Shows the application's custom dialogs for callers that only hold IMessageBoxService. Both Show
 * overloads end in CustomMessageBox.Show, called through the application dispatcher with no owner
 * window, and return the button the user picked.
 */
using System.Windows;
using CloudBrokerAgentUI.Interfaces;
using CloudBrokerAgentUI.ViewModels.Dialogs;
using CloudBrokerAgentUI.Views;

namespace CloudBrokerAgentUI.Services;

/// <summary>
/// The application's dialogs (CustomMessageBox, CloseChromeConfirmation), shown on the UI thread
/// whichever thread asks.
/// </summary>
public class WpfMessageBoxService : IMessageBoxService
{
    /// <summary>
    /// Passes a timeout of 0 to the other overload.
    /// </summary>
    public MessageBoxResult Show(string message, string title = "BravaTia SaaS Agent Message",
        MessageBoxButton buttons = MessageBoxButton.OK,
        CustomMessageBox.MessageBoxIcon icon = CustomMessageBox.MessageBoxIcon.None, bool topmost = false)
        => Show(message, 0, title, buttons, icon, topmost);

    /// <summary>
    /// Dispatcher.Invoke blocks the calling thread until the dialog returns its result.
    /// </summary>
    public MessageBoxResult Show(string message, int timeoutMs, string title = "BravaTia SaaS Agent Message",
        MessageBoxButton buttons = MessageBoxButton.OK,
        CustomMessageBox.MessageBoxIcon icon = CustomMessageBox.MessageBoxIcon.None, bool topmost = false)
        => Application.Current.Dispatcher.Invoke(() => CustomMessageBox.Show(null, message, title, buttons, icon, timeoutMs, topmost));

    /// <summary>
    /// Calls the dialog directly, without the dispatcher, so it runs on the caller's thread.
    /// </summary>
    public CloseChromeConfirmationViewModel.ChromeConfirmationResult ShowCloseChromeConfirmation(Window owner = null, bool topmost = false)
        => CloseChromeConfirmation.Show(owner, topmost);
}
