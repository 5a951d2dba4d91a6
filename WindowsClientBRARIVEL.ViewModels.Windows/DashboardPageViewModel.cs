/*
 * Backs the dashboard page of completed card scans: it loads a filtered list from
 * ICardScanService, keeps the selected card and the active details tab, and deletes cards. Every
 * change to FilterText or SelectedFilterOption, and every delete, reloads
 * CompletedCardScanCollection from the service, which also refreshes CardsInList. The chosen
 * filter type and camera are saved to ConfigSettings, and the filter type is read back from there
 * at construction. Export uses the same filter criteria but asks the service for full
 * BRARIVELAppletData records instead of the lite ones shown in the list.
 */
using WindowsClientBRARIVEL.Services;
using WindowsClientBRARIVEL.Model;
using GalaSoft.MvvmLight;
using WindowsClientBRARIVEL.Services.Utils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight.Command;
using Newtonsoft.Json;

namespace WindowsClientBRARIVEL.ViewModels.Windows
{
    /// <summary>
    /// This class contains properties and methods that the View binds to. 
    /// </summary>
    public class DashboardPageViewModel : ViewModelBase
    {
        private ICardScanService _cardScanService;
        /// <summary>
        /// Replaced wholesale on each reload rather than edited in place, so bindings see a new
        /// collection each time.
        /// </summary>
        private ObservableCollection<BRARIVELAppletDataLite> _previousCardScans;
        private BRARIVELAppletData _selectedCard;
        private DateTime _cardViewTime;

        /// <summary>
        /// Free-text filter passed to the service; it is null until first set.
        /// </summary>
        private string _filterText;
        private Dictionary<FilterBy, string> _filterOptions;
        private FilterBy _selectedFilterOption;
        private List<string> _cameraNames;
        private string _selectedCamera;
        private Dictionary<SortBy, string> _sortOptions;

        public DashboardPageViewModel(ICardScanService cardScanService)
        {
            _cardScanService = cardScanService;

            // Loading first makes CompletedCardScanCollection non-null before anything reads
            // CardsInList. This first load uses the enum's default filter value and no filter
            // text.
            LoadFilteredCardScans();

            // Setting SelectedFilterOption in here reloads the list a second time, now with the
            // saved filter.
            SetupSortAndFilterOptions();
        }

        #region Properties

        /// <summary>
        /// Gets or sets the CompletedCardScanCollection property.  
        /// </summary>
        public ObservableCollection<BRARIVELAppletDataLite> CompletedCardScanCollection
        {
            get { return _previousCardScans; }
            set
            {
                _previousCardScans = value;
                RaisePropertyChanged(nameof(CompletedCardScanCollection));
                RaisePropertyChanged(nameof(CardsInList));
            }
        }

        /// <summary>
        /// Computed from whatever collection is current, and notified whenever it is replaced.
        /// </summary>
        public bool CardsInList
        {
            get
            {
                // Would throw while the collection is null; the constructor's initial load
                // prevents that.
                return CompletedCardScanCollection.Count > 0;
            }
        }

        public BRARIVELAppletData SelectedCard
        {
            get { return _selectedCard; }
            set
            {
                _selectedCard = value;
                RaisePropertyChanged(nameof(SelectedCard));
            }
        }

        public DateTime CardViewTime
        {
            get { return _cardViewTime; }
            set
            {
                _cardViewTime = value;
                RaisePropertyChanged(nameof(CardViewTime));
            }
        }

        public string FilterText
        {
            get { return _filterText; }
            // Each assignment, even one with the same text, queries the service again.
            set {
                _filterText = value;
                LoadFilteredCardScans();
                RaisePropertyChanged(nameof(FilterText));
            }
        }

        public  Dictionary<FilterBy, string> FilterOptions
        {
            get { return _filterOptions; }
            set
            {
                if (value != _filterOptions)
                {
                    _filterOptions = value;
                }
                RaisePropertyChanged(nameof(FilterOptions));
            }
        }

        public FilterBy SelectedFilterOption
        {
            get { return _selectedFilterOption; }
            set
            {
                // Only a changed filter is saved to ConfigSettings, but the list reloads on every
                // set.
                if (value != _selectedFilterOption)
                {
                    _selectedFilterOption = value;
                    ConfigSettings.HistoryFilterBy = value.ToString();
                }
                LoadFilteredCardScans();
                RaisePropertyChanged(nameof(SelectedFilterOption));
            }
        }


        public List<string> CameraNames
        {
            get { return _cameraNames; }
            set
            {
                if (value != _cameraNames)
                {
                    _cameraNames = value;
                }
                RaisePropertyChanged(nameof(CameraNames));
            }
        }


