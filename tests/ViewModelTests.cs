/*
 * Drives the dashboard, SkillSight, CourseSight and simple dialog view models against a fresh
 * SQLite store from StoreTests. The tests check what each view model exposes after loading,
 * filtering, deleting and fetching more data. Reads are stored through one CardScanService while
 * each view model gets its own, so stored reads reach the view models only through the database.
 * SkillSight's load-more path runs against ApiServer, a one-shot HTTP listener on the loopback
 * address. Before the command runs, SetSetting writes the API address and proxy into the program's
 * config file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using WindowsClientBRARIVEL.Model;
using WindowsClientBRARIVEL.Services;
using WindowsClientBRARIVEL.ViewModels.Windows;
using Xunit;

namespace WindowsClientBRARIVEL.Tests
{
    public class ViewModelTests : StoreTests
    {
        /// <summary>
        /// Builds one Course element of the SkillSight XML. Only title, provider, category, group
        /// and the company flag vary; every course shares the same dates and a single qualification
        /// file, cert.pdf.
        /// </summary>
        private static string Course(string title, string provider, string category, string group, bool company)
        {
            return $"<Course Accreditation=\"CITB\" CourseDate=\"2024-01-02\" CourseCatName=\"{category}\" CourseGroup=\"{group}\" CourseTitle=\"{title}\" " +
                $"Expiry=\"2030-01-02\" Provider=\"{provider}\" ProviderURL=\"https://provider.test\" Trainer=\"Trainer\" CompanyRegistrationNo=\"{company}\">" +
                "<QualFile QualDocId=\"7\" QualDocunerntName=\"cert.pdf\" /></Course>";
        }

        /// <summary>
        /// Two courses come from Acme, two are in Safety, two are in North, and only Scaffolding
        /// has a company registration, so each filter below leaves a different subset.
        /// </summary>
        private static readonly string SkillSightXml = "<Courses>" + Course("Scaffolding", "Acme", "Safety", "North", true) +
            Course("Rigging", "Acme", "Lifting", "South", false) + Course("First Aid", "Build Co", "Safety", "North", false) + "</Courses>";

        /// <summary>
        /// The first outcome has two qualifications, one of them without an end date, plus one
        /// certificate; the second has no qualifications and no provider.
        /// </summary>
        private static readonly string CourseSightJson = "{\"outcomes\":[" +
            "{\"course\":{\"title\":\"Working at Height\",\"approvedBy\":\"CITB\",\"trainingProvider\":{\"name\":\"SafeCo\"}},\"courseOutcome\":{\"dateCompleted\":\"2024-05-01\"}," +
            "\"qualifications\":[{\"name\":\"Harness\",\"activeFromDate\":\"2024-05-02\",\"activeToDate\":\"2027-05-02\"},{\"name\":\"Ladder\",\"activeFromDate\":\"2023-01-01\"}],\"certificates\":[{\"filename\":\"harness.pdf\"}]}," +
            "{\"course\":{\"title\":\"First Aid\",\"approvedBy\":\"HSE\"},\"courseOutcome\":{\"dateCompleted\":\"2025-02-03\"}}]}";

        /// <summary>
        /// Stores a read with the applet, and returns the applet as read back from the store.
        /// </summary>
        private ThirdPartyAppletData StoredApplet(string name, string details)
        {
            // Reading the applet back by Id gives the stored one, so load-more tests can check
            // that the view model's write reached the database.
            var read = NewRead("Smith", CardScanStatus.Completed, new ThirdPartyAppletData { AppletName = name, Details = details });
            Service.Create(read);
            return Service.GetById(read.Id).ThirdPartyAppletsData.Single();
        }

        private SkillSightViewModel LoadedSkillSight(string details)
        {
            // BrarivelNumber becomes part of the API path, as the request line /load/123/ in the
            // load-more tests shows.
            var viewModel = new SkillSightViewModel(new CardScanService()) { AppletData = StoredApplet("SkillSight", details), BrarivelNumber = "123" };
            viewModel.LoadAppletData();
            return viewModel;
        }

        private static string[] Titles(SkillSightViewModel viewModel)
        {
            return viewModel.TrainingResultList.Select(c => c.CourseTitle).ToArray();
        }

        [Fact]
        public void DashboardListsFiltersLoadsDeletesAndExportsCompletedReads()
        {
            var adams = NewRead("Adams", CardScanStatus.Completed);
            Service.Create(adams);
            Service.Create(NewRead("Brown", CardScanStatus.Completed));
            Service.Create(NewRead("Clark", CardScanStatus.Pending));
            var dashboard = new DashboardPageViewModel(new CardScanService());
            var notified = new List<string>();
            dashboard.PropertyChanged += (sender, e) => notified.Add(e.PropertyName);

            // Only completed reads are listed, so pending Clark never appears; the order is not
            // part of the check, hence the sort.
            Assert.Equal(new[] { "Adams", "Brown" }, dashboard.CompletedCardScanCollection.Select(r => r.Surname).OrderBy(s => s));
            Service.Create(NewRead("Davis", CardScanStatus.Completed));
            // Reads stored after the dashboard was built appear only once RefreshCardList runs.
            dashboard.RefreshCardList();
            Assert.Equal(3, dashboard.CompletedCardScanCollection.Count);
            // The filter matches the surname regardless of case, and setting it back to null
            // restores the full list.
            dashboard.FilterText = "BROWN";
            Assert.Equal("REG-Brown", dashboard.CompletedCardScanCollection.Single().RegNo);
            dashboard.FilterText = null;

            // Deleting the selected card removes it from both the store and the list and clears
            // the selection; export then uses the same remaining set.
            dashboard.SelectedCard = dashboard.LoadCardData(adams.Id);
            Assert.Equal("Adams", dashboard.SelectedCard.Surname);
            dashboard.DeleteSelectedCard();
            Assert.Null(dashboard.SelectedCard);
            Assert.Null(Service.GetById(adams.Id));
            Assert.Equal(new[] { "Brown", "Davis" }, dashboard.CompletedCardScanCollection.Select(r => r.Surname).OrderBy(s => s));
            Assert.Equal(2, dashboard.LoadFilteredCardScansForExport().Count);

            // Choosing a tab flips the matching Selected flags. The camera choice is written
            // through to ConfigSettings, and a null choice reads back as null.
            dashboard.ActiveTab = DashboardPageViewModel.CardDetailsTab.SKILLSIGHT;
            Assert.True(dashboard.SkillSightTabSelected);
            Assert.False(dashboard.CoreDataTabSelected);
            dashboard.SelectedCamera = "Rear camera";
            Assert.Equal("Rear camera", ConfigSettings.SelectedCamera);
            dashboard.SelectedCamera = null;
            Assert.Null(dashboard.SelectedCamera);

            // Clearing first proves that DeleteAllCards itself raises the CardsInList
            // notification.
            notified.Clear();
            dashboard.DeleteAllCards();
            Assert.False(dashboard.CardsInList);
            Assert.Contains("CardsInList", notified);
            Assert.Empty(Service.GetAll<BRARIVELAppletDataLite>());
        }

        [Fact]
        public void DashboardFilterOptionIsSavedAndRestoredByTheNextDashboard()
        {
            Service.Create(NewRead("Today", CardScanStatus.Completed));
            var older = NewRead("Older", CardScanStatus.Completed);
            Service.Create(older);
            // Older is moved two days back so the Name option, which here keeps only today's
            // reads, can tell the two reads apart.
            Age(older, 2);

            var dashboard = new DashboardPageViewModel(new CardScanService());
            dashboard.SelectedFilterOption = FilterBy.None;
            Assert.Equal(2, dashboard.CompletedCardScanCollection.Count);
            // The option is saved to ConfigSettings by name, and a new dashboard restores it and
            // applies it at once.
            dashboard.SelectedFilterOption = FilterBy.Name;
            Assert.Equal("Name", ConfigSettings.HistoryFilterBy);

            var next = new DashboardPageViewModel(new CardScanService());
            Assert.Equal(FilterBy.Name, next.SelectedFilterOption);
            Assert.Equal("Today", next.CompletedCardScanCollection.Single().Surname);
            Assert.Equal("No filters", next.FilterOptions[FilterBy.None]);
        }

        [Fact]
        public void SkillSightShowsRecordsListsAndFiltersFromTheStoredApplet()
        {
            var viewModel = LoadedSkillSight(SkillSightXml);

            // Courses keep their XML order. The provider, category and group lists are sorted,
            // hold each value once and start with a - entry, while the project list holds only the
            // groups.
            Assert.Equal(new[] { "Scaffolding", "Rigging", "First Aid" }, Titles(viewModel));
            Assert.Equal("3 records", viewModel.TrainingResultSummary);
            Assert.Equal(new[] { "-", "Acme", "Build Co" }, viewModel.ProviderCollection);
            Assert.Equal(new[] { "-", "Lifting", "Safety" }, viewModel.CategoryCollection);
            Assert.Equal(new[] { "-", "North", "South" }, viewModel.GroupCollection);
            Assert.Equal(new[] { "North", "South" }, viewModel.ProjectCollection);
            var first = viewModel.TrainingResultList[0];
            // Expiry is parsed from the date attribute, and CompanyRegNo from the True or False
            // text that the interpolated bool produces.
            Assert.Equal(new DateTime(2030, 1, 2), first.Expiry);
            Assert.Equal("cert.pdf", first.QualFiles.Single().FileName);
            Assert.True(first.CompanyRegNo);

            // Choosing a provider filters at once and the summary turns singular; ResetFilters
            // restores every course and empties FilterSummary.
            viewModel.SelectedProvider = "Build Co";
            Assert.Equal("1 record", viewModel.TrainingResultSummary);
            viewModel.ResetFilters();
            Assert.Equal(3, viewModel.TrainingResultList.Count);
            Assert.Equal(string.Empty, viewModel.FilterSummary);
        }

        [Fact]
        public void SkillSightFiltersWorkAloneAndCombinedAndAreSummarised()
        {
            var viewModel = LoadedSkillSight(SkillSightXml);
            // These names label each active filter in FilterSummary.
            viewModel.ProviderFilterName = "Provider";
            viewModel.CategoryFilterName = "Category";
            viewModel.GroupFilterName = "Group";

            viewModel.SelectedCategory = "Safety";
            Assert.Equal(new[] { "Scaffolding", "First Aid" }, Titles(viewModel));
            viewModel.ResetFilters();
            viewModel.SelectedGroup = "South";
            Assert.Equal(new[] { "Rigging" }, Titles(viewModel));
            viewModel.ResetFilters();
            // IsIncorporated keeps only courses with a company registration and adds its own
            // phrase to the summary.
            viewModel.IsIncorporated = true;
            Assert.Equal(new[] { "Scaffolding" }, Titles(viewModel));
            Assert.Equal("With Registered Company No's", viewModel.FilterSummary);

            viewModel.ResetFilters();
            viewModel.SelectedProvider = "Acme";
            viewModel.SelectedCategory = "Safety";
            viewModel.SelectedGroup = "North";
            Assert.Equal(new[] { "Scaffolding" }, Titles(viewModel));
            Assert.Equal("Provider Acme, Category = Safety, Group = North", viewModel.FilterSummary);
            // Filters combine, so no Acme Safety course is in South, yet the summary still lists
            // every active filter.
            viewModel.SelectedGroup = "South";
            Assert.Empty(viewModel.TrainingResultList);
            viewModel.IsIncorporated = true;
            Assert.Equal("Provider Acme, Category = Safety, Group = South, With Registered Company No's", viewModel.FilterSummary);
            // A selector that clears its selection sets null, which filters nothing.
            viewModel.SelectedGroup = null;
            Assert.Equal(new[] { "Scaffolding" }, Titles(viewModel));

            // Empty details give no courses, and lists holding only the - entry.
            var empty = LoadedSkillSight(string.Empty);
            Assert.Equal("0 records", empty.TrainingResultSummary);
            Assert.Equal(new[] { "-" }, empty.ProviderCollection);
        }

        [Fact]
        public void SkillSightLoadMoreWritesTheApiRecordsIntoTheStoredApplet()
        {
            var viewModel = LoadedSkillSight(SkillSightXml);
            var more = "<Courses>" + Course("Crane", "Lift Ltd", "Lifting", "East", false) + "</Courses>";
            // The server answers with JSON whose Data holds new XML. The setting names are
            // appSettings keys, and an empty ProxyUri means a direct connection.
            using (var api = new ApiServer(JsonConvert.SerializeObject(new { Active = true, Data = more })))
            {
                SetSetting("SkillSightAPI", api.Url);
                SetSetting("ProxyUri", string.Empty);
                Assert.True(viewModel.LoadMoreCommand.CanExecute(null));
                viewModel.LoadMoreCommand.Execute(null);

                // The request line carries the path built from BrarivelNumber with a trailing
                // slash, and the x-api-key header is sent.
                Assert.StartsWith("GET /load/123/ HTTP/1.1", api.Request);
                Assert.Contains("x-api-key: test-key", api.Request);
            }
            // Fetched courses replace the loaded list instead of adding to it, OfflineRead becomes
            // true, load-more is disabled, and the new XML becomes the stored applet's Details.
            Assert.Equal(new[] { "Crane" }, Titles(viewModel));
            Assert.True(viewModel.OfflineRead);
            Assert.False(viewModel.LoadMoreCommand.CanExecute(null));
            Assert.Equal(more, Service.GetAll<BRARIVELAppletData>().Single().SkillSightData.Details);
        }

        [Fact]
        public void SkillSightLoadMoreGoesThroughTheProxyAndSurvivesTheApiBeingDown()
        {
            var viewModel = LoadedSkillSight(SkillSightXml);
            var more = "<Courses>" + Course("Crane", "Lift Ltd", "Lifting", "East", false) + "</Courses>";
            using (var proxy = new ApiServer(JsonConvert.SerializeObject(new { Active = true, Data = more })))
            {
                // The .invalid host cannot resolve, so the fetch succeeds only through the proxy,
                // which receives the absolute URL in its request line.
                SetSetting("SkillSightAPI", "http://skillsight.invalid/");
                SetSetting("ProxyUri", proxy.Url);
                viewModel.LoadMoreExecute();
                Assert.StartsWith("GET http://skillsight.invalid/load/123/ HTTP/1.1", proxy.Request);
            }
            Assert.Equal(new[] { "Crane" }, Titles(viewModel));

            // A null body binds a port but serves nothing, and disposing it at once leaves an
            // address where nothing listens, so load-more fails to connect.
            var down = new ApiServer(null);
            down.Dispose();
            SetSetting("SkillSightAPI", down.Url);
            SetSetting("ProxyUri", string.Empty);
            var offline = LoadedSkillSight(SkillSightXml);
            offline.LoadMoreExecute();
            // A failed fetch keeps the three loaded courses, leaves OfflineRead false and leaves
            // the stored XML unchanged.
            Assert.Equal(3, offline.TrainingResultList.Count);
            Assert.False(offline.OfflineRead);
            Assert.Equal(SkillSightXml, Service.GetById(Service.GetAll<BRARIVELAppletData>().Last().Id).SkillSightData.Details);
        }

        [Fact]
        public void CourseSightShowsOneCourseForEachQualificationOrOutcomeNewestFirst()
        {
            var viewModel = new CourseSightViewModel(new CardScanService()) { AppletData = StoredApplet("CourseSight", CourseSightJson) };
            viewModel.LoadAppletData();

            var courses = viewModel.TrainingResultList;
            // Each qualification becomes a course named after itself, and an outcome without
            // qualifications becomes one course under its own title. Newest comes first, so First
            // Aid from 2025 precedes Harness and Ladder.
            Assert.Equal(new[] { "First Aid", "Harness", "Ladder" }, courses.Select(c => c.CourseTitle));
            Assert.Equal("There are 3 records", viewModel.TrainingResultSummary);
            Assert.Equal("SafeCo", courses[1].TrainingProvider);
            Assert.Equal("CITB", courses[1].ApprovedBy);
            // ExpiryDate comes from activeToDate, and the outcome's certificates are carried onto
            // its qualification courses; First Aid has no end date, so its expiry is null.
            Assert.Equal(new DateTime(2027, 5, 2), courses[1].ExpiryDate);
            Assert.Equal("harness.pdf", courses[1].Certificates.Single().filename);
            Assert.Null(courses[0].ExpiryDate);
        }

        [Fact]
        public void CourseSightEmptiesItsListOnBadJsonAndCountsOneRecord()
        {
            var viewModel = new CourseSightViewModel(new CardScanService()) { AppletData = StoredApplet("CourseSight", CourseSightJson) };
            viewModel.LoadAppletData();

            // Truncated JSON empties the list instead of keeping the earlier courses or throwing.
            viewModel.AppletData = new ThirdPartyAppletData { Details = "{\"outcomes\": [" };
            viewModel.LoadAppletData();
            Assert.Empty(viewModel.TrainingResultList);

            // The summary keeps its There are prefix but switches to the singular for one record;
            // an applet with no Details gives zero.
            viewModel.AppletData = new ThirdPartyAppletData { Details = "{\"outcomes\":[{\"course\":{\"title\":\"Only\"},\"courseOutcome\":{}}]}" };
            viewModel.LoadAppletData();
            Assert.Equal("There are 1 record", viewModel.TrainingResultSummary);

            viewModel.AppletData = new ThirdPartyAppletData();
            viewModel.LoadAppletData();
            Assert.Equal("There are 0 records", viewModel.TrainingResultSummary);
        }

        /// <summary>
        /// Answers one HTTP request on 127.0.0.1 with a JSON body and keeps the request's head.
        /// </summary>
        private sealed class ApiServer : IDisposable
        {
            /// <summary>
            /// Port 0 lets the system pick a free port, which the constructor reads back to form
            /// Url.
            /// </summary>
            private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
            private readonly Task _serving;

            public ApiServer(string body)
            {
                _listener.Start();
                Url = "http://127.0.0.1:" + ((IPEndPoint)_listener.LocalEndpoint).Port + "/";
                // With a null body no connection is accepted, and the already completed task means
                // Dispose has nothing to wait for.
                _serving = body == null ? Task.CompletedTask : Task.Run(() => Serve(body));
            }

            public string Url { get; }

            public string Request { get; private set; }

            /// <summary>
            /// Handles exactly one connection. It reads header lines up to the blank line that ends
            /// them and ignores any body. It then sends a 200 response with Content-Length and
            /// Connection: close, so the client knows where the body ends.
            /// </summary>
            private void Serve(string body)
            {
                using (var client = _listener.AcceptTcpClient())
                using (var stream = client.GetStream())
                {
                    // The reader is not disposed, because disposing it would close the stream
                    // before the response is written.
                    var reader = new StreamReader(stream, Encoding.ASCII);
                    var head = new StringBuilder();
                    for (var line = reader.ReadLine(); !string.IsNullOrEmpty(line); line = reader.ReadLine())
                        head.AppendLine(line);
                    Request = head.ToString();
                    var content = Encoding.UTF8.GetBytes(body);
                    var response = Encoding.ASCII.GetBytes($"HTTP/1.1 200 OK\r\nContent-Type: application/json\r\nContent-Length: {content.Length}\r\nConnection: close\r\n\r\n");
                    stream.Write(response, 0, response.Length);
                    stream.Write(content, 0, content.Length);
                }
            }

            public void Dispose()
            {
                _listener.Stop();
                // The wait caps how long disposal blocks on the serving task at five seconds.
                _serving.Wait(TimeSpan.FromSeconds(5));
            }
        }
    }

    public class SimpleDialogViewModelTests
    {
        [Fact]
        public void TitleAndBodyRaiseTheirChangeNotifications()
        {
            var dialog = new SimpleDialogViewModel();
            var changed = new List<string>();
            dialog.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);

            dialog.Title = "Delete card";
            dialog.Body = "Delete this card?";

            // Each setter raises one notification named after its property, in the order the
            // properties are set.
            Assert.Equal(new[] { "Title", "Body" }, changed);
            Assert.Equal("Delete card", dialog.Title);
            Assert.Equal("Delete this card?", dialog.Body);
        }
    }
}
