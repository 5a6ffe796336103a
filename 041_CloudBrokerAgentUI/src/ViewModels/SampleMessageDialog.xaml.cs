/*
 * Code-behind for a WPF message dialog user control; InitializeComponent loads its markup-defined
 * content when constructed.
 */
using System.Windows;
using System.Windows.Controls;


namespace CloudBrokerAgentUI.ViewModels
{
    public partial class SampleMessageDialog : UserControl
    {
        public SampleMessageDialog()
        {
            InitializeComponent();
        }
    }
}
