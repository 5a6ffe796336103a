using System.Windows.Controls;

namespace CloudBrokerAgentUI.Views
{
    /// <summary>
    /// Interaction logic for IntegrationView.xaml
    /// </summary>
    public partial class IntegrationView : UserControl
    {
        /// <summary>
        /// Holds only the generated initialisation; IntegrationGrid stays empty.
        /// </summary>
        public IntegrationView()
        {
            InitializeComponent();
        }
    }
}
