using System.Windows;
using CloudBrokerAgentUI.ViewModels.Dialogs;

namespace CloudBrokerAgentUI.Views;

/// <summary>
/// Interaction logic for CloseChromeConfirmation.xaml
/// </summary>
public partial class CloseChromeConfirmation : Window
{
    private readonly CloseChromeConfirmationViewModel _viewModel;

    /// <summary>
    /// Gets the result of the confirmation dialog.
    /// </summary>
    public CloseChromeConfirmationViewModel.ChromeConfirmationResult Result => _viewModel.Result;

    public CloseChromeConfirmation()
    {
        this.InitializeComponent();
        _viewModel = new CloseChromeConfirmationViewModel();
        DataContext = _viewModel;

        // Subscribe to ViewModel events
        _viewModel.CancelRequested += OnCancelRequested;
        _viewModel.ConfirmRequested += OnConfirmRequested;
    }

    /// <summary>
    /// Handles the cancel request from the ViewModel.
    /// </summary>
    private void OnCancelRequested(object? sender, System.EventArgs e)
    {
        DialogResult = false;
        Close();
    }

    /// <summary>
    /// Handles the confirm request from the ViewModel.
    /// </summary>
    private void OnConfirmRequested(object? sender, System.EventArgs e)
    {
        DialogResult = true;
        Close();
    }

    /// <summary>
    /// Shows the Chrome close confirmation dialog.
    /// </summary>
    /// <param name="owner">The owner window. If null, centers on screen.</param>
    /// <param name="topmost">Sets whether the dialog should be always on top.</param>
    /// <returns>The result of the confirmation dialog.</returns>
    /// <remarks>
    /// Displays the Chrome process closure warning only when required.
    /// Supports smart parent detection to keep the dialog on top of the currently active window.
    /// </remarks>
    public static CloseChromeConfirmationViewModel.ChromeConfirmationResult Show(Window? owner = null, bool topmost = false)
    {
        // If called from a background thread, we need to invoke on UI thread
        if (!Application.Current.Dispatcher.CheckAccess())
        {
            // Invoke blocks the calling background thread until the modal dialog closes, then
            // returns its result.
            return Application.Current.Dispatcher.Invoke(() => ShowDialog(owner, topmost));
        }

        return ShowDialog(owner, topmost);
    }

    /// <summary>
    /// Internal method to show the dialog safely on the UI thread.
    /// </summary>
    private static CloseChromeConfirmationViewModel.ChromeConfirmationResult ShowDialog(Window? owner, bool topmost)
    {

        // A null owner leaves the dialog without a parent window.
        var dialog = new CloseChromeConfirmation()
        {
            Owner = owner,
            Topmost = topmost
        };

        dialog.ShowDialog();
        // Result comes from the view model, independent of whether DialogResult was true or false.
        return dialog.Result;
    }

    /// <summary>
    /// Cleans up event subscriptions when the window is closed.
    /// </summary>
    protected override void OnClosed(System.EventArgs e)
    {
        // Unsubscribe from events to prevent memory leaks
        _viewModel.CancelRequested -= OnCancelRequested;
        _viewModel.ConfirmRequested -= OnConfirmRequested;
        base.OnClosed(e);
    }
}
