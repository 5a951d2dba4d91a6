/*
 * Turns a JSON training record carried in ThirdPartyAppletData.Details into a flat, date-sorted
 * list of TrainingCourse rows for binding. A caller sets AppletData and then calls LoadAppletData.
 * LoadAppletData runs the static parseAppletData and publishes the result as a fresh
 * ObservableCollection through TrainingResultList, whose setter also refreshes the record-count
 * text in TrainingResultSummary. parseAppletData deserializes the JSON into the private nested
 * shapes with Json.NET. It emits one row per qualification, or one row per outcome when the
 * outcome has none. Expired is worked out on each read from ExpiryDate and the local clock.
 */
using GalaSoft.MvvmLight;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using WindowsClientBRARIVEL.Model;
using WindowsClientBRARIVEL.Services;
using WindowsClientBRARIVEL.Services.Utils;

namespace WindowsClientBRARIVEL.ViewModels.Windows
{
    public class CourseSightViewModel : ViewModelBase
    {
        /// <summary>
        /// Working list rebuilt by each LoadAppletData call; the view binds to the copy held in
        /// _trainingCourseList, not to this list.
        /// </summary>
        private List<TrainingCourse> _trainingResultList;
        private ThirdPartyAppletData _appletData;
        private string _brarivelNumber;
        private bool _offlineRead;
        /// <summary>
        /// Backing field for TrainingResultList; it stays null until LoadAppletData first runs, so
        /// TrainingResultSummary has to cope with null.
        /// </summary>
        private ObservableCollection<TrainingCourse> _trainingCourseList;

        public CourseSightViewModel(ICardScanService cardScanService)
        {
            // Starting with an empty list lets the first LoadAppletData call Clear without a null
            // check.
            _trainingResultList = new List<TrainingCourse>();
        }

        /// <summary>
        /// AppletData must be set before this call. Any failure, including a null AppletData or
        /// malformed JSON, is logged and swallowed, and TrainingResultList is then left empty.
        /// </summary>
        public void LoadAppletData()
        {
            try
            {
                // When Details is null or empty, this cleared list is what gets published, giving
                // an empty TrainingResultList.
                _trainingResultList.Clear();
                if (!string.IsNullOrEmpty(_appletData.Details))
                {
                    // This replaces the list reference, so the next load clears this parsed list
                    // rather than the original one.
                    _trainingResultList = parseAppletData(_appletData.Details);
                }
                
                // ObservableCollection copies the items, so a later Clear on _trainingResultList
                // does not empty what the view shows.
                TrainingResultList = new ObservableCollection<TrainingCourse>(_trainingResultList);
            }
            catch (Exception e)
            {
                Logger.LogException(e);
                // On failure the view gets an empty collection rather than keeping the previous
                // load's rows.
                TrainingResultList = new ObservableCollection<TrainingCourse>();
            }
        }

        /// <summary>
        /// Needs a JSON object with an outcomes array. A missing outcomes array, an outcome without
        /// course, or an outcome with neither qualifications nor courseOutcome makes this throw
        /// NullReferenceException, and bad JSON throws from Json.NET. Example: two outcomes, one
        /// with three qualifications and one with none, give four rows.
        /// </summary>
        public static List<TrainingCourse> parseAppletData(String appletJSON)
        {
            var outcomes = JsonConvert.DeserializeObject<AppletDataRoot>(appletJSON).outcomes;
            List<TrainingCourse> resultList = new List<TrainingCourse>();
            foreach (var outcome in outcomes)
            {
                var course = outcome.course;
                // A null qualifications list and an empty one both fall through to the else
                // branch.
                if (outcome.qualifications != null && outcome.qualifications.Count > 0)
                {
                    // one entry for each qualification
                    foreach (var qualification in outcome.qualifications)
                    {
                        TrainingCourse trainingCourseData = new TrainingCourse();
                        trainingCourseData.CourseTitle = qualification.name;
                        // ApprovedBy, the provider and the certificates come from the parent
                        // course and outcome, so every qualification row of one outcome repeats
                        // them.
                        trainingCourseData.ApprovedBy = course.approvedBy;

                        DateTime achievementDate;
                        // Dates parse with the current culture; text that fails to parse leaves
                        // the property null instead of throwing.
                        if (qualification.activeFromDate != null && DateTime.TryParse(qualification.activeFromDate, out achievementDate))
                        {
                            trainingCourseData.AchievementDate = achievementDate;
                        }

                        DateTime expiryDate;
                        if (qualification.activeToDate != null && DateTime.TryParse(qualification.activeToDate, out expiryDate))
                        {
                            trainingCourseData.ExpiryDate = expiryDate;
                        }
                        if (course.trainingProvider != null)
                        {
                            trainingCourseData.TrainingProvider = course.trainingProvider.name;
                        }

                        // The same Certificates list instance is shared by all rows built from
                        // this outcome, so a change made through one row shows in the others.
                        trainingCourseData.Certificates = outcome.certificates;
                        resultList.Add(trainingCourseData);
                    }

                } else
                {
                    // no qualifications, so build the entry from the course outcome and course data
                    TrainingCourse trainingCourseData = new TrainingCourse();

                    // Rows built in this branch never get an ExpiryDate, so their Expired is
                    // always false.
                    trainingCourseData.CourseTitle = course.title;
                    trainingCourseData.ApprovedBy = course.approvedBy;

                    DateTime achievementDate;
                    if (outcome.courseOutcome.dateCompleted != null && DateTime.TryParse(outcome.courseOutcome.dateCompleted, out achievementDate))
                    {
                        trainingCourseData.AchievementDate = achievementDate;
                    }

                    if (course.trainingProvider != null)
                    {
                        trainingCourseData.TrainingProvider = course.trainingProvider.name;
                    }

                    trainingCourseData.Certificates = outcome.certificates;
                    resultList.Add(trainingCourseData);
                }
            }

            // The arguments are swapped so the newest achievement comes first. Nullable.Compare
            // ranks null below any date, so rows without an AchievementDate end up last. List.Sort
            // is not stable, so rows with equal dates may come out in any order.
            resultList.Sort((x, y) => Nullable.Compare(y.AchievementDate, x.AchievementDate));
            return resultList;
        }

