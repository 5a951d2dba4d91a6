/*
 * Exercises the models filled by card reads. CardQualification parses its pipe-separated Text into
 * name, expiry, attachments and category, and orders itself for sorting. BRARIVELAppletData
 * derives its display name, read type text, third-party applet lookups and custom fields JSON from
 * its other properties. Each test sets an input and checks the derived values, including what
 * survives when part of the input fails to parse.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RPL.SmartcardSDK.Models;
using WindowsClientBRARIVEL.Model;
using Xunit;

namespace WindowsClientBRARIVEL.Tests
{
    public class ModelTests
    {
        [Fact]
        public void QualificationTextSplitsIntoNameExpiryAttachmentsAndCategory()
        {
            // The fields are name, expiry written day first, a JSON array of attachments, and
            // category, so 05/03/2025 is 5 March.
            var q = new CardQualification { Text = "Scaffolder|05/03/2025|[{\"Filename\":\"b.pdf\"},{\"Filename\":\"a.pdf\"}]|Access" };

            Assert.Equal("Scaffolder", q.QualName);
            // The expiry is the last second of its day, so the qualification stays valid through
            // that whole date.
            Assert.Equal(new DateTime(2025, 3, 5, 23, 59, 59), q.ExpiryDate);
            // Attachments come back sorted by Filename, not in their JSON order.
            Assert.Equal(new[] { "a.pdf", "b.pdf" }, q.QualificationAttachments.Select(a => a.Filename));
            Assert.Equal("Access", q.Category);
            Assert.Equal("Expiry Date: 05/03/2025", q.ExpiryStr);
            // Expired compares the expiry with the current time, so this holds for any run after 5
            // March 2025.
            Assert.True(q.Expired);
        }

        [Fact]
        public void QualificationTextWithoutPipeBadDateOrBadJsonKeepsWhatParsed()
        {
            // Text without a pipe becomes the whole name as given, while Text reads back with the
            // entity decoded.
            var plain = new CardQualification { Text = "Banksman &amp; Slinger" };
            Assert.Equal("Banksman &amp; Slinger", plain.QualName);
            Assert.Equal("Banksman & Slinger", plain.Text);
            Assert.Null(plain.ExpiryDate);
            Assert.Equal(string.Empty, plain.ExpiryStr);

            // Month 31 fails to parse, so the expiry stays null, yet the name and the category are
            // still kept.
            var badDate = new CardQualification { Text = "Rigger|31/31/2030|[]|Lifting" };
            Assert.Equal("Rigger", badDate.QualName);
            Assert.Null(badDate.ExpiryDate);
            Assert.Equal("Lifting", badDate.Category);

            // Unreadable attachment JSON leaves the category null but keeps the name and the date,
            // 1 February 2030.
            var badJson = new CardQualification { Text = "Rigger|01/02/2030|not json|Lifting" };
            Assert.Equal("Rigger", badJson.QualName);
            Assert.Equal(new DateTime(2030, 2, 1, 23, 59, 59), badJson.ExpiryDate);
            Assert.False(badJson.Expired);
            Assert.Null(badJson.Category);
        }

        [Fact]
        public void QualificationsOrderUncategorisedFirstThenByCategoryThenName()
        {
            var list = new List<CardQualification>
            {
                new CardQualification { Text = "B|||Lifting" },
                new CardQualification { Text = "Z" },
                new CardQualification { Text = "A|||Lifting" },
                new CardQualification { Text = "C|||Access" },
                new CardQualification { Text = "Y" },
            };
            list.Sort();

            // Items without a category, Y and Z, sort first; the rest are ordered by category,
            // Access before Lifting, then by name within a category.
            Assert.Equal(new[] { "Y", "Z", "C", "A", "B" }, list.Select(q => q.QualName));
        }

        [Fact]
        public void AppletDataFullNameDependsOnStatus()
        {
            // FullName joins title, initial and surname only on a successful scan; a failed read
            // gives an empty name unless QR info supplies one.
            var read = new BRARIVELAppletData { Title = "Mr", Initial = "J", Surname = "Smith", CardScanStatus = CardScanStatus.Success };
            Assert.Equal("Mr J Smith", read.FullName);
            Assert.True(read.Successful);

            read.CardScanStatus = CardScanStatus.Failed;
            Assert.Equal(string.Empty, read.FullName);
            Assert.True(read.Rejected);

            read.QRInfo = new QRCodeMemberInfo { FullName = "John Smith" };
            Assert.Equal("John Smith", read.FullName);
        }

        [Fact]
        public void AppletDataDescribesItsReadTypeAndFindsItsApplets()
        {
            var read = new BRARIVELAppletData { CardReadType = CardReadType.QR };
            Assert.Equal("Read from a Virtual app", read.CardReadTypeDescription);
            Assert.True(read.IsVirtualRead);
            read.CardReadType = CardReadType.SEARCH;
            Assert.Equal("Card Search", read.CardReadTypeDescription);
            read.CardReadType = CardReadType.NFC;
            Assert.Equal("Read from a Physical Card", read.CardReadTypeDescription);

            // The SkillSight lookup finds SKILLSIGHT here and SkillSight elsewhere, so case is
            // ignored, and it returns the same object held in the list.
            Assert.Null(read.SkillSightData);
            Assert.False(read.HasCourseSight);
            var skillSight = new ThirdPartyAppletData { AppletName = "SKILLSIGHT" };
            read.ThirdPartyAppletsData = new List<ThirdPartyAppletData> { new ThirdPartyAppletData { AppletName = "Other" }, skillSight };
            Assert.Same(skillSight, read.SkillSightData);
            Assert.True(read.HasSkillSight);
            Assert.Null(read.CourseSightData);
        }

        [Fact]
        public void AppletDataCustomFieldsRoundTripThroughJson()
        {
            // CustomDataFieldsJson is serialised from the dictionary; a null dictionary gives the
            // text null, and JSON that fails to parse leaves the dictionary null instead of
            // throwing.
            var read = new BRARIVELAppletData { CustomDataFields = new Dictionary<string, string> { { "Site", "North" } } };
            Assert.Equal("{\"Site\":\"North\"}", read.CustomDataFieldsJson);
            Assert.Equal("North", read.CustomDataFields["Site"]);

            read.CustomDataFields = null;
            Assert.Equal("null", read.CustomDataFieldsJson);
            Assert.Null(read.CustomDataFields);

            read.CustomDataFieldsJson = "{broken";
            Assert.Null(read.CustomDataFields);
        }
    }
}
