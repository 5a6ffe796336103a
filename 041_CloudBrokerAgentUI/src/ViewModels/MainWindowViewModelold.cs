/*
 * Acts as the WPF view model for a main window with two panels. The services panel lists plugin
 * records from the credential service and lets the user check one of them to see its sync status,
 * then delete, pause or resume, log in or analyze it. The receiver panel edits a URL, client id,
 * secret and timeout, can fill them from a JSON file, and saves them through the receiver service.
 * A searchable dropdown of available plugins launches a browser at the chosen plugin's URL and,
 * once the user confirms, registers it and reloads the list. Most bound properties marshal their
 * writes onto the dispatcher captured in the constructor, so async continuations can set them. The
 * services list, SelectedService and IsReceiverVisible are shared by nearly every method, and
 * IsReceiverVisible decides which panel's spinner the loader helpers touch.
 */
using CloudBrokerAgentUI.Commands;
using CloudBrokerAgentUI.Core.Interfaces;
using CloudBrokerAgentUI.Core.Models;
using CloudBrokerAgentUI.Core.Utils;
using Microsoft.Win32;
using BravaTia.CloudBrokerAgent.Domain.Enums;
using BravaTia.CloudBrokerAgent.Plugins.BaseModels.Interfaces;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;


namespace CloudBrokerAgentUI.ViewModels
{
    /// <summary>
    /// Relies on ViewModelBase for SetProperty and OnPropertyChanged. Message boxes are shown
    /// straight from the view model, so any method that calls ShowMessage blocks until the user
    /// closes the box.
    /// </summary>
    public class MainWindowViewModelold : ViewModelBase
    {
        /// <summary>
        /// Suffix that Import appends to the base address it reads from the file: a BaseUrl of "h"
        /// becomes "h/api/broker-hub".
        /// </summary>
        private const string APIPATH = "/api/broker-hub";
        /// <summary>
        /// Dispatcher.Invoke is synchronous. A setter called from a worker thread waits until the
        /// UI thread has compared, stored and notified; on the UI thread itself it runs directly.
        /// </summary>
        private readonly Dispatcher _dispatcher;
        private readonly IReceiverService _receiverService;
        private readonly IDeleteService _deleteService;
        private readonly ICredentialService _credentialService;
        private readonly ISynchronizeService _synchronizeService;
        private readonly IGenericPluginsService _genericPluginsService;
        private readonly IChromeService _chromeService;
        private readonly IAddCredentialService _addCredentialService;
        private readonly ITroubleshootService _troubleshootService;
        /// <summary>
        /// _allItems holds the unfiltered plugin catalog from LoadData. _filteredItems is a fresh
        /// copy or subset built on each filter pass, not a live view over _allItems.
        /// </summary>
        private ObservableCollection<PluginDetailedDto> _allItems;
        private ObservableCollection<PluginDetailedDto> _filteredItems;
        /// <summary>
        /// Starts true and goes back to true when the checked service is cleared. Otherwise it
        /// follows the IsRelease flag of the selected plugin, or of the last plugin loaded.
        /// </summary>
        private bool _isRelease = true;
        private bool _isReceiverVisible;
        private string _searchText;
        /// <summary>
        /// Backing list for the services panel. The populate methods clear and refill this same
        /// instance instead of replacing it.
        /// </summary>
        private ObservableCollection<ServiceItem> _monitoredServices;
        private bool _isServiceSelected;
        private string _lastsyncdata;
        private SyncStatus _statusdata;
        private string _messagedata;
        /// <summary>
        /// Visibility of the details grid, stored as the text "Visible" or "Hidden". The other
        /// string fields ending in Visibility use the same convention.
        /// </summary>
        private string _gridStatus;
        private string _lbllastsyncdata;
        private string _lblstatusdata;
        private string _lblmessagedata;
        private string _txtClientId;
        private string _txtClientSecret;
        private string _txtUrl;
        /// <summary>
        /// Bound to the timeout box and sent as RequestTimeoutSeconds in the receiver DTO. Import
        /// never sets it.
        /// </summary>
        private int _txtlog;
        private string _stkLoadVisibility;
        private string _stkLoadServiceVisibility;
        private string _lblURLVisibility;
        private string _lblClientIdVisibility;
        private string _lblClientScrectVisibility;
        private string _lblloginVisibility;
        private string _txtURLVisibility;
        private string _txtClientIdVisibility;
        private string _txtClientScrectVisibility;
        private string _txtlogVisibility;
        private string _grdServicesVisibility;
        private string _grdReceiverVisibility;
        private PluginDetailedDto _selectedItem;
        private bool _dynamicDropdownIsOpen;
        private ServiceItem _selectedService;
        public ICommand LoadDataCommand { get; }
        public ICommand SyncCommand { get; }
        public ICommand DeleteCommand { get; }
        public ICommand PauseResumeCommand { get; }
        public ICommand LoginCommand { get; }
        public ICommand AddServiceCommand { get; }
        /// <summary>
        /// The receiver-panel commands are typed as RelayCommand. The service commands are typed as
        /// ICommand, which is why OnSelectedServiceChanged reaches them by casting.
        /// </summary>
        public RelayCommand RecieverCommand { get; }
        public RelayCommand ClosedRecieverCommand { get; }
        public RelayCommand RefreshCommand { get; }
        public RelayCommand CheckConnectionCommand { get; }
        public RelayCommand SaveReceiverCommand { get; }
        public RelayCommand ImportCommand { get; }
        public ICommand AnalyzeCommand { get; }
        public ICommand ToggleThemeCommand { get; }
        /// <summary>
        /// Must run on the UI thread: Dispatcher.CurrentDispatcher creates a new dispatcher for a
        /// thread that has none, and every Invoke-based setter would then target that thread. The
        /// two loaders start before the visibility defaults and the commands are assigned.
        /// </summary>
        public MainWindowViewModelold(IReceiverService receiverService, IDeleteService deleteService, ICredentialService credentialService,
            ISynchronizeService synchronizeService, IGenericPluginsService genericPluginsService, IChromeService chromeService,
            IAddCredentialService addCredentialService, ITroubleshootService troubleshootService)
        {
            _dispatcher = Dispatcher.CurrentDispatcher;
            _receiverService = receiverService;
            _deleteService = deleteService;
            _credentialService = credentialService;
            _synchronizeService = synchronizeService;
            _genericPluginsService = genericPluginsService;
            _chromeService = chromeService;
            _addCredentialService = addCredentialService;
            _troubleshootService = troubleshootService;
            _allItems = new ObservableCollection<PluginDetailedDto>();
            _filteredItems = new ObservableCollection<PluginDetailedDto>();
            // SearchCommand runs the same filter as the SearchText setter, so a bound button can
            // filter on demand.
            SearchCommand = new RelayCommand(FilterItems);
            MonitoredServices = new ObservableCollection<ServiceItem>();
            // These two loaders are async void and are not awaited. They run concurrently with the
            // rest of the constructor, and their own try/catch decides what happens on failure.
            PopulateInitialServices();
            LoadData();
            _isReceiverVisible = false;
            _dynamicDropdownIsOpen = false;
            // Starting layout: the services grid is shown with its spinner, and the receiver grid
            // and all its labels and fields are hidden.
            grdReceiverVisibility = "Hidden";
            grdServicesVisibility = "Visible";
            stkLoadVisibility = "Hidden";
            stkLoadServiceVisibility = "Visible";
            lblURLVisibility = "Hidden";
            lblClientIdVisibility = "Hidden";
            lblClientScrectVisibility = "Hidden";
            lblloginVisibility = "Hidden";
            txtURLVisibility = "Hidden";
            txtClientIdVisibility = "Hidden";
            txtClientScrectVisibility = "Hidden";
            txtlogVisibility = "Hidden";
            // The service commands can execute only while SelectedService is non-null. They check
            // again only when OnSelectedServiceChanged raises CanExecuteChanged.
            DeleteCommand = new RelayCommand(async () => await DeleteAsync(), () => SelectedService != null);
            PauseResumeCommand = new RelayCommand(async () => await PauseResumeAsync(), () => SelectedService != null);
            LoginCommand = new RelayCommand(async () => await LoginAsync(), () => SelectedService != null);
            // The add, receiver, refresh, check, save and import commands have no can-execute
            // check, so they are always enabled.
            AddServiceCommand = new RelayCommand(async () => await AddServiceAsync());
            RecieverCommand = new RelayCommand(async () => await RecieverCommandAsync());
            ClosedRecieverCommand = new RelayCommand(async () => await CloseReceiver());
            RefreshCommand = new RelayCommand(async () => await RefreshData());
            CheckConnectionCommand = new RelayCommand(async () => await CheckConnection());
            SaveReceiverCommand = new RelayCommand(async () => await SaveReceiver());
            ImportCommand=new RelayCommand(async () => await Import());
            AnalyzeCommand = new RelayCommand(async () => await Analyze(), () => SelectedService!=null);
            LBLmessagedata = string.Empty;
            LBLstatusdata = string.Empty;
            LBLmessagedata = string.Empty;
        }

