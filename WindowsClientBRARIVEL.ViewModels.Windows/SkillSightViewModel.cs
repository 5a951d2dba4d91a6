/*
 * Turns the training-course XML carried by a third-party applet record into TrainingCourse records
 * and offers a filtered view of them for binding. LoadAppletData parses AppletData.Details into
 * the full list in _appDataResults. LoadFilters then rebuilds the provider, category and group
 * choice lists from that list, each headed by "-". Filter passes a copy of the full list through
 * every active selection and publishes the result as TrainingResultList. Changing a selection or
 * IsIncorporated reruns Filter at once. LoadMoreCommand fetches fresh Details over HTTP for
 * BrarivelNumber, stores them through the card-scan service and reloads; AppletData must be set
 * before either path runs.
 */
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using WindowsClientBRARIVEL.Services;
using System.Windows.Input;
using WindowsClientBRARIVEL.Model;
using System.Net;
using System.IO;
using Newtonsoft.Json;
using System.Collections.ObjectModel;

namespace WindowsClientBRARIVEL.ViewModels.Windows
{
	public class SkillSightViewModel : ViewModelBase
	{
		#region Private Members
		/// <summary>
		/// Receives the applet after LoadMoreExecute has replaced its Details, so the fetched data
		/// is stored back.
		/// </summary>
		private ICardScanService _cardScanService;
		/// <summary>
		/// Full parsed record set. Filter always works on a copy of it, so filtering never removes
		/// records from here; only LoadAppletData clears or fills it.
		/// </summary>
		private List<TrainingCourse> _appDataResults;
		private ThirdPartyAppletData _appletData;
		private string _brarivelNo;
		/// <summary>
		/// Once true, LoadMoreCanExecute returns false, so a successful load switches the command
		/// off.
		/// </summary>
		private bool _offlineRead;

		private ObservableCollection<TrainingCourse> _trainingResults;
		private ObservableCollection<string> _providers;
		private ObservableCollection<string> _projects;
		/// <summary>
		/// When true, only records whose CompanyRegNo flag is set pass Filter.
		/// </summary>
		private bool _incorporated;
		private string _selectedProvider;
		private string _filterProviderName;
		private ObservableCollection<string> _categories;
		private string _selectedCategory;
		private string _filterCategoryName;
		private ObservableCollection<string> _groups;
		private string _selectedGroup;
		private string _filterGroupName;
		private bool _showMoreButton;
		#endregion

		/// <summary>
		/// Placeholder inserted first in each choice list. A selection equal to it, or null,
		/// applies no filter for that field.
		/// </summary>
		private readonly string _defaultSelection = "-";

