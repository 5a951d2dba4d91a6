/*
 * Runs CardScanService against a store through the Service, NewRead and Age members inherited from
 * StoreTests. Each test stores reads, often moving their dates back with Age after Create, and
 * then checks what the lookups, lists, counts, updates and deletes return. The checks pin down
 * store behaviour that the service only forwards: ids filled in place, audit stamps, parsing of
 * qualification text, status aliases, date periods, sort fields and normalisation of search text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WindowsClientBRARIVEL.Model;
using Xunit;

namespace WindowsClientBRARIVEL.Tests
{
    public class CardScanServiceTests : StoreTests
    {
        /// <summary>
        /// Stores a completed read for Smith with one SkillSight applet and one qualification. The
        /// qualification text is pipe-separated into name, expiry, an empty field and category.
        /// Create runs before the read is returned, so its ids are already filled.
        /// </summary>
        private BRARIVELAppletData StoredWithChildren()
        {
            var read = NewRead("Smith", CardScanStatus.Completed, new ThirdPartyAppletData { AppletName = "SkillSight", Details = "<Courses/>" });
            read.CardQualifications = new List<CardQualification> { new CardQualification { Text = "Scaffolder|05/03/2030||Access" } };
            Service.Create(read);
            return read;
        }

        [Fact]
        public void CreateFillsIdsDefaultsQRInfoAndStampsAudit()
        {
            var read = StoredWithChildren();

            // Create assigns the read's id, its qualification's ID and its applet's Id in place,
            // and fills QRInfo, without the caller setting any of them.
            Assert.NotEqual(Guid.Empty, read.Id);
            Assert.NotEqual(Guid.Empty, read.CardQualifications[0].ID);
            Assert.NotEqual(Guid.Empty, read.ThirdPartyAppletsData[0].Id);
            Assert.NotNull(read.QRInfo);
            var stored = Service.GetById(read.Id);
            Assert.Equal(DateTime.Today, stored.CreatedDate.Date);
            // On a first save, the created and updated stamps match in both time and user.
            Assert.Equal(stored.CreatedDate, stored.UpdatedDate);
            Assert.Equal(stored.CreatedBy, stored.UpdatedBy);
        }

        [Fact]
        public void GetByIdAndQRTextReturnTheReadWithItsChildren()
        {
            var read = StoredWithChildren();

            // Both lookups must return the same read with its children. The test expects the QR
            // text qr-Smith to find the read that NewRead built for Smith.
            foreach (var stored in new[] { Service.GetById(read.Id), Service.GetByQRText("qr-Smith") })
            {
                Assert.Equal("Smith", stored.Surname);
                Assert.Equal(CardScanStatus.Completed, stored.CardScanStatus);
                var qualification = Assert.Single(stored.CardQualifications);
                Assert.Equal(read.CardQualifications[0].ID, qualification.ID);
                Assert.Equal("Scaffolder", qualification.QualName);
                Assert.Equal("Access", qualification.Category);
                // The expiry date read from the text is moved to the last second of its day, so
                // 05/03/2030 becomes 5 March 2030 at 23:59:59.
                Assert.Equal(new DateTime(2030, 3, 5, 23, 59, 59), qualification.ExpiryDate);
                Assert.Equal("<Courses/>", stored.SkillSightData.Details);
            }
            // An unknown id or QR text gives null, not an exception.
            Assert.Null(Service.GetById(Guid.NewGuid()));
            Assert.Null(Service.GetByQRText("unknown"));
        }

        [Fact]
        public void ListsAllByStatusAndByFilterAsFullAndLiteData()
        {
            Service.Create(NewRead("Adams", CardScanStatus.Completed));
            Service.Create(NewRead("Brown", CardScanStatus.Pending));
            Service.Create(NewRead("Clark", CardScanStatus.Completed));

            Assert.Equal(3, Service.GetAll<BRARIVELAppletData>().Count);
            // The type argument picks full or lite rows. The status filter keeps only Brown, the
            // one pending read.
            Assert.Equal(new[] { "Brown" }, Service.GetAllByStatus<BRARIVELAppletDataLite>(CardScanStatus.Pending).Select(r => r.Surname));
            var completed = Service.GetCardScans<BRARIVELAppletDataLite>(FilterBy.None, SortBy.NameDesc, CardScanStatus.Completed);
            Assert.Equal(new[] { "Clark", "Adams" }, completed.Select(r => r.Surname));
            // FilterBy.All together with CardScanStatus.All lifts both limits, so all three reads
            // come back.
            Assert.Equal(3, Service.GetCardScans<BRARIVELAppletData>(FilterBy.All, SortBy.None, CardScanStatus.All).Count);
            // The text CLA matches Clark regardless of case. All three reads are new, so the Week
            // period excludes none of them.
            Assert.Equal("Clark", Service.GetCardScans<BRARIVELAppletData>(FilterBy.Week, SortBy.None, CardScanStatus.All, "CLA").Single().Surname);
        }

        [Fact]
        public void UpdateReplacesTheReadKeepingItsIds()
        {
            var read = StoredWithChildren();
            read.Surname = "Smythe";
            // The new qualification has no ID yet, so Update must add it rather than match it to
            // an existing one.
            read.CardQualifications.Add(new CardQualification { Text = "Rigger" });
            // Update keeps the existing child ids and adds the new qualification without storing a
            // second read, as the single lite row below confirms.
            Service.Update(read);

            var stored = Service.GetById(read.Id);
            Assert.Equal("Smythe", stored.Surname);
            Assert.Equal(2, stored.CardQualifications.Count);
            Assert.Contains(stored.CardQualifications, q => q.ID == read.CardQualifications[0].ID);
            Assert.Equal(read.ThirdPartyAppletsData[0].Id, stored.ThirdPartyAppletsData.Single().Id);
            Assert.Single(Service.GetAll<BRARIVELAppletDataLite>());
        }

        [Fact]
        public void StatusViewedAndAppletUpdatesChangeOnlyTheirFields()
        {
            var read = StoredWithChildren();
            var created = Service.GetById(read.Id).CreatedDate;

            // The rejected message is stored together with the status. The three calls each change
            // only their own fields, while CreatedDate stays the same and UpdatedDate moves later.
            Service.UpdateCardScanStatus(read.Id, CardScanStatus.Rejected, "Card expired");
            Service.MarkCardScanAsViewed(read.Id);
            Service.UpdateThirdPartyApplet(new ThirdPartyAppletData { Id = read.ThirdPartyAppletsData[0].Id, AppletName = "Renamed", Details = "<Courses><Course/></Courses>" });

            var stored = Service.GetById(read.Id);
            Assert.True(stored.Rejected);
            Assert.Equal("Card expired", stored.RejectedMessage);
            Assert.True(stored.Viewed);
            Assert.Equal("<Courses><Course/></Courses>", stored.SkillSightData.Details);
            Assert.Equal(created, stored.CreatedDate);
            Assert.True(stored.UpdatedDate > created);

            // Marking a read that is already viewed writes nothing, so its update time stays.
            Service.MarkCardScanAsViewed(read.Id);
            Assert.Equal(stored.UpdatedDate, Service.GetById(read.Id).UpdatedDate);
        }

        [Fact]
        public void DeleteRemovesOneAndDeleteAllRemovesEvery()
        {
            var keep = StoredWithChildren();
            var gone = NewRead("Jones", CardScanStatus.Pending);
            Service.Create(gone);

            // Deleting by id removes only that read. DeleteAll then leaves no rows, whatever their
            // status.
            Service.Delete(gone.Id);
            Assert.Null(Service.GetById(gone.Id));
            Assert.NotNull(Service.GetById(keep.Id));

            Service.DeleteAll();
            Assert.Empty(Service.GetAll<BRARIVELAppletDataLite>());
        }

        [Fact]
        public void PurgeByAgeRemovesReadsOlderThanThePeriodAndKeepsToday()
        {
            // Reads aged 0, 6, 8 and 40 days. Age moves each one back after Create, because Create
            // stamps the creation time itself.
            var reads = new[] { 0, 6, 8, 40 }.Select(days =>
            {
                var read = NewRead("Aged" + days, CardScanStatus.Completed);
                Service.Create(read);
                Age(read, days);
                return read;
            }).ToList();

            // Week is 7 days, so the reads aged 8 and 40 are purged and those aged 0 and 6 remain.
            Service.PurgeByAge(RetentionOption.Period.Week);

            Assert.Equal(new[] { "Aged0", "Aged6" }, Service.GetCardScans<BRARIVELAppletDataLite>(FilterBy.All, SortBy.NameAsc, CardScanStatus.All).Select(r => r.Surname));
        }

        [Fact]
        public void DashboardStatsCountRejectedPendingAndUnviewedSuccessful()
        {
            // Failed is the same status as Rejected, so this read counts as rejected.
            Service.Create(NewRead("Rejected", CardScanStatus.Failed));
            Service.Create(NewRead("Pending1", CardScanStatus.Pending));
            Service.Create(NewRead("Pending2", CardScanStatus.Pending));
            var viewed = NewRead("Viewed", CardScanStatus.Successful);
            Service.Create(viewed);
            Service.Create(NewRead("NewOne", CardScanStatus.Success));
            Service.Create(NewRead("Done", CardScanStatus.Completed));
            // The two successful reads use the two aliases; marking Viewed leaves NewOne as the
            // only new successful read. Done is Completed and counts in none of the counts.
            Service.MarkCardScanAsViewed(viewed.Id);

            var stats = Service.GetDashboardStats();

            Assert.Equal(1, stats.NoOfRejected);
            Assert.Equal(2, stats.NoOfPending);
            Assert.Equal(1, stats.NoOfNewSuccessful);
        }

        [Fact]
        public void FilterPeriodsCountBackFromMidnight()
        {
            foreach (var days in new[] { 0, 2, 5, 20, 40 })
            {
                var read = NewRead("Aged" + days, CardScanStatus.Completed);
                Service.Create(read);
                Age(read, days);
            }
            // The Completed status argument below leaves this pending read out of every list.
            Service.Create(NewRead("Pending", CardScanStatus.Pending));

            Func<FilterBy, IEnumerable<string>> names = filter => Service.GetCardScans<BRARIVELAppletDataLite>(filter, SortBy.DateDesc, CardScanStatus.Completed).Select(r => r.Surname);
            // With DateDesc the newest read comes first. Last3Days keeps ages 0 and 2, Week adds
            // 5, Month adds 20, and All adds 40.
            Assert.Equal(new[] { "Aged0", "Aged2" }, names(FilterBy.Last3Days));
            Assert.Equal(new[] { "Aged0", "Aged2", "Aged5" }, names(FilterBy.Week));
            Assert.Equal(new[] { "Aged0", "Aged2", "Aged5", "Aged20" }, names(FilterBy.Month));
            Assert.Equal(new[] { "Aged0", "Aged2", "Aged5", "Aged20", "Aged40" }, names(FilterBy.All));
            Assert.Equal(new[] { "Aged0" }, names(FilterBy.Name));
        }

        [Theory]
        [InlineData(SortBy.NameAsc, "Adams,Brown,Clark")]
        [InlineData(SortBy.NameDesc, "Clark,Brown,Adams")]
        [InlineData(SortBy.ExpiryDateAsc, "Brown,Clark,Adams")]
        [InlineData(SortBy.ExpiryDateDesc, "Adams,Clark,Brown")]
        [InlineData(SortBy.DateAsc, "Clark,Adams,Brown")]
        [InlineData(SortBy.DateDesc, "Brown,Adams,Clark")]
        public void SortOrdersByTheChosenField(SortBy sortBy, string expected)
        {
            // The ages follow enumeration order. With the pairs in the order written, Clark is 3
            // days old, Adams 2 and Brown 1, which gives the DateAsc order Clark, Adams, Brown.
            var expiries = new Dictionary<string, int> { { "Clark", 2 }, { "Adams", 3 }, { "Brown", 1 } };
            var age = 3;
            foreach (var pair in expiries)
            {
                var read = NewRead(pair.Key, CardScanStatus.Completed);
                // The expiries are Brown in 1 year, Clark in 2 and Adams in 3, which gives the
                // ExpiryDateAsc order Brown, Clark, Adams.
                read.ExpiryDate = DateTime.Today.AddYears(pair.Value);
                Service.Create(read);
                Age(read, age--);
            }

            Assert.Equal(expected, string.Join(",", Service.GetCardScans<BRARIVELAppletDataLite>(FilterBy.All, sortBy, CardScanStatus.All).Select(r => r.Surname)));
        }

        [Fact]
        public void SearchTextIsLowerCasedAndMatchesAcrossTheNameFields()
        {
            Service.Create(NewRead("Smith", CardScanStatus.Completed));
            Service.Create(NewRead("Jones", CardScanStatus.Completed));

            // The text " SM ITH" finds Smith, so case is ignored and spaces are dropped. The text
            // "mr s smith" also finds Smith, so the match runs across the name fields joined
            // together. The text "reg-jones" is expected to find Jones through a field beyond the
            // surname.
            Assert.Equal("Smith", Service.GetCardScans<BRARIVELAppletDataLite>(FilterBy.All, SortBy.None, CardScanStatus.Completed, " SM ITH").Single().Surname);
            Assert.Equal("Jones", Service.GetCardScans<BRARIVELAppletDataLite>(FilterBy.All, SortBy.None, CardScanStatus.Completed, "reg-jones").Single().Surname);
            Assert.Equal("Smith", Service.GetCardScans<BRARIVELAppletDataLite>(FilterBy.All, SortBy.None, CardScanStatus.Completed, "mr s smith").Single().Surname);
        }
    }
}