        /// <summary>
        /// The dropdown's selection. When SetProperty reports a change, OnSelectedItemChanged
        /// starts the launch-and-register flow; assigning null also reaches that method but does
        /// nothing there.
        /// </summary>
        public PluginDetailedDto SelectedItem
        {
            get => _selectedItem;
            set
            {
                if (SetProperty(ref _selectedItem, value))
                {
                    OnSelectedItemChanged();
                }
            }
        }
        /// <summary>
        /// Every setter that wraps its body in _dispatcher.Invoke follows this pattern: an
        /// unchanged value raises no PropertyChanged. Property names are passed as string literals,
        /// so renaming a property means editing its string as well.
        /// </summary>
        public string lblURLVisibility
        {
            get => _lblURLVisibility;
            set
            {
                _dispatcher.Invoke(() =>
                {
                    if (_lblURLVisibility != value)
                    {
                        _lblURLVisibility = value;
                        OnPropertyChanged("lblURLVisibility");
                    }
                });
            }
        }
        public string lblClientIdVisibility
        {
            get =>_lblClientIdVisibility;
            set
            {
                _dispatcher.Invoke(() =>
                {
                    if (_lblClientIdVisibility != value)
                    {
                        _lblClientIdVisibility = value;
                        OnPropertyChanged("lblClientIdVisibility");
                    }
                });
            }
        }
        public string lblClientScrectVisibility
        {
            get => _lblClientScrectVisibility;
            set
            {
                _dispatcher.Invoke(() =>
                {
                    if (_lblClientScrectVisibility != value)
                    {
                        _lblClientScrectVisibility = value;
                        OnPropertyChanged("lblClientScrectVisibility");
                    }
                });
            }
        }
        public string lblloginVisibility
        {
            get => _lblloginVisibility;
            set
            {
                _dispatcher.Invoke(() =>
                {
                    if (_lblloginVisibility != value)
                    {
                        _lblloginVisibility = value;
                        OnPropertyChanged("lblloginVisibility");
                    }
                });
            }
        }
        public string txtURLVisibility
        {
            get => _txtURLVisibility;
            set
            {
                _dispatcher.Invoke(() =>
                {
                    if (_txtURLVisibility != value)
                    {
                        _txtURLVisibility = value;
                        OnPropertyChanged("txtURLVisibility");
                    }
                });
            }
        }
        public string txtClientIdVisibility
        {
            get =>_txtClientIdVisibility;
            set
            {
                _dispatcher.Invoke(() =>
                {
                    if (_txtClientIdVisibility != value)
                    {
                        _txtClientIdVisibility = value;
                        OnPropertyChanged("txtClientIdVisibility");
                    }
                });
            }
        }
        public string txtClientScrectVisibility
        {
            get =>_txtClientScrectVisibility;
            set
            {
                _dispatcher.Invoke(() =>
                {
                    if (_txtClientScrectVisibility != value)
                    {
                        _txtClientScrectVisibility = value;
                        OnPropertyChanged("txtClientScrectVisibility");
                    }
                });
            }
        }
        public string txtlogVisibility
        {
            get => _txtlogVisibility;
            set
            {
                _dispatcher.Invoke(() =>
                {
                    if (_txtlogVisibility != value)
                    {
                        _txtlogVisibility = value;
                        OnPropertyChanged("txtlogVisibility");
                    }
                });
            }
        }
        public string grdServicesVisibility
        {
            get => _grdServicesVisibility;
            set
            {
                _dispatcher.Invoke(() =>
                {
                    if (_grdServicesVisibility != value)
                    {
                        _grdServicesVisibility = value;
                        OnPropertyChanged("grdServicesVisibility");
                    }
                });
            }
        }
        public string grdReceiverVisibility
        {
            get =>_grdReceiverVisibility;
            set
            {
                _dispatcher.Invoke(() =>
                {
                    if (_grdReceiverVisibility != value)
                    {
                        _grdReceiverVisibility = value;
                        OnPropertyChanged("grdReceiverVisibility");
                    }
                });
            }
        }
        public string stkLoadVisibility
        {
            get => _stkLoadVisibility;
            set
            {
                _dispatcher.Invoke(() =>
                {
                    if (_stkLoadVisibility != value)
                    {
                        _stkLoadVisibility = value;
                        OnPropertyChanged("stkLoadVisibility");
                    }
                });
            }
        }
        public string stkLoadServiceVisibility
        {
            get => _stkLoadServiceVisibility;
            set
            {
                _dispatcher.Invoke(() =>
                {
                    if (_stkLoadServiceVisibility != value)
                    {
                        _stkLoadServiceVisibility = value;
                        OnPropertyChanged("stkLoadServiceVisibility");
                    }
                });
            }
        }
        /// <summary>
        /// An int bound to the timeout box. It is copied into
        /// BrokerHubReceiverDto.RequestTimeoutSeconds when the DTO is built.
        /// </summary>
        public int txtlog
        {
            get => _txtlog;
            set
            {
                _dispatcher.Invoke(() =>
                {
                    if (_txtlog != value)
                    {
                        _txtlog = value;
                        OnPropertyChanged("txtlog");
                    }
                });
            }
        }
        public string txtURL
        {
            get => _txtUrl;
            set
            {
                _dispatcher.Invoke(() =>
                {
                    if (_txtUrl != value)
                    {
                        _txtUrl = value;
                        OnPropertyChanged("txtURL");
                    }
                });
            }
        }
        public string txtClientId
        {
            get => _txtClientId;
            set
            {
                _dispatcher.Invoke(() =>
                {
                    if (_txtClientId != value)
                    {
                        _txtClientId = value;
                        OnPropertyChanged("txtClientId");
                    }
                });
            }
        }
        /// <summary>
        /// Holds the secret as typed. It goes through Encryption.SafeEncrypt only when it is copied
        /// into a BrokerHubReceiverDto, and only if it is non-empty.
        /// </summary>
        public string txtClientScrect
        {
            get => _txtClientSecret;
            set
            {
                _dispatcher.Invoke(() =>
                {
                    if (_txtClientSecret != value)
                    {
                        _txtClientSecret = value;
                        OnPropertyChanged("txtClientScrect");
                    }
                });
            }
        }
        /// <summary>
        /// AddServiceAsync opens the dropdown, and OnSelectedItemChanged closes it as soon as an
        /// item is picked.
        /// </summary>
        public bool DynamicDropdownIsOpen
        {
            get => _dynamicDropdownIsOpen;
            set
            {
                _dispatcher.Invoke(() =>
                {
                    if (_dynamicDropdownIsOpen != value)
                    {
                        _dynamicDropdownIsOpen = value;
                        OnPropertyChanged("DynamicDropdownIsOpen");
                    }
                });
            }
        }
        /// <summary>
        /// Bound state of the pause/resume control. PauseResumeAsync decides which call to make
        /// from SelectedService.plugins.IsRelease, not from this value.
        /// </summary>
        public bool IsRelease
        {
            get => _isRelease;
            set
            {
                _dispatcher.Invoke(() =>
                {
                    if (_isRelease != value)
                    {
                        _isRelease = value;
                        OnPropertyChanged("IsRelease");
                    }
                });
            }
        }
        /// <summary>
        /// Caption labels of the details grid. ServiceItem_PropertyChanged sets them to "Last
        /// Sync:", "Status:" and "Message:" on selection and empties them on deselection, together
        /// with Lastsyncdata, Statusdata and Messagedata.
        /// </summary>
        public string LBLlastsyncdata
        {
            get => _lbllastsyncdata;
            set
            {
                _dispatcher.Invoke(() =>
                {
                    if (_lbllastsyncdata != value)
                    {
                        _lbllastsyncdata = value;
                        OnPropertyChanged("LBLlastsyncdata");
                    }
                });
            }
        }
        public string LBLstatusdata
        {
            get => _lblstatusdata;
            set
            {
                _dispatcher.Invoke(() =>
                {
                    if (_lblstatusdata != value)
                    {
                        _lblstatusdata = value;
                        OnPropertyChanged("LBLstatusdata");
                    }
                });
            }
        }
        public string LBLmessagedata
        {
            get => _lblmessagedata;
            set
            {
                _dispatcher.Invoke(() =>
                {
                    if (_lblmessagedata != value)
                    {
                        _lblmessagedata = value;
                        OnPropertyChanged("LBLmessagedata");
                    }
                });
            }
        }
        public string Lastsyncdata
        {
            get => _lastsyncdata;
            set
            {
                _dispatcher.Invoke(() =>
                {
                    if (_lastsyncdata != value)
                    {
                        _lastsyncdata = value;
                        OnPropertyChanged("Lastsyncdata");
                    }
                });
            }
        }
        public string GridStatus
        {
            get => _gridStatus;
            set
            {
                _dispatcher.Invoke(() =>
                {
                    if (_gridStatus != value)
                    {
                        _gridStatus = value;
                        OnPropertyChanged("GridStatus");
                    }
                });
            }
        }
        /// <summary>
        /// Reset to SyncStatus.Unknown when no service is checked.
        /// </summary>
        public SyncStatus Statusdata
        {
            get => _statusdata;
            set
            {
                _dispatcher.Invoke(() =>
                {
                    if (_statusdata != value)
                    {
                        _statusdata = value;
                        OnPropertyChanged("Statusdata");
                    }
                });
            }
        }