		#region Constructors
		/// <summary>
		/// The full list starts empty, so LoadFilters and Filter can run before any XML arrives.
		/// TrainingResultList stays null until Filter first runs.
		/// </summary>
		public SkillSightViewModel(ICardScanService cardScanService)
		{
			this._cardScanService = cardScanService;
			this._appDataResults = new List<TrainingCourse>();

			this.LoadCommands();
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Rebuilds the record list from the applet's Details XML, then resets the filters and
		/// refilters. Any exception, such as a missing required attribute, is swallowed, and the
		/// list and filters are then rebuilt empty.
		/// </summary>
		public void LoadAppletData()
		{
			try
			{
				// Cleared first so that a reload replaces the records rather than appending to
				// them.
				this._appDataResults.Clear();
				TrainingCourse course;
				XmlDocument xmlAppletData = new XmlDocument();
				// Null or empty Details adds no records, but the code still runs on to reset the
				// choice lists to just "-" and refilter.
				if (!String.IsNullOrEmpty(this._appletData.Details))
				{
					xmlAppletData.LoadXml(this._appletData.Details);
					// "//Course" matches Course elements at any depth in the document.
					foreach (XmlNode node in xmlAppletData.SelectNodes("//Course"))
					{
						course = new TrainingCourse();
						// A missing attribute indexes to null, so .Value throws and the whole load
						// ends in the catch. Only CourseGroup and CompanyRegistrationNo are
						// checked for presence first, so only they may be absent.
						course.AccreditedBy = node.Attributes["Accreditation"].Value;
						DateTime achievementDate;
						// A date that does not parse leaves AchievementDate null; the same applies
						// to Expiry below.
						if (DateTime.TryParse(node.Attributes["CourseDate"].Value, out achievementDate))
							course.AchievementDate = achievementDate;
						course.Category = node.Attributes["CourseCatName"].Value;
						course.Group = node.Attributes["CourseGroup"] != null ? node.Attributes["CourseGroup"].Value : null;
						course.CourseTitle = node.Attributes["CourseTitle"].Value;
						DateTime expiry;
						if (DateTime.TryParse(node.Attributes["Expiry"].Value, out expiry))
							course.Expiry = expiry;
						course.Provider = node.Attributes["Provider"].Value;
						course.ProviderWebsite = node.Attributes["ProviderURL"].Value;
						course.TrainingProvider = node.Attributes["Trainer"].Value;

						List<TrainingCertFile> files = new List<TrainingCertFile>();
						// "QualFile" is a relative path, so only direct children of this Course
						// element are read.
						foreach(XmlNode fileNode in node.SelectNodes("QualFile"))
						{
							TrainingCertFile file = new TrainingCertFile
							{
								FileId = fileNode.Attributes["QualDocId"].Value,
								FileName = fileNode.Attributes["QualDocunerntName"].Value
							};
							files.Add(file);
						}
						course.QualFiles = files;
						// Missing, "true" or "false" in any letter case, or anything else: only
						// text that parses as true sets the flag; TryParse leaves false on
						// failure.
						bool companyNoSet = false;
						if (node.Attributes["CompanyRegistrationNo"] != null)
							Boolean.TryParse(node.Attributes["CompanyRegistrationNo"].Value, out companyNoSet);
						course.CompanyRegNo = companyNoSet;
						this._appDataResults.Add(course);
					}
				}
				// LoadFilters runs before Filter, so the list is rebuilt with every selection back
				// at "-".
				this.LoadFilters();
				this.Filter();
			}
			catch(Exception)
			{
				//Silent Fail
				this._appDataResults.Clear();
				// Clearing drops any records parsed before the failing node, so a partial document
				// yields an empty list rather than a partial one.
				this.LoadFilters();
				this.Filter();
			}
		}
		#endregion

		#region Properties
		public ThirdPartyAppletData AppletData
		{
			get { return this._appletData; }
			set
			{
				if (value != this._appletData)
					this._appletData = value;
				RaisePropertyChanged("AppletData");
			}
		}

		public string BrarivelNumber
		{
			get { return this._brarivelNo; }
			set
			{
				if (value != this._brarivelNo)
					this._brarivelNo = value;
				RaisePropertyChanged("BrarivelNumber");
			}
		}

		public bool OfflineRead
		{
			get { return this._offlineRead; }
			set
			{
				if (value != this._offlineRead)
					this._offlineRead = value;
				RaisePropertyChanged("OfflineRead");
			}
		}

		/// <summary>
		/// The two summaries are computed on read from this list and the selection fields, so they
		/// are re-announced whenever the list is replaced.
		/// </summary>
		public ObservableCollection<TrainingCourse> TrainingResultList
		{
			get { return this._trainingResults; }
			set
			{
				this._trainingResults = value;
				RaisePropertyChanged("TrainingResultList");
				RaisePropertyChanged("TrainingResultSummary");
				RaisePropertyChanged("FilterSummary");
			}
		}

		public string TrainingResultSummary
		{
			get
			{
				// Traced: a count of 1 gives "1 record", while 3 gives "3 records" and 0 gives "0
				// records". While the list is null, the count formats as empty and the text reads
				// " records".
				return String.Format("{0} record", this._trainingResults?.Count) + (this._trainingResults?.Count != 1 ? "s" : String.Empty);
			}
		}

		/// <summary>
		/// Refreshed only when TrainingResultList is set, which Filter does after every selection
		/// change. Traced with provider "P", category "C" and IsIncorporated true:
		/// ProviderFilterName + " P, " + CategoryFilterName + " = C, With Registered Company No's".
		/// </summary>
		public string FilterSummary
		{
			get
			{
				StringBuilder filterSummary = new StringBuilder();
				if(this._selectedProvider != null && !this._selectedProvider.Equals(this._defaultSelection))
				{
					filterSummary.Append(this.ProviderFilterName);
					filterSummary.Append(" ");
					filterSummary.Append(this._selectedProvider);
				}
				if (this._selectedCategory != null && !this._selectedCategory.Equals(this._defaultSelection))
				{
					filterSummary.Append(filterSummary.Length > 0 ? ", " + this.CategoryFilterName + " = " : this.CategoryFilterName + " = ");
					filterSummary.Append(this._selectedCategory);
				}
				if (this._selectedGroup != null && !this._selectedGroup.Equals(this._defaultSelection))
				{
					filterSummary.Append(filterSummary.Length > 0 ? ", " + this.GroupFilterName + " = " : this.GroupFilterName + " = ");
					filterSummary.Append(this._selectedGroup);
				}
				if (this._incorporated)
				{
					filterSummary.Append(filterSummary.Length > 0 ? ", " : String.Empty);
					filterSummary.Append("With Registered Company No's");
				}
				return filterSummary.ToString();
			}
		}

		public ObservableCollection<string> ProviderCollection
		{
			get { return _providers; }
			set
			{
				if (value != this._providers)
					this._providers = value;
				RaisePropertyChanged("ProviderCollection");
			}
		}

		public ObservableCollection<string> ProjectCollection
		{
			get { return this._projects; }
			set
			{
				if (value != this._projects)
					this._projects = value;
				RaisePropertyChanged("ProjectCollection");
			}
		}

		public bool IsIncorporated
		{
			get { return this._incorporated; }
			set
			{
				// Filter runs only on a real change, but the notification is raised either way.
				if(value != this._incorporated)
				{
					this._incorporated = value;
					this.Filter();
				}
				RaisePropertyChanged("IsIncorporated");
			}
		}

		public string SelectedProvider
		{
			get { return this._selectedProvider; }
			set
			{
				// String != compares text, so re-selecting the same entry does not refilter. A
				// null from a cleared selector is stored, and Filter then treats it like "-".
				if (value != this._selectedProvider)
				{
					this._selectedProvider = value;
					this.Filter();
				}
				RaisePropertyChanged("SelectedProvider");
			}
		}

		public string ProviderFilterName
		{
			get { return this._filterProviderName; }
			set
			{
				this._filterProviderName = value;
			}
		}

		public ObservableCollection<string> CategoryCollection
		{
			get { return _categories; }
			set
			{
				if (value != this._categories)
					this._categories = value;
				RaisePropertyChanged("CategoryCollection");
			}
		}

		public string SelectedCategory
		{
			get { return this._selectedCategory; }
			set
			{
				if (value != this._selectedCategory)
				{
					this._selectedCategory = value;
					this.Filter();
				}
				RaisePropertyChanged("SelectedCategory");
			}
		}

		public string CategoryFilterName
		{
			get { return this._filterCategoryName; }
			set
			{
				this._filterCategoryName = value;
			}
		}

		public ObservableCollection<string> GroupCollection
		{
			get { return _groups; }
			set
			{
				if (value != this._groups)
					this._groups = value;
				RaisePropertyChanged("GroupCollection");
			}
		}

		public string SelectedGroup
		{
			get { return this._selectedGroup; }
			set
			{
				if (value != this._selectedGroup)
				{
					this._selectedGroup = value;
					this.Filter();
				}
				RaisePropertyChanged("SelectedGroup");
			}
		}

		public string GroupFilterName
		{
			get { return this._filterGroupName; }
			set
			{
				this._filterGroupName = value;
			}
		}

		public bool DisplayShowMoreButton
		{
			get { return this._showMoreButton; }
			set
			{
				this._showMoreButton = value;
				RaisePropertyChanged("DisplayShowMoreButton");
			}
		}
		#endregion

		/// <summary>
		/// Each setter refilters when its value changes, so this can run Filter up to four times.
		/// It ends with the full, unfiltered list.
		/// </summary>
		public void ResetFilters()
		{
			this.SelectedProvider = this._defaultSelection;
			this.SelectedCategory = this._defaultSelection;
			this.SelectedGroup = this._defaultSelection;
			this.IsIncorporated = false;
		}

		#region Private Methods
		/// <summary>
		/// The selection fields are written directly rather than through their setters, so no
		/// Filter runs here. Callers must call Filter afterward, as LoadAppletData does.
		/// </summary>
		private void LoadFilters()
		{
			// Traced: providers "B", "A", "B" and "" give "A", "B" after the empty value is
			// dropped, duplicates removed and the rest sorted. The insert below then makes "-",
			// "A", "B".
			List<string> providerTmp = this._appDataResults.Where(r => !String.IsNullOrEmpty(r.Provider)).Select(r => r.Provider).Distinct().OrderBy(r => r).ToList();
			providerTmp.Insert(0, this._defaultSelection);
			this.ProviderCollection = new ObservableCollection<string>(providerTmp);
			this._selectedProvider = this._defaultSelection;
			RaisePropertyChanged("SelectedProvider");

			List<string> categoryTmp = this._appDataResults.Where(r => !String.IsNullOrEmpty(r.Category)).Select(r => r.Category).Distinct().OrderBy(r => r).ToList();
			categoryTmp.Insert(0, this._defaultSelection);
			this.CategoryCollection = new ObservableCollection<string>(categoryTmp);
			this._selectedCategory = this._defaultSelection;
			RaisePropertyChanged("SelectedCategory");
			
			List<string> groupTmp = this._appDataResults.Where(r => !String.IsNullOrEmpty(r.Group)).Select(r => r.Group).Distinct().OrderBy(r => r).ToList();
			groupTmp.Insert(0, this._defaultSelection);
			this.GroupCollection = new ObservableCollection<string>(groupTmp);
			this._selectedGroup = this._defaultSelection;
			RaisePropertyChanged("SelectedGroup");

			// ProjectCollection receives the same distinct, sorted groups as GroupCollection, but
			// without the "-" entry.
			var defaultGroup = this._appDataResults.Where(r => !String.IsNullOrEmpty(r.Group)).Select(r => r.Group).Distinct().OrderBy(r => r).ToList();
			this.ProjectCollection = new ObservableCollection<string>(defaultGroup);
		}

		/// <summary>
		/// Applies every non-default filter in turn to a copy of the full record set, so the
		/// filters combine with AND. A null selection, as a cleared selector sets, filters nothing.
		/// </summary>
		private void Filter()
		{
			// The full list is copied so each filter can replace this local list without touching
			// _appDataResults; the filters combine with AND.
			List<TrainingCourse> filteredResults = new List<TrainingCourse>(this._appDataResults);
			if (this._selectedProvider != null && !this._selectedProvider.Equals(this._defaultSelection))
			{
				filteredResults = filteredResults.Where(r => this.FilterByProvider(r)).ToList();
			}
			if (this._selectedCategory != null && !this._selectedCategory.Equals(this._defaultSelection))
			{
				filteredResults = filteredResults.Where(r => this.FilterByCategory(r)).ToList();
			}
			if (this._selectedGroup != null && !this._selectedGroup.Equals(this._defaultSelection))
			{
				filteredResults = filteredResults.Where(r => this.FilterByGroup(r)).ToList();
			}
			if (this._incorporated)
				filteredResults = filteredResults.Where(r => r.CompanyRegNo).ToList();


			// A new collection is set each time, so the setter's notifications refresh the bound
			// list and both summaries.
			this.TrainingResultList = new ObservableCollection<TrainingCourse>(filteredResults);
		}

		public ICommand LoadMoreCommand { get; internal set; }
		private bool LoadMoreCanExecute()
		{
			return !(this._offlineRead);
		}
		private void LoadCommands()
		{
			// The WPF RelayCommand has CanExecute evaluated again when WPF requeries commands,
			// which lets the change to OfflineRead take effect.
			this.LoadMoreCommand = new GalaSoft.MvvmLight.CommandWpf.RelayCommand(LoadMoreExecute, LoadMoreCanExecute);
		}

		public void LoadMoreExecute()
		{
			try
			{
				// Traced: number "123" requests SkillSightAPI + "load/123/". The base setting must
				// end with "/" for the path to join correctly, and the request times out after
				// 5000 ms.
				HttpWebRequest httpRequestQual = (HttpWebRequest)WebRequest.Create(ConfigSettings.SkillSightAPI + "load/" + this._brarivelNo + "/");
				httpRequestQual.Method = "GET";
				httpRequestQual.Accept = "application/json";
				httpRequestQual.ContentType = "application/json";
				httpRequestQual.Timeout = 5000;
				httpRequestQual.Headers.Add("x-api-key", ConfigSettings.SkillSightAPIKey);
				// A proxy is set only when a proxy URI is configured; its credentials come from
				// the same configuration.
				if (!String.IsNullOrEmpty(ConfigSettings.ProxyUri))
				{
					httpRequestQual.Proxy = new RPLWebProxy
					{
						ProxyURL = ConfigSettings.ProxyUri,
						Credentials = new NetworkCredential(ConfigSettings.ProxyUsername, ConfigSettings.ProxyPassword)
					};
				}

				string apiResponse = null;
				try
				{
					using (var response = httpRequestQual.GetResponse())
					using (var stream = response.GetResponseStream())
					using (var reader = new StreamReader(stream))
						apiResponse = reader.ReadToEnd();
				}
				catch (Exception)
				{
					throw;
				}

				// Any failure before Details is assigned, such as a timeout, an HTTP error or bad
				// JSON, reaches the outer catch and leaves the current records as they are.
				if (apiResponse != null)
				{
					// The body is expected to be JSON whose Data field holds XML in the same form
					// that LoadAppletData parses.
					var response = JsonConvert.DeserializeObject<ApiResponse>(apiResponse);

					// Details is replaced before reloading, because LoadAppletData reads only from
					// _appletData.
					this._appletData.Details = response.Data;
					this._cardScanService.UpdateThirdPartyApplet(this._appletData);

					this.LoadAppletData();
					// Set only after a reload, so a failed request leaves the command enabled for
					// another try.
					this.OfflineRead = true;
				}
			}
			catch (Exception) { }
		}
		/// <summary>
		/// Json.NET fills these public fields from JSON properties of the same names.
		/// </summary>
		private sealed class ApiResponse
		{
			public bool Active;
			public string Data;
		}

		/// <summary>
		/// Uses exact, case-sensitive string equality, so a record with a null value never matches
		/// an active filter.
		/// </summary>
		private bool FilterByProvider(TrainingCourse x)
		{
			return (x.Provider != null && x.Provider.Equals(this._selectedProvider));
		}
		private bool FilterByCategory(TrainingCourse x)
		{
			return (x.Category != null && x.Category.Equals(this._selectedCategory));
		}
		private bool FilterByGroup(TrainingCourse x)
		{
			return (x.Group != null && x.Group.Equals(this._selectedGroup));
		}
		#endregion

		#region Classes
		/// <summary>
		/// A plain data holder filled by LoadAppletData. Its setters raise no notifications, so
		/// changes made after binding do not reach the view.
		/// </summary>
		public class TrainingCourse
		{
			private string courseTitle;
			private string _accreditor;
			private DateTime? _achievementDate;
			private string _category;
			private string _provider;
			private string _trainingProvider;
			private DateTime? _expiry;
			private string _providerWebsite;
			private List<TrainingCertFile> _qualfiles;
			private bool _companyRegistered;
			private string _group;

			public string CourseTitle
			{
				get { return this.courseTitle; }
				set
				{
					this.courseTitle = value;
				}
			}

			public string AccreditedBy
			{
				get { return this._accreditor; }
				set
				{
					this._accreditor = value;
				}
			}

			public DateTime? AchievementDate
			{
				get { return this._achievementDate; }
				set
				{
					this._achievementDate = value;
				}
			}

			public string Category
			{
				get { return this._category; }
				set
				{
					this._category = value;
				}
			}

			public string Provider
			{
				get { return this._provider; }
				set
				{
					this._provider = value;
				}
			}

			public string TrainingProvider
			{
				get { return this._trainingProvider; }
				set
				{
					this._trainingProvider = value;
				}
			}

			public DateTime? Expiry
			{
				get { return this._expiry; }
				set
				{
					this._expiry = value;
				}
			}

			public string ProviderWebsite
			{
				get { return this._providerWebsite; }
				set
				{
					this._providerWebsite = value;
				}
			}
			public List<TrainingCertFile> QualFiles
			{
				get { return this._qualfiles; }
				set
				{
					this._qualfiles = value;
				}
			}

			public bool CompanyRegNo
			{
				get { return this._companyRegistered; }
				set
				{
					this._companyRegistered = value;
				}
			}

			public string Group
			{
				get { return this._group; }
				set
				{
					this._group = value;
				}
			}

			//Helper Properties
			public string ExpiryStr
			{
				get
				{
					// A missing expiry shows as empty text. Otherwise the result is "Expired: " or
					// "Valid to: " plus the date as two-digit day, current-culture abbreviated
					// month and four-digit year.
					if (!this._expiry.HasValue)
						return String.Empty;
					else
						return (this.Expired ? "Expired: " : "Valid to: ") + String.Format("{0:dd MMM yyyy}", this._expiry.Value);
				}
			}

			public bool Expired
			{
				get
				{
					if(this._expiry.HasValue)
					{
						// The expiry day itself still counts as valid. The date is moved to
						// 23:59:59 on that day and compared with local time now.
						return this._expiry.Value.Date.Add(new TimeSpan(23, 59, 59)) < DateTime.Now;
					}
					else
					{
						return false;
					}
				}
			}
		}
		/// <summary>
		/// Holds one certificate file reference, filled from a QualFile element's QualDocId and
		/// QualDocunerntName attributes.
		/// </summary>
		public class TrainingCertFile
		{
			private string fileName;
			private string fileid;
			public TrainingCertFile()
			{

			}
			public string FileName
			{
				get { return this.fileName; }
				set
				{
					this.fileName = value;
				}
			}
			public string FileId
			{
				get { return this.fileid; }
				set
				{
					this.fileid = value;
				}
			}
		}
		#endregion
	}

}
