/*
 * Code-behind for a WPF user control whose visual content is built from markup by
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;


namespace CloudBrokerAgentUI.ViewModels
{
    public partial class Sample4Dialog : UserControl
    {
        public Sample4Dialog()
        {
            InitializeComponent();
        }
    }
}
