/*
 * View model holding a single Name string, whose setter passes each change through SetProperty
 * from ViewModelBase.
 */
namespace CloudBrokerAgentUI.ViewModels
{
    public class SampleDialogViewModel : ViewModelBase
    {
        private string _name;

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }
    }
}
