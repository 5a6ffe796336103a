using System.Windows.Controls;

namespace CloudBrokerAgentUI.Views;

/// <summary>
/// Interaction logic for AddEditReceiverView.xaml
/// </summary>
public partial class AddEditReceiverView : UserControl
{
    public AddEditReceiverView()
    {
        this.InitializeComponent();
    }
}
