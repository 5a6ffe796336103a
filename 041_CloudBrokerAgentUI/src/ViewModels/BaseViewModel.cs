/*
 * Shared base for view models, contributing one observable IsLoading flag with change
 * notification.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace CloudBrokerAgentUI.ViewModels
{
    public partial class BaseViewModel : ObservableObject
    {
        #region Observable Properties

        [ObservableProperty]
        private bool _isLoading;

        #endregion
    }
}
