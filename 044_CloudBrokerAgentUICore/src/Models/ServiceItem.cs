/*
 * Represents one selectable plugin entry for binding; only IsChecked raises PropertyChanged, so
 * changes to the other properties are not pushed to bound views.
 */
using System.ComponentModel;

namespace CloudBrokerAgentUI.Core.Models;
public class ServiceItem : INotifyPropertyChanged
{
    public string? PluginName { get; set; }
    public string StatusImage { get; set; }
    public PluginsRecord plugins { get; set; }
    public bool IsRelease { get; set; } 
    public event PropertyChangedEventHandler PropertyChanged;    
    private bool _isChecked;
    public bool IsChecked
    {
        get => _isChecked;
        set
        {
            // Skipping equal values avoids raising PropertyChanged when nothing changed.
            if (_isChecked != value)
            {
                _isChecked = value;
                OnPropertyChanged(nameof(IsChecked));
            }
        }
    }
    protected void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
