using System.Windows.Controls;

namespace CloudBrokerAgentUI.Views
{
    /// <summary>
    /// Interaction logic for SettingsView.xaml
    /// </summary>
    public partial class SettingsView : UserControl
    {
        /// <summary>
        /// Holds only the generated initialisation; SettingsGrid stays empty.
        /// </summary>
        public SettingsView()
        {
            InitializeComponent();
        }
    }
}
