/*
 * Dialog window that builds its own view model from the services offered to it and closes when
 * that view model asks to, handing the view model's DialogResult back to the caller.
 */
using System.Collections.Generic;
using System.Windows;

using CloudBrokerAgentUI.Core.Models;
using CloudBrokerAgentUI.ViewModels;

namespace CloudBrokerAgentUI.Views;

/// <summary>
/// Interaction logic for AddServiceDialogView.xaml
/// </summary>
public partial class AddServiceView : Window
{
    public AddServiceView(List<PluginDetailedDto> availableServices)
    {
        InitializeComponent();
        AddServiceDialogViewModel viewModel = new(availableServices);
        viewModel.RequestClose += () =>
        {
            this.DialogResult = viewModel.DialogResult;
            this.Close();
        };
        DataContext = viewModel;
    }
}
