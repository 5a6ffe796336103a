/*
 * Code-behind for a WPF user control; its layout comes from markup loaded in InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;


namespace CloudBrokerAgentUI.ViewModels
{
    public partial class SampleDialog : UserControl
    {
        public SampleDialog()
        {
            InitializeComponent();
        }
    }
}
