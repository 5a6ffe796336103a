using System.Windows.Controls;

namespace CloudBrokerAgentUI.Views
{
    /// <summary>
    /// Interaction logic for MonitoredServicesView.xaml
    /// </summary>
    public partial class MonitoredServicesView : UserControl
    {
        /// <summary>
        /// Holds the generated initialisation; the buttons are bound to commands.
        /// </summary>
        public MonitoredServicesView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A PasswordBox cannot be bound, so the typed secret is handed to the selected service here.
        /// </summary>
        private void ClientSecretBox_PasswordChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            if (ClientSecretBox.DataContext is ViewModels.ServiceViewModel service)
            {
                service.ClientSecret = ClientSecretBox.Password;
            }
        }
    }
}
