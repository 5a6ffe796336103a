/*
 * Code-behind for a WPF progress dialog user control; construction only calls InitializeComponent
 * to load its markup.
 */
using System.Windows;
using System.Windows.Controls;


namespace CloudBrokerAgentUI.ViewModels
{
    public partial class SampleProgressDialog : UserControl
    {
        public SampleProgressDialog()
        {
            InitializeComponent();
        }
    }
}