        public string SelectedCamera
        {
            get { return _selectedCamera; }
            // Saved to ConfigSettings only on change, a cleared selection too.
            set
            {
                if (value != _selectedCamera)
                {
                    _selectedCamera = value;
                    ConfigSettings.SelectedCamera = value;
                }
                
                RaisePropertyChanged(nameof(SelectedCamera));
            }
        }

        public Dictionary<SortBy, string> SortOptions
        {
            get { return _sortOptions; }
            set
            {
                if (value != _sortOptions)
                {
                    _sortOptions = value;
                }
                RaisePropertyChanged(nameof(SortOptions));
            }
        }

        public enum CardDetailsTab
        {
            COREDATA,
            QUALIFICATIONS,
            SKILLSIGHT,
            COURSESIGHT
        }

        private CardDetailsTab _activeTab;

        /// <summary>
        /// Raises all four tab flags so views bound to them update together, with exactly one flag
        /// true at a time. The default is COREDATA, the enum's first member.
        /// </summary>
        public CardDetailsTab ActiveTab
        {
            get { return _activeTab; }
            set
            {
                _activeTab = value; 
                RaisePropertyChanged(nameof(ActiveTab));
                RaisePropertyChanged(nameof(CoreDataTabSelected));
                RaisePropertyChanged(nameof(QualificationsTabSelected));
                RaisePropertyChanged(nameof(SkillSightTabSelected));
                RaisePropertyChanged(nameof(CourseSightTabSelected));
            }
        }

        public bool CoreDataTabSelected
        {
            get { return _activeTab.Equals(CardDetailsTab.COREDATA); }
        }

        public bool QualificationsTabSelected
        {
            get { return _activeTab.Equals(CardDetailsTab.QUALIFICATIONS); }
        }

        public bool SkillSightTabSelected
        {
            get { return _activeTab.Equals(CardDetailsTab.SKILLSIGHT); }
        }

        public bool CourseSightTabSelected
        {
            get { return _activeTab.Equals(CardDetailsTab.COURSESIGHT); }
        }

        #endregion

        #region private methods

        private void SetupSortAndFilterOptions()
        {
            FilterOptions = new Dictionary<FilterBy, string>();
            FilterOptions.Add(FilterBy.None, "No filters");
            FilterOptions.Add(FilterBy.BRARIVELNumber, "BRARIVEL Number");
            FilterOptions.Add(FilterBy.Name, "Name");
            FilterOptions.Add(FilterBy.ExpiryDate, "Expiry date");
            FilterOptions.Add(FilterBy.DateOfBirth, "Date of birth");

            // Enum.Parse ignores case. A saved value that names no FilterBy member throws
            // ArgumentException out of the constructor.
            SelectedFilterOption = ConfigSettings.HistoryFilterBy != null ?
                    (FilterBy)Enum.Parse(typeof(FilterBy), ConfigSettings.HistoryFilterBy, true) :
                    FilterBy.None;
        }

        #endregion

        #region public methods

        /// <summary>
        /// Always asks for completed scans with no sorting and returns the new count. For example,
        /// it returns 0 when the filter matches nothing, which also turns CardsInList false.
        /// </summary>
        public int LoadFilteredCardScans()
        {
            CompletedCardScanCollection = new ObservableCollection<BRARIVELAppletDataLite>(_cardScanService.GetCardScans<BRARIVELAppletDataLite>(SelectedFilterOption, SortBy.None, CardScanStatus.Completed, _filterText));
            return CompletedCardScanCollection.Count;
        }
        
        /// <summary>
        /// Uses the same criteria as the on-screen list, but the result is returned only and not
        /// kept in any property.
        /// </summary>
        public List<BRARIVELAppletData> LoadFilteredCardScansForExport()
        {
            return _cardScanService.GetCardScans<BRARIVELAppletData>(SelectedFilterOption, SortBy.None, CardScanStatus.Completed, _filterText);
        }

        /// <summary>
        /// Gets the card data
        /// </summary>
        /// <param name="cardId"></param>
        public BRARIVELAppletData LoadCardData(Guid cardId)
        {
            return _cardScanService.GetById(cardId);
        }

        public void DeleteSelectedCard()
        {
            DeleteCard(SelectedCard);
        }

        /// <summary>
        /// card must not be null; DeleteSelectedCard with no selection throws here. The list is
        /// reloaded before the selection is cleared.
        /// </summary>
        public void DeleteCard(BRARIVELAppletData card)
        {
            _cardScanService.Delete(card.Id);

            LoadFilteredCardScans();
            SelectedCard = null;
        }

        public void RefreshCardList()
        {
            LoadFilteredCardScans();
        }

        public void DeleteAllCards()
        {
            // Passes no filter arguments, so what gets removed is decided by the service; the list
            // and selection are then refreshed as in DeleteCard.
            _cardScanService.DeleteAll();
            LoadFilteredCardScans();
            SelectedCard = null;
        }

        #endregion
    }
}
