/*
 * Builds the whitelist editing window for one credential. It resolves a logger and
 * IListedTenantsService from App.ServiceProvider, binds a new ListedTenantsDataViewModel for
 * credentialId as the DataContext, and closes when that view model raises RequestClose.
 */
using CloudBrokerAgentUI.Core.Interfaces;
using CloudBrokerAgentUI.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System.Windows;

namespace CloudBrokerAgentUI.Views
{
    /// <summary>
    /// Interaction logic for EditWhiteListDialogView.xaml
    /// </summary>
    public partial class EditWhiteListDialogView : Window
    {
        public EditWhiteListDialogView(int credentialId)
        {
            InitializeComponent();

            // If ServiceProvider is null, or a service is not registered, null is passed on to the
            // view model.
            var logger = App.ServiceProvider?.GetService<ILogger<ListedTenantsDataViewModel>>();
            var listedTenantsService = App.ServiceProvider?.GetService<IListedTenantsService>();
            var dialogVm = new ListedTenantsDataViewModel(logger, listedTenantsService, credentialId);
            dialogVm.RequestClose += () =>
            {
                // RequestClose may be raised off the UI thread. Close must run on the window's
                // thread, so it is called directly there and marshalled through Invoke otherwise.
                if (Dispatcher.CheckAccess())
                    Close();
                else
                    Dispatcher.Invoke(Close);
            };
            DataContext = dialogVm;
        }
    }
}