        /// <summary>
        /// The private shapes mirror the applet JSON, with property names matching its keys; fields
        /// typed object take whatever JSON value is present.
        /// </summary>
        private sealed class CourseDetails
        {
            public string approvedBy { get; set; }
            public object awardingBody { get; set; }
            public string title { get; set; }
            public object endorsedBy { get; set; }
            public bool isApprovedByIndustryBody { get; set; }
            public TrainingProviderInfo trainingProvider { get; set; }
        }

        private sealed class CourseOutcome
        {
            public string outcome { get; set; }
            public string dateCompleted { get; set; }
        }

        private sealed class OutcomeEntry
        {
            public List<QualificationEntry> qualifications { get; set; }
            public List<Certificate> certificates { get; set; }
            public CourseOutcome courseOutcome { get; set; }
            public CourseDetails course { get; set; }
        }

        private sealed class AppletDataRoot
        {
            public List<OutcomeEntry> outcomes { get; set; }
        }

        private sealed class QualificationEntry
        {
            public string activeFromDate { get; set; }
            public string name { get; set; }
            public string activeToDate { get; set; }
        }

        private sealed class TrainingProviderInfo
        {
            public string name { get; set; }
            public object website { get; set; }
        }

        /// <summary>
        /// Deserialized straight from each outcome's certificates array and handed to
        /// TrainingCourse unchanged.
        /// </summary>
        public class Certificate
        {
            public string filename { get; set; }
            public string filesize { get; set; }
            public string fileUrl { get; set; }
            public string certificateNumber { get; set; }
            public string contentType { get; set; }
            public byte[] FileData { get; set; }
        }

        /// <summary>
        /// One display row, built either from a single qualification or from a course outcome that
        /// has no qualifications.
        /// </summary>
        public class TrainingCourse
        {
            public string CourseTitle { get; set; }
            public string ApprovedBy { get; set; }
            public DateTime? AchievementDate { get; set; }
            public string TrainingProvider { get; set; }
            public DateTime? ExpiryDate { get; set; }
            public List<Certificate> Certificates { get; set; }

            public bool Expired
            {
                get
                {
                    // Only the date part of ExpiryDate counts. A course stays valid through
                    // 23:59:59 local time on its expiry day and reads as expired from the next
                    // second on. With no ExpiryDate it is never expired.
                    if (ExpiryDate.HasValue)
                    {
                        var date = ExpiryDate.Value.Date;
                        if (date.Add(new TimeSpan(23, 59, 59)) < DateTime.Now) 
                        {
                            return true;
                        }
                    }
                    return false;
                }
            }
        }

        /// <summary>
        /// Setting this parses nothing, so LoadAppletData must be called afterwards.
        /// PropertyChanged is raised on every set, even when the value is the same.
        /// </summary>
        public ThirdPartyAppletData AppletData
        {
            get { return _appletData; }
            set
            {
                if (value != _appletData)
                {
                    _appletData = value;
                }
                RaisePropertyChanged(nameof(AppletData));
            }
        }

        public string BrarivelNumber
        {
            get { return _brarivelNumber; }
            set
            {
                if (value != _brarivelNumber)
                {
                    _brarivelNumber = value;
                }
                RaisePropertyChanged(nameof(BrarivelNumber));
            }
        }

        public bool OfflineRead
        {
            get { return _offlineRead; }
            set
            {
                if (value != _offlineRead)
                {
                    _offlineRead = value;
                }
                RaisePropertyChanged(nameof(OfflineRead));
            }
        }

        /// <summary>
        /// The summary is notified first; its getter reads the backing field, which is already
        /// assigned by then.
        /// </summary>
        public ObservableCollection<TrainingCourse> TrainingResultList
        {
            get { return _trainingCourseList; }
            set {
                _trainingCourseList = value;
                RaisePropertyChanged(nameof(TrainingResultSummary));
                RaisePropertyChanged(nameof(TrainingResultList));
            }
        }

        public string TrainingResultSummary
        {
            get
            {
                // Adds the plural on any count other than one: 1 gives "There are 1 record", while
                // 0 or 3 give "records".
                return string.Format("There are {0} record", _trainingCourseList?.Count) + (_trainingCourseList?.Count != 1 ? "s" : string.Empty);
            }
        }
    }
}
