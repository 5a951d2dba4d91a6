/*
 * Parses one qualification from pipe-separated text into a name, an end-of-day expiry, a JSON list
 * of attachments sorted by file name, and an optional category. All of these are filled in as a
 * side effect of setting Text. Expiry is exposed as a formatted string and as an Expired flag.
 * CompareTo orders qualifications by category, with uncategorised ones first, then by name.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;

namespace WindowsClientBRARIVEL.Model
{
    public class CardQualification : IComparable
    {
        private string _text;
        private string _qualName = string.Empty;
        private List<QualificationAttachment> _qualificationAttachments;
        private Guid _id;
        private DateTime? _expiryDate;
        private string _category;
        private string _displayCategory;

        public CardQualification() { }

        #region Properties

        public Guid ID { get => _id; set => _id = value; }

        /// <summary>
        /// The getter HTML-decodes the stored text, but SplitText reads the raw value, so QualName
        /// keeps any encoded entities.
        /// </summary>
        public string Text { get => WebUtility.HtmlDecode(_text); set { _text = value; SplitText(); } }

        private void SplitText()
        {
            // Fields are only ever set here, never cleared, so new text without an expiry,
            // attachments or category leaves the earlier values in place.
            if (!string.IsNullOrEmpty(_text) && _text.Contains("|"))
            {
                try
                {
                    // Expected layout is name|date|attachments JSON|category; with only two parts,
                    // the attachment and category steps are skipped.
                    var splitText = _text.Split('|');
                    SetQualName(splitText[0]);

                    if (!string.IsNullOrWhiteSpace(splitText[1]))
                    {
                        try
                        {
                            var culture = new CultureInfo("en-GB");
                            // The date is read day-first under en-GB and moved to 23:59:59 of that
                            // day; an unparseable date is ignored and leaves ExpiryDate unchanged.
                            SetExpiryDate(DateTime.Parse(splitText[1], culture).Date + new TimeSpan(23, 59, 59));
                        }
                        catch (Exception)
                        { }
                    }
                    if (splitText.Length >= 3)
                    {
                        // Invalid JSON throws to the outer catch, which skips the category step
                        // but keeps the name and expiry already set.
                        _qualificationAttachments = JsonConvert.DeserializeObject<List<QualificationAttachment>>(splitText[2]);

                        _qualificationAttachments = _qualificationAttachments?.OrderBy(n => n.Filename).ToList();
                    }
                    if (splitText.Length >= 4 && !string.IsNullOrWhiteSpace(splitText[3]))
                        Category = splitText[3];
                }
                catch (Exception)
                { }
            }
            else
            {
                // Text without a pipe becomes the whole name, and a null value makes QualName
                // null.
                SetQualName(_text);
            }
        }

        public string QualName { get => _qualName; }

        private void SetQualName(string value)
        {
            _qualName = value;
        }

        public DateTime? ExpiryDate { get => _expiryDate; }

        private void SetExpiryDate(DateTime? value)
        {
            _expiryDate = value;
        }

        public string Category { get => _category; set => _category = value; }
        public string DisplayCategory { get => _displayCategory; set => _displayCategory = value; }
        public List<QualificationAttachment> QualificationAttachments { get => _qualificationAttachments; }

        public string ExpiryStr
        {
            get
            {
                if (!ExpiryDate.HasValue)
                    return string.Empty;

                return string.Format("Expiry Date: {0:dd/MM/yyyy}", ExpiryDate.Value);
            }
        }
        /// <summary>
        /// Adds 23:59:59 to the date part, so a qualification counts as expired only once the local
        /// clock passes the end of its expiry day.
        /// </summary>
        public bool Expired { get => ExpiryDate.HasValue && ExpiryDate.Value.Date.Add(new TimeSpan(23, 59, 59)) < DateTime.Now; }

        #endregion Properties

        /// <summary>
        /// obj must be a non-null CardQualification, since the cast and the Category access throw
        /// otherwise. A null Category sorts before any set one, and names break ties using the
        /// current culture's string order.
        /// </summary>
        public int CompareTo(object obj)
        {
            var qObj = (CardQualification)obj;

            if (this.Category == null)
            {
                if (qObj.Category != null)
                    return -1;
                return this.QualName.CompareTo(qObj.QualName);
            }
            else
            {
                if (qObj.Category == null)
                    return 1;
                if (this.Category != qObj.Category)
                    return this.Category.CompareTo(qObj.Category);

                return this.QualName.CompareTo(qObj.QualName);
            }
        }
    }
}