        public string Messagedata
        {
            get => _messagedata;
            set
            {
                _dispatcher.Invoke(() =>
                {
                    if (_messagedata != value)
                    {
                        _messagedata = value;
                        OnPropertyChanged("Messagedata");
                    }
                });
            }
        }

        /// <summary>
        /// Written with plain SetProperty, so unlike the dispatcher-wrapped properties above it is
        /// not marshalled to the UI thread.
        /// </summary>
        public bool IsServiceSelected
        {
            get => _isServiceSelected;
            set => SetProperty(ref _isServiceSelected, value);
        }

        /// <summary>
        /// Computed on each read from IsServiceSelected.
        /// </summary>
        public bool CanExecuteServiceCommands => IsServiceSelected;

        /// <summary>
        /// The setter exists for binding. The code here only mutates the collection created in the
        /// constructor, so the view keeps the same object across reloads.
        /// </summary>
        public ObservableCollection<ServiceItem> MonitoredServices
        {
            get => _monitoredServices;
            set => SetProperty(ref _monitoredServices, value);
        }

        /// <summary>
        /// Rebuilds the services list and checks the first record. Being async void, it cannot be
        /// awaited: callers carry on once GetAllRecords is pending, and failures surface only as
        /// the error box below. UnLoadLoader comes after the try/catch, so it runs on success and
        /// on error.
        /// </summary>
        private async void PopulateInitialServices()
        {
            try
            {
                LoadLoader();
                var response = await _credentialService.GetAllRecords();
                // Clearing happens only after the fetch returns, so a failed fetch leaves the old
                // rows in place. An empty result leaves the list empty and SelectedService
                // unchanged.
                _monitoredServices.Clear();
                // The details grid stays hidden until a check event fills it again.
                GridStatus = "Hidden";
                if (response?.PluginsRecords != null && response.PluginsRecords.Count > 0)
                {
                    ServiceItem? fitstService = null;
                    foreach (var plugins in response.PluginsRecords)
                    {
                        // Icon choice: Unknown gets the unknown icon, Sync gets the green icon,
                        // and every other status gets the red alert icon. A record with a null
                        // Status throws here and is reported by the catch.
                        var image = plugins.Status.Status switch
                        {
                            SyncStatus.Unknown => "/CloudBrokerAgentUI;component/Resources/unknown.png",
                            SyncStatus.Sync => "/CloudBrokerAgentUI;component/Resources/green.png",
                            _ => "/CloudBrokerAgentUI;component/Resources/redalert.png"
                        };
                        var serviceitem = new ServiceItem()
                        {
                            PluginName = plugins.PluginName,
                            StatusImage = image,
                            IsChecked = false,
                            IsRelease = plugins.IsRelease,
                            plugins = plugins
                        };

                        // The first record becomes the selection and sets the window's IsRelease.
                        // Both branches attach the same handler, so every row reports its
                        // IsChecked changes.
                        if (fitstService == null)
                        {
                            fitstService = serviceitem;
                            IsRelease = plugins.IsRelease;
                            serviceitem.PropertyChanged += ServiceItem_PropertyChanged;
                        }
                        else
                        {
                            serviceitem.PropertyChanged += ServiceItem_PropertyChanged;
                        }

                        _monitoredServices.Add(serviceitem);
                    }
                    // SelectedService is assigned before IsChecked is set. When the handler then
                    // sees this row checked, it finds it already selected, unchecks nothing, and
                    // fills the details and command state.
                    SelectedService = fitstService;
                    SelectedService.IsChecked = true;
                }
            }
            catch (Exception ex)
            {
                ShowMessage("Error loading data: " + ex.Message, true);
            }
            UnLoadLoader();
        }
        /// <summary>
        /// Same rebuild as PopulateInitialServices, but it re-checks the record whose PluginName
        /// equals the current SelectedService's, so the user's choice survives a reload. It reads
        /// SelectedService.PluginName for every record, so a selection must exist when it is
        /// called.
        /// </summary>
        private async void PopulateSelectServices()
        {
            try
            {
                LoadLoader();
                var response = await _credentialService.GetAllRecords();
                _monitoredServices.Clear();
                GridStatus = "Hidden";
                if (response?.PluginsRecords != null && response.PluginsRecords.Count > 0)
                {
                    ServiceItem? fitstService = null;
                    foreach (var plugins in response.PluginsRecords)
                    {
                        var image = plugins.Status.Status switch
                        {
                            SyncStatus.Unknown => "/CloudBrokerAgentUI;component/Resources/unknown.png",
                            SyncStatus.Sync => "/CloudBrokerAgentUI;component/Resources/green.png",
                            _ => "/CloudBrokerAgentUI;component/Resources/redalert.png"
                        };
                        var serviceitem = new ServiceItem()
                        {
                            PluginName = plugins.PluginName,
                            StatusImage = image,
                            IsChecked = false,
                            IsRelease = plugins.IsRelease,
                            plugins = plugins
                        };
                        // Names are compared with ordinal string equality, and the first match
                        // wins. Example: with A, B and C loaded and B selected, the new row for B
                        // is checked and A and C stay unchecked.
                        if (fitstService == null && serviceitem.PluginName == SelectedService.PluginName)
                        {
                            fitstService = serviceitem;
                            IsRelease = plugins.IsRelease;
                            serviceitem.PropertyChanged += ServiceItem_PropertyChanged;
                        }
                        else
                        {
                            serviceitem.PropertyChanged += ServiceItem_PropertyChanged;
                        }
                        _monitoredServices.Add(serviceitem);
                    }
                    // When no name matches, SelectedService still refers to the previous row
                    // object, which is no longer in the list, and no row is checked.
                    if (fitstService != null)
                    {
                        SelectedService = fitstService;
                        SelectedService.IsChecked = true;
                    }
                    
                }
            }
            catch (Exception ex)
            {
                ShowMessage("Error loading data: " + ex.Message, true);
            }
            UnLoadLoader();
        }
        /// <summary>
        /// Rebuild with no selection step: every row arrives unchecked, the details grid is hidden,
        /// and IsRelease ends as the last record's flag. SelectedService is not changed here.
        /// </summary>
        private async void PopulateServices()
        {
            try
            {
                LoadLoader();
                var response = await _credentialService.GetAllRecords();
                _monitoredServices.Clear();
                GridStatus = "Hidden";
                if (response?.PluginsRecords != null && response.PluginsRecords.Count > 0)
                {
                    foreach (var plugins in response.PluginsRecords)
                    {
                        var image = plugins.Status.Status switch
                        {
                            SyncStatus.Unknown => "/CloudBrokerAgentUI;component/Resources/unknown.png",
                            SyncStatus.Sync => "/CloudBrokerAgentUI;component/Resources/green.png",
                            _ => "/CloudBrokerAgentUI;component/Resources/redalert.png"
                        };
                        var serviceitem = new ServiceItem()
                        {
                            PluginName = plugins.PluginName,
                            StatusImage = image,
                            IsChecked = false,
                            IsRelease = plugins.IsRelease,
                            plugins = plugins
                        };
                        IsRelease = plugins.IsRelease;
                        serviceitem.PropertyChanged += ServiceItem_PropertyChanged;
                        _monitoredServices.Add(serviceitem);
                    }
                }
            }
            catch (Exception ex)
            {
                ShowMessage("Error loading data: " + ex.Message, true);
            }
            UnLoadLoader();
        }
        /// <summary>
        /// Returns to the services panel. Clearing IsReceiverVisible makes later loader calls
        /// target the services spinner again.
        /// </summary>
        private async Task CloseReceiver()
        {
            grdReceiverVisibility = "Hidden";
            grdServicesVisibility = "Visible";
            IsReceiverVisible = false;
        }
        /// <summary>
        /// Each of the four loader helpers acts only for the panel that IsReceiverVisible says is
        /// showing. A call meant for the other panel does nothing.
        /// </summary>
        private void LoadLoader()
        {
            if (!IsReceiverVisible)
            {
                stkLoadServiceVisibility = "Visible";
            }
        }
        private void UnLoadLoader()
        {
            if (!IsReceiverVisible)
            {
                stkLoadServiceVisibility = "Hidden";
            }
        }
        private void LoadRecieverLoader()
        {
            if (IsReceiverVisible)
            {
                stkLoadVisibility = "Visible";
            }
        }
        private void UnLoadRecieverLoader()
        {
            if (IsReceiverVisible)
            {
                stkLoadVisibility = "Hidden";
            }
        }
        private async Task CheckConnection()
        {
            
            // An empty or null URL goes straight to an error box. No other receiver field is
            // checked.
            if (!string.IsNullOrEmpty(txtURL))
            {
                try
                {
                    // The secret is encrypted only when non-empty; an empty or null secret is sent
                    // as string.Empty.
                    var broker = new BrokerHubReceiverDto()
                    {
                        ClientId = txtClientId,
                        ClientSecret = string.IsNullOrEmpty(txtClientScrect) ? string.Empty : Encryption.SafeEncrypt(txtClientScrect),
                        Location = txtURL,
                        RequestTimeoutSeconds = txtlog
                    };
                    LoadRecieverLoader();
                    UnLoadRecieverLoader();
                }
                catch (Exception ex)
                {
                    var erroMessage = $"Getting error for Check Comnectivity for {ex.Message}";
                    ShowMessage(erroMessage, true);
                }
            }
            else
            {

                var errorMessage = $"URL Data should Present";
                ShowMessage(errorMessage, true);
            }
        }
        /// <summary>
        /// Fills the receiver fields from a JSON file the user picks. Client id and secret are
        /// copied as they are. The URL comes from BaseUrl if present, otherwise from CloudLocation,
        /// with APIPATH appended either way, and is empty if both are missing. Nothing is saved
        /// until SaveReceiver runs.
        /// </summary>
        private async Task Import()
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.DefaultExt = ".json";
            dialog.Filter = "Text documents (.json)|*.json";
            // ShowDialog returns true only when a file was chosen. Cancelling returns false, which
            // goes to the else branch and shows an error box.
            Nullable<bool> result = dialog.ShowDialog();
            if (result == true)
            {
                string filename = dialog.FileName;
                try
                {
                    string jsonString = File.ReadAllText(filename);
                    // Default JsonSerializer options match property names case-sensitively, so the
                    // file's keys must use Receiver's exact property names. An unreadable file or
                    // malformed JSON throws into the catch; the JSON literal null takes the null
                    // branch.
                    var receiver = JsonSerializer.Deserialize<Receiver>(jsonString);
                    if (receiver != null)
                    {
                        txtClientId = receiver.ClientId;
                        txtClientScrect =receiver.ClientSecret;
                        // Example: BaseUrl "h" gives "h/api/broker-hub". An empty BaseUrl with
                        // CloudLocation "c" gives "c/api/broker-hub". If both are empty the URL is
                        // empty, and SaveReceiver then refuses to save.
                        txtURL =!string.IsNullOrEmpty(receiver.BaseUrl) ? receiver.BaseUrl +APIPATH :
                                        !string.IsNullOrEmpty(receiver.CloudLocation) ? receiver.CloudLocation+APIPATH : string.Empty;
                    }
                    else
                    {
                        var error = "Failed to load the receiver from the file.";
                        ShowMessage(error, true);
                    }

                }
                catch (Exception ex)
                {
                    string deserializationErrorMessage = $"Not able Deserialize the content becuase of {ex.Message}";
                    ShowMessage(deserializationErrorMessage, true);
                }

            }
            else
            {
                string notAbleOpenImportErrorMessage = "Not able open the file dialog";
                ShowMessage(notAbleOpenImportErrorMessage, true);
            }
        }
        /// <summary>
        /// Registers the plugin chosen in the dropdown after the user confirms the browser step,
        /// then reloads the services list. Being async void, it lets OnSelectedItemChanged return
        /// before the service call finishes.
        /// </summary>
        private async void HandlePasswordSaveConfirmation(PluginDetailedDto selectedPlugin)
        {
            try
            {
                LoadLoader();
                
                // The arguments are passed by position as written; only the plugin's key and name
                // come from the selection.
                var response = await _addCredentialService.AddCredentialAsync(selectedPlugin.PluginKey, selectedPlugin.PluginName, "", true, false, false, new());
                // Success means an ordinal, case-sensitive match of "Success" in the reply. Both
                // outcomes use the information icon.
                if (response.Contains("Success"))
                    ShowMessage($"Data save successfully for {selectedPlugin.PluginName}", false);
                else
                    ShowMessage($"Data save unsuccessfully for {selectedPlugin.PluginName}", false);
                    
                // The reload is not awaited and checks the first record, replacing any earlier
                // selection. It shows and hides the same spinner itself.
                PopulateInitialServices();

            }
            catch (Exception ex)
            {
                ShowMessage("An error occurred while adding Service.\nDetails: " + ex.Message, true);
            }
            UnLoadLoader();
        }

