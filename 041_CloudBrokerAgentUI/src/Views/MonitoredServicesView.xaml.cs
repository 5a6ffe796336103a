using System.Windows.Controls;

namespace CloudBrokerAgentUI.Views
{
    /// <summary>
    /// Interaction logic for MonitoredServicesView.xaml
    /// </summary>
    public partial class MonitoredServicesView : UserControl
    {
        /// <summary>
        /// Holds only the generated initialisation; the buttons and password box have no handlers.
        /// </summary>
        public MonitoredServicesView()
        {
            InitializeComponent();
        }
    }
}
