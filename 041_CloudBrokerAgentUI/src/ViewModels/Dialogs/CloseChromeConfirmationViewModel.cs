/*
 * Backs a confirmation dialog whose two commands store the user's choice in Result and then raise
 * a matching event, so the owner can read Result and close the dialog.
 */
using System;
using System.Windows;
using CloudBrokerAgentUI.Views;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.Windows.Threading;

namespace CloudBrokerAgentUI.ViewModels.Dialogs;

public partial class CloseChromeConfirmationViewModel : BaseViewModel
{
    [ObservableProperty]
    private ChromeConfirmationResult _result;

    public event EventHandler? CancelRequested;
    public event EventHandler? ConfirmRequested;

    [RelayCommand]
    private void Cancel()
    {
        // Runs synchronously on the UI thread, and Result is set before the event fires so
        // handlers see the new choice.
        Application.Current.Dispatcher.Invoke(() =>
        {
            Result = ChromeConfirmationResult.TryLater;
            CancelRequested?.Invoke(this, EventArgs.Empty);
        });
    }

    [RelayCommand]
    private void Confirm()
    {
        Application.Current.Dispatcher.Invoke(() =>
        {
            Result = ChromeConfirmationResult.StopAndContinue;
            ConfirmRequested?.Invoke(this, EventArgs.Empty);
        });
    }

    public enum ChromeConfirmationResult
    {
        /// <summary>
        /// Default value, held until either command runs.
        /// </summary>
        None,
        TryLater,
        StopAndContinue
    }
}