        /// <summary>
        /// Refreshes the catalog and opens the dropdown at once. LoadData is async void, so the
        /// dropdown opens on the previous FilteredItems and updates when the fetch replaces them.
        /// Fetch errors are reported inside LoadData, not by this catch.
        /// </summary>
        private async Task AddServiceAsync()
        {
            try
            {
                LoadData();
               DynamicDropdownIsOpen = true;
            }
            catch (Exception ex)
            {
                ShowMessage($"Error adding service: {ex.Message}", true);
            }
        }

        public ObservableCollection<PluginDetailedDto> FilteredItems
        {
            get => _filteredItems;
            set => SetProperty(ref _filteredItems, value);
        }
        /// <summary>
        /// Every change re-filters immediately against the current _allItems.
        /// </summary>
        public string SearchText
        {
            get => _searchText;
            set
            {
                if (SetProperty(ref _searchText, value))
                {
                    FilterItems();
                }
            }
        }

        public ICommand SearchCommand { get; private set; }


        /// <summary>
        /// Only one of the two spinners is affected, chosen by IsReceiverVisible. PopulateServices
        /// and LoadData start without being awaited, so the hide calls at the end can run before
        /// either reload finishes. PopulateServices also shows and hides the services spinner on
        /// its own.
        /// </summary>
        private async Task RefreshData()
        {
            LoadLoader();
            LoadRecieverLoader();
            PopulateServices();
            LoadData();
            await getData();
            UnLoadLoader();
            UnLoadRecieverLoader();
        }
        /// <summary>
        /// Replaces both collections wholesale. The current SearchText is not reapplied, so the
        /// dropdown shows the full list until the text changes again. A failing fetch is reported
        /// in a message box and keeps the previous lists.
        /// </summary>
        private async void LoadData()
        {
            try
            {
                // The ObservableCollection constructor copies the sequence. A null result makes it
                // throw ArgumentNullException, which this catch reports.
                var pluginDetails = await _genericPluginsService.GetGenericPluginDetails();
                _allItems = new ObservableCollection<PluginDetailedDto>(pluginDetails);
                FilteredItems = new ObservableCollection<PluginDetailedDto>(_allItems);
            }
            catch (Exception ex)
            {
                ShowMessage("Error loading data: " + ex.Message, true);
            }
        }
        /// <summary>
        /// Null, empty or whitespace-only text restores the full list. Otherwise both sides are
        /// lowercased with the current culture and names containing the text are kept, with no
        /// trimming. Example: "MAIL" matches "WebMail", but " mail" with a leading space does not.
        /// Each PluginName must be non-null.
        /// </summary>
        private void FilterItems()
        {
            if (string.IsNullOrWhiteSpace(SearchText))
            {
                FilteredItems = new ObservableCollection<PluginDetailedDto>(_allItems);
            }
            else
            {
                FilteredItems = new ObservableCollection<PluginDetailedDto>(
                    _allItems.Where(item => item.PluginName.ToLower().Contains(SearchText.ToLower())));
            }
        }
        /// <summary>
        /// Shows which panel is visible. RecieverCommandAsync and CloseReceiver flip it, and the
        /// loader helpers read it to pick a spinner.
        /// </summary>
        public bool IsReceiverVisible
        {
            get => _isReceiverVisible;
            set
            {
                _dispatcher.Invoke(() =>
                {
                    if (_isReceiverVisible != value)
                    {
                        _isReceiverVisible = value;
                        OnPropertyChanged("IsReceiverVisible");
                    }
                });
            }
        }
        /// <summary>
        /// Keeps at most one row checked and copies that row into the details grid,
        /// SelectedService, IsRelease and command state; only IsChecked changes are handled. Trace
        /// for checking row B while A is selected: A is unchecked first and, if A raises its
        /// change, this handler runs again for A while A is still selected. That clears everything
        /// through the last branch, and back here B becomes SelectedService and fills the grid.
        /// </summary>
        private void ServiceItem_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ServiceItem.IsChecked))
            {
                var clickedService = sender as ServiceItem;
                if (clickedService != null)
                {
                    if (clickedService.IsChecked)
                    {
                        if (SelectedService != null && SelectedService != clickedService)
                        {
                            SelectedService.IsChecked = false;
                        }
                        SelectedService = clickedService;
                        IsServiceSelected = clickedService.IsChecked;
                        // The details come from the record the row was built from, so they are
                        // only as recent as the last populate call.
                        Lastsyncdata = clickedService.plugins.Status.LastUpdate.ToString("U");
                        Statusdata = clickedService.plugins.Status.Status;
                        Messagedata = clickedService.plugins.Status.Message;
                        GridStatus = "Visible";
                        LBLlastsyncdata = "Last Sync:";
                        LBLmessagedata = "Message:";
                        LBLstatusdata = "Status:";
                        IsRelease = SelectedService.IsRelease;
                    }
                    else if (SelectedService != clickedService)
                    {
                        SelectedService.IsChecked = false;
                        SelectedService = clickedService;
                        IsServiceSelected = clickedService.IsChecked;
                        Lastsyncdata = clickedService.plugins.Status.LastUpdate.ToString("U");
                        Statusdata = clickedService.plugins.Status.Status;
                        Messagedata = clickedService.plugins.Status.Message;
                        GridStatus = "Visible";
                        LBLlastsyncdata = "Last Sync:";
                        LBLmessagedata = "Message:";
                        LBLstatusdata = "Status:";
                        IsRelease = SelectedService.IsRelease;
                    }
                    else
                    {
                        //Existing logic for unchecking the current selected item
                        SelectedService.IsChecked = false;
                        // Deselection resets every detail field: no selection, hidden grid,
                        // Unknown status, empty labels and IsRelease back to its default of true.
                        SelectedService = null;
                        IsServiceSelected = false;
                        Lastsyncdata = string.Empty;
                        Statusdata = SyncStatus.Unknown;
                        Messagedata = string.Empty;
                        GridStatus = "Hidden";
                        LBLlastsyncdata = string.Empty;
                        LBLmessagedata = string.Empty;
                        LBLstatusdata = string.Empty;
                        IsRelease = true;
                    }
                    // Runs after every branch so that command enablement follows SelectedService.
                    OnSelectedServiceChanged();
                }
            }
        }

        /// <summary>
        /// Uses plain SetProperty and is not marshalled. The command can-execute checks read this
        /// value but only re-query it when OnSelectedServiceChanged is called.
        /// </summary>
        public ServiceItem SelectedService
        {
            get => _selectedService;
            set => SetProperty(ref _selectedService, value);
        }
        /// <summary>
        /// Dropdown pick flow: close the dropdown, launch a browser at the plugin URL, then ask the
        /// user to confirm the password was saved; only Yes registers the plugin. A true return
        /// from LaunchChrome is treated as the shared-profile conflict: a warning is shown and the
        /// flow stops.
        /// </summary>
        private void OnSelectedItemChanged()
        {
            if (_selectedItem != null)
            {
                DynamicDropdownIsOpen = false;
                var url = _selectedItem.PluginUrl;
                if (_chromeService.LaunchChrome(url))
                {
                    ShowWaring("The Shared User Data Directory of Chrome is already being used by the Windows Service. Please wait some time to avoid concurrent access.", "Concurrency Warning");
                    return;
                }
                // The three-argument ShowMessage returns the box result, and only OK continues to
                // the confirmation question.
                var result = ShowMessage($"Successfully launched Chrome with URL: {url}", "Success", false);
                if (result == MessageBoxResult.OK)
                {
                    var saveConfirmationResult = ShowConfimation("Please confirm if you have successfully saved the password in the Google Password Manager.", "Save Confirmation");
                    if (saveConfirmationResult == MessageBoxResult.Yes)
                    {
                        HandlePasswordSaveConfirmation(_selectedItem);
                    }
                    else
                    {
                        MessageBox.Show("Please save the password to proceed.", "Reminder", MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                }
            }
        }
        private async Task getData()
        {
            await Task.FromResult(0);
        }
        /// <summary>
        /// Toggles the receiver panel. Opening shows its spinner, hides the labels and fields,
        /// swaps the grids and sets IsReceiverVisible, then shows the labels and fields. Closing
        /// does the same as CloseReceiver.
        /// </summary>
        private async Task RecieverCommandAsync()
        {
            if (!IsReceiverVisible)
            {
                stkLoadVisibility = "Visible";
                lblURLVisibility = "Hidden";
                lblClientIdVisibility = "Hidden";
                lblClientScrectVisibility = "Hidden";
                lblloginVisibility = "Hidden";
                txtURLVisibility = "Hidden";
                txtClientIdVisibility = "Hidden";
                txtClientScrectVisibility = "Hidden";
                txtlogVisibility = "Hidden";
                grdServicesVisibility = "Hidden";
                grdReceiverVisibility = "Visible";
                // Set after the grid swap so that later receiver loader calls see this panel as
                // showing.
                IsReceiverVisible = true;
                if (string.IsNullOrEmpty(txtURL))
                {
                    await getData();
                    stkLoadVisibility = "Hidden";

                    lblURLVisibility = "Visible";
                    lblClientIdVisibility = "Visible";
                    lblClientScrectVisibility = "Visible";
                    lblloginVisibility = "Visible";
                    txtURLVisibility = "Visible";
                    txtClientIdVisibility = "Visible";
                    txtClientScrectVisibility = "Visible";
                    txtlogVisibility = "Visible";
                }
                stkLoadVisibility = "Hidden";

                lblURLVisibility = "Visible";
                lblClientIdVisibility = "Visible";
                lblClientScrectVisibility = "Visible";
                lblloginVisibility = "Visible";
                txtURLVisibility = "Visible";
                txtClientIdVisibility = "Visible";
                txtClientScrectVisibility = "Visible";
                txtlogVisibility = "Visible";
            }
            else
            {
                grdReceiverVisibility = "Hidden";
                grdServicesVisibility = "Visible";
                IsReceiverVisible = false;
            }
        }
        /// <summary>
        /// Sends the receiver fields to the receiver service when a URL is present. The spinner is
        /// shown inside the try and hidden after the if/else, so the hide runs on success, on
        /// failure and on the empty-URL path; hiding a spinner that was never shown changes
        /// nothing.
        /// </summary>
        private async Task SaveReceiver()
        {
            if (!string.IsNullOrEmpty(txtURL))
            {
                try
                {
                    LoadRecieverLoader();
                    // Same DTO shape as in CheckConnection, with txtlog supplying the timeout in
                    // seconds.
                    var broker = new BrokerHubReceiverDto()
                    {
                        ClientId = txtClientId,
                        ClientSecret = string.IsNullOrEmpty(txtClientScrect) ? string.Empty : Encryption.SafeEncrypt(txtClientScrect),
                        Location = txtURL,
                        RequestTimeoutSeconds = txtlog
                    };
                    var response = await _receiverService.Save(broker);
                    // Ordinal match of "Success". A null reply throws on Contains and is reported
                    // by the catch.
                    if (response.Contains("Success"))
                        ShowMessage("Data save successfully", false);
                    else
                        ShowMessage("Data save unsuccessfully", false);
                    
                }
                catch (Exception ex)
                {
                    var error = $"Getting error on receiver save for {ex.Message}";
                    ShowMessage(error, true);
                }
            }
            else
            {
                var errorMessage = $"URL Data should Present";
                ShowMessage(errorMessage, true);
            }
            UnLoadRecieverLoader();
        }
        /// <summary>
        /// Deletes the checked service by its plugin key. A null or empty reply means success; any
        /// other text is shown as it came back, with the information icon.
        /// </summary>
        private async Task DeleteAsync()
        {
            if (SelectedService != null)
            {
                try
                {

                    LoadLoader();
                    var response = await _deleteService.Delete(SelectedService.plugins.PluginKey);
                    if (string.IsNullOrEmpty(response))
                        ShowMessage($"Delete successfull for {_selectedService.PluginName}", false);
                    else
                        ShowMessage(response, false);

                    // The reload is not awaited. It runs until its fetch is pending, then
                    // SelectedService is cleared here and the service commands are disabled. When
                    // the fetch completes, the first remaining record is checked and selected.
                    PopulateInitialServices();
                    SelectedService = null;
                    OnSelectedServiceChanged();
                }
                catch (Exception ex)
                {
                    var errorMessage = $"Getting error for {_selectedService.PluginName} Delete Service for {ex.Message}";
                    ShowMessage(errorMessage, true);
                }
                UnLoadLoader();
            }
        }
        /// <summary>
        /// Toggles the checked service between released and paused. The current plugins.IsRelease
        /// picks the call: true calls Pause and false calls Release.
        /// </summary>
        private async Task PauseResumeAsync()
        {

            if (SelectedService != null)
            {
                try
                {
                    LoadLoader();
                    string response;
                    if(SelectedService.plugins.IsRelease)
                        response = await _credentialService.Pause(SelectedService.plugins.PluginKey);
                    else
                        response = await _credentialService.Release(SelectedService.plugins.PluginKey);
                    // Contains is evaluated before the empty check, so a null reply throws and
                    // goes to the catch; an empty reply counts as success.
                    if (response.Contains("Success")|| string.IsNullOrEmpty(response))
                    {
                        // The flag is flipped locally before the reload. Example: a released
                        // plugin (true) is paused, the flag becomes false, and the message reads
                        // "Pause successful for ...". PopulateSelectServices then re-checks the
                        // row with the same name from fresh records.
                        SelectedService.plugins.IsRelease = !SelectedService.plugins.IsRelease;
                        OnPropertyChanged(nameof(SelectedService));
                        PopulateSelectServices();
                        ShowMessage((SelectedService.plugins.IsRelease ? $"Resume" : $"Pause") + $" successful for {_selectedService.PluginName}", false);
                    }
                    else
                        ShowMessage((SelectedService.plugins.IsRelease ? $"Resume" : $"Pause") + $" Operation failed: {response}", true);
                }
                catch (Exception ex)
                {
                    var errorMessage = $"Getting error for {_selectedService.PluginName} on {(SelectedService.plugins.IsRelease ? $"Resume" : $"Pause")} Operation for {ex.Message}";
                    ShowMessage(errorMessage, true);
                }
                UnLoadLoader();
            }
        }
        /// <summary>
        /// Opens the browser at the checked service's PluginUrl. With no selection or an empty URL
        /// it returns without any message. A true return from LaunchChrome shows the concurrency
        /// warning instead of the success box.
        /// </summary>
        private async Task LoginAsync()
        {
            if (SelectedService != null && !string.IsNullOrEmpty(SelectedService.plugins.PluginUrl))
            {
                try
                {
                    string url = SelectedService.plugins.PluginUrl;
                    if (_chromeService.LaunchChrome(url))
                    {
                        ShowWaring("The Shared User Data Directory of Chrome is already being used by the Windows Service. Please wait some time to avoid concurrent access.", "Concurrency Warning");
                        return;
                    }
                    ShowMessage($"Successfully launched Chrome with URL: {url}", false);
                }
                catch (Exception ex)
                {
                    var errorMessage = $"Getting error for {SelectedService.plugins.PluginUrl} Login Service for {ex.Message}";
                    ShowMessage(errorMessage, true);
                }
            }
        }
        /// <summary>
        /// Asks the troubleshoot service to turn the checked service's plugin key into a plugin
        /// instance, then queries that plugin. It requests custom analysis data when the plugin
        /// reports support for it, and otherwise the feature list, both in verbose mode. A null
        /// result or a null Plugin stops with an error box.
        /// </summary>
        private async Task Analyze()
        {
            if (SelectedService != null)
            {
                try
                {

                    var credentialsConvertedDto = await _troubleshootService.TroubleshootAsync(SelectedService.plugins.PluginKey);
                    if (credentialsConvertedDto == null || credentialsConvertedDto.Plugin == null)
                    {
                        ShowMessage("Plugin or credentialsConvertedDto cannot be null", true);
                        return; 
                    }

                    IPlugin plugin = credentialsConvertedDto.Plugin;
       
                    if (plugin.IsCustomAnalysisDataAsync())
                    {
                        // If the plugin supports custom analysis data, use it.
                        var resultdata = await plugin.GetCustomAnalysisDataAsync(verbose: true);

                    }
                    else
                    {
                        // Otherwise, fall back
                        var resultfeatures = await plugin.GetFeaturesAsync(true);
                        
                    }
                }
                catch (Exception ex)
                {
                    var errorMessage = $"Getting error for {_selectedService.PluginName} Analyze Service for {ex.Message}";
                    ShowMessage(errorMessage, true);
                }
            }
            else
            {
                ShowMessage($"No Service is seleted from Monitored Services", true);
            }
        }

        /// <summary>
        /// Asks each service command to re-query its can-execute check. The cast with ?. skips any
        /// command that is null or not a RelayCommand.
        /// </summary>
        private void OnSelectedServiceChanged()
        {
            (this.SyncCommand as RelayCommand)?.RaiseCanExecuteChanged();
            (this.DeleteCommand as RelayCommand)?.RaiseCanExecuteChanged();
            (this.PauseResumeCommand as RelayCommand)?.RaiseCanExecuteChanged();
            (this.LoginCommand as RelayCommand)?.RaiseCanExecuteChanged();
            (this.AnalyzeCommand as RelayCommand)?.RaiseCanExecuteChanged();
        }
        /// <summary>
        /// Modal Yes/No question box; callers compare the result with MessageBoxResult.Yes.
        /// </summary>
        private MessageBoxResult ShowConfimation(string message, string caption)
        {
            return MessageBox.Show(message, caption, MessageBoxButton.YesNo, MessageBoxImage.Question);
        }
        private void ShowWaring(string message, string caption)
        {
            MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Warning);
        }
        /// <summary>
        /// This overload takes a caption and returns the box result. The two-argument overload
        /// below picks the caption "Error" or "Information" from isError and returns nothing.
        /// </summary>
        private MessageBoxResult ShowMessage(string message, string caption, bool isError = false)
        {
            return MessageBox.Show(message, caption, MessageBoxButton.OK, isError ? MessageBoxImage.Error : MessageBoxImage.Information);
        }
        private void ShowMessage(string message, bool isError = false)
        {
            MessageBox.Show(message, isError ? "Error" : "Information", MessageBoxButton.OK, isError ? MessageBoxImage.Error : MessageBoxImage.Information);
        }
    }
}
