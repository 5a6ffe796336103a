using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.Collections.ObjectModel;
using CloudBrokerAgentUI.Core.Models;

namespace CloudBrokerAgentUI.ViewModels
{
    public partial class AddServiceDialogViewModel : BaseViewModel
    {
        [ObservableProperty]
        private ObservableCollection<PluginDetailedDto> _availableServices;

        [ObservableProperty]
        private PluginDetailedDto _selectedService;

        [ObservableProperty]
        private String _serviceName;

        public bool? DialogResult { get; private set; }

        /// <summary>
        /// The list must hold at least one service, because First() throws on an empty list.
        /// </summary>
        public AddServiceDialogViewModel(List<PluginDetailedDto> availableServices)
        {
            _availableServices = new ObservableCollection<PluginDetailedDto>(availableServices);
            // Setting the property calls OnSelectedServiceChanged, so ServiceName
            // matches the preselected service from the start.
            SelectedService = _availableServices.First();
        }

        [RelayCommand]
        private void Confirm()
        {
            // Set before RequestClose so a listener sees the result when it handles the event.
            DialogResult = true;
            RequestClose?.Invoke();
        }

        [RelayCommand]
        private void Cancel()
        {
            DialogResult = false;
            RequestClose?.Invoke();
        }

        /// <summary>
        /// Gets the raised event when the need for closing the dialog is revealed
        /// </summary>
        public event Action? RequestClose;

        /// <summary>
        /// Keeps ServiceName matched to the chosen plugin's key; a null selection clears it.
        /// </summary>
        partial void OnSelectedServiceChanged(PluginDetailedDto value)
        {
            ServiceName = value?.PluginKey;
        }
    }
}
