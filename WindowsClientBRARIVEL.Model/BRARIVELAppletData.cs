/*
 * Holds one card swipe record: raw card render, photo and thumbnail bytes, the holder and card
 * fields read from the card, audit columns, qualifications, third-party applet entries and custom
 * data kept as JSON. Most members are plain get/set pairs over private fields. The rest are
 * read-only values computed on each get from those fields: images decoded from the byte arrays, a
 * display name chosen by scan status, icon paths and text picked by read type, and status flags.
 * Nothing is cached, so every derived value follows the latest field assignment.
 */
using Newtonsoft.Json;
using RPL.SmartCard.Utils;
using RPL.SmartcardSDK.Models;
using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace WindowsClientBRARIVEL.Model
{
    public class BRARIVELAppletData
    {
        public Dictionary<string, string> RenderData;

        #region Variables

        //Render
        private string _schemeId;
        /// <summary>
        /// Only these byte arrays are stored; Thumbnail and Photo decode them again on every read.
        /// </summary>
        private byte[] _frontCardRenderBytes, _backCardRenderBytes, _photoBytes, _thumbnailBytes;

        //Swipe Audit
        private string _serialNumber, _regNo, _title, _initial, _surname, _firstname;
        /// <summary>
        /// The string and parsed forms of the expiry date are separate fields, and nothing here
        /// keeps them in step; the same holds for the print date pair below.
        /// </summary>
        private string _expiryDateStr;
        private DateTime? _expiryDate;
        private string _cancelledDateStr, _suspendedDateStr, _colour, _scheme, _type, _issuedBy, _foil, _top, _bottom, _printDateStr;
        private DateTime? _cardPrintDate;
        private string _appletName, _logoID;
        private Guid _id;
        private DateTime _createdDate;
        private string _createdBy;
        private DateTime _updatedDate;
        private string _updatedBy;
        private string _env;
        private List<CardQualification> _cardQualifications;
        private List<ThirdPartyAppletData> _thirdPartyAppletData;
        /// <summary>
        /// Custom data is stored only as JSON text; CustomDataFields serialises into this field and
        /// parses out of it.
        /// </summary>
        private string _customDataJson;
        private List<string> _testResults;
        private CardScanStatus _cardScanStatus;
        private string _rejectedMessage;
        private bool _viewed;
        private string _qrText;
        private QRCodeMemberInfo _qrInfo;
        private DateTime _swipeDateTime;
        private DateTime? _offlineUpdatedSwipeDateTime;
        private CardReadType _cardReadType;
        /// <summary>
        /// OfflineRead alone decides SyncSuccess; SyncAttempted is stored but feeds no derived
        /// property here.
        /// </summary>
        private bool _syncAttempted, _offlineRead;

        #endregion Variables

        #region Properties

        public byte[] FrontCardRenderBytes { get => _frontCardRenderBytes; set => _frontCardRenderBytes = value; }
        public byte[] BackCardRenderBytes { get => _backCardRenderBytes; set => _backCardRenderBytes = value; }
        public byte[] PhotoBytes { get => _photoBytes; set => _photoBytes = value; }
        public byte[] ThumbnailBytes { get => _thumbnailBytes; set => _thumbnailBytes = value; }

        /// <summary>
        /// Assigning Thumbnail or Photo does nothing. Set ThumbnailBytes or PhotoBytes to change
        /// the image, which ImageUtils.ByteToImage rebuilds on each get.
        /// </summary>
        public ImageSource Thumbnail { get => ImageUtils.ByteToImage(ThumbnailBytes); set { } }
        public ImageSource Photo { get => ImageUtils.ByteToImage(PhotoBytes); set { } }
        public string SchemeId { get => _schemeId; set => _schemeId = value; }
        public string SerialNumber { get => _serialNumber; set => _serialNumber = value; }
        public string RegNo { get => _regNo; set => _regNo = value; }
        public string Title { get => _title; set => _title = value; }
        public string Initial { get => _initial; set => _initial = value; }
        public string Surname { get => _surname; set => _surname = value; }
        public string Firstname { get => _firstname; set => _firstname = value; }
        public string ExpiryDateStr { get => _expiryDateStr; set => _expiryDateStr = value; }
        public DateTime? ExpiryDate { get => _expiryDate; set => _expiryDate = value; }
        public string CancelledDateStr { get => _cancelledDateStr; set => _cancelledDateStr = value; }
        public string SuspendedDateStr { get => _suspendedDateStr; set => _suspendedDateStr = value; }
        public string Colour { get => _colour; set => _colour = value; }
        public string Scheme { get => _scheme; set => _scheme = value; }
        public string Type { get => _type; set => _type = value; }
        public string IssuedBy { get => _issuedBy; set => _issuedBy = value; }
        public string Foil { get => _foil; set => _foil = value; }
        public string Top { get => _top; set => _top = value; }
        public string Bottom { get => _bottom; set => _bottom = value; }
        public string PrintDateStr { get => _printDateStr; set => _printDateStr = value; }
        public DateTime? PrintDate { get => _cardPrintDate; set => _cardPrintDate = value; }
        public string AppletName { get => _appletName; set => _appletName = value; }
        public string LogoID { get => _logoID; set => _logoID = value; }
        public Guid Id { get => _id; set => _id = value; }
        public DateTime CreatedDate { get => _createdDate; set => _createdDate = value; }
        public string CreatedBy { get => _createdBy; set => _createdBy = value; }
        public DateTime UpdatedDate { get => _updatedDate; set => _updatedDate = value; }
        public string UpdatedBy { get => _updatedBy; set => _updatedBy = value; }
        public string Env { get => _env; set => _env = value; }
        public List<CardQualification> CardQualifications { get => _cardQualifications; set => _cardQualifications = value; }
        public List<ThirdPartyAppletData> ThirdPartyAppletsData { get => _thirdPartyAppletData; set => _thirdPartyAppletData = value; }

        public Dictionary<string, string> CustomDataFields
        {
            // Returns a new dictionary on every get, so edits to the returned object are not kept
            // unless it is assigned back through the setter.
            get
            {
                try
                {
                    // The setter writes the literal text null for a null dictionary, so that text
                    // is read back as null rather than parsed; malformed JSON is swallowed by the
                    // catch and also yields null.
                    if (CustomDataFieldsJson != null && !CustomDataFieldsJson.Equals("null"))
                        return JsonConvert.DeserializeObject<Dictionary<string, string>>(CustomDataFieldsJson);
                }
                catch (Exception)
                {
                }

                return null;
            }

            set => CustomDataFieldsJson = JsonConvert.SerializeObject(value);
        }

        public string CustomDataFieldsJson { get => _customDataJson; set => _customDataJson = value; }
        public List<string> Tests { get => _testResults; set => _testResults = value; }
        public CardScanStatus CardScanStatus { get => _cardScanStatus; set => _cardScanStatus = value; }
        public string RejectedMessage { get => _rejectedMessage; set => _rejectedMessage = value; }
        public bool Viewed { get => _viewed; set => _viewed = value; }
        public string QRText { get => _qrText; set => _qrText = value; }
        public QRCodeMemberInfo QRInfo { get => _qrInfo; set => _qrInfo = value; }
        public DateTime SwipeDateTime { get => _swipeDateTime; set => _swipeDateTime = value; }
        /// <summary>
        /// SpecifyKind relabels the stored value as UTC without shifting it, so SwipeDateTime is
        /// taken to hold UTC whatever its Kind; SwipeDateTimeLocal then converts that to the
        /// machine's time zone.
        /// </summary>
        public DateTime SwipeDateTimeUTC { get => DateTime.SpecifyKind(SwipeDateTime, DateTimeKind.Utc); }
        public DateTime SwipeDateTimeLocal { get => SwipeDateTimeUTC.ToLocalTime(); }
        public DateTime? OfflineUpdatedSwipeDateTime { get => _offlineUpdatedSwipeDateTime; set => _offlineUpdatedSwipeDateTime = value; }
        /// <summary>
        /// Unlike SwipeDateTimeLocal, this calls ToLocalTime on the value as stored, so a
        /// Local-kind value comes back unchanged and an Unspecified one is treated as UTC; null
        /// stays null.
        /// </summary>
        public DateTime? OfflineUpdatedSwipeDateTimeLocal { get => OfflineUpdatedSwipeDateTime?.ToLocalTime(); }
        /// <summary>
        /// Only a Successful scan uses the card's own fields, joined with single spaces: Title Mr,
        /// Initial A and Surname B give Mr A B. Any other status falls back to the QR member's
        /// name, or to an empty string when QRInfo is null.
        /// </summary>
        public string FullName { get => CardScanStatus.Equals(CardScanStatus.Successful) ? Title + " " + Initial + " " + Surname : QRInfo != null ? QRInfo.FullName : string.Empty; }
        public CardReadType CardReadType { get => _cardReadType; set => _cardReadType = value; }

        public string CardReadTypeImageSource
        {
            get
            {
                // QR and SEARCH have their own icons; NFC and any other value share the
                // offline-device icon.
                switch (CardReadType)
                {
                    case CardReadType.QR:
                        return "../Assets/Images/Icons/ic_online_device_white.png";

                    case CardReadType.SEARCH:
                        return "../Assets/Images/Icons/ic_search_white.png";

                    case CardReadType.NFC:
                    default:
                        return "../Assets/Images/Icons/ic_offline_device_white.png";
                }
            }
        }

        public string CardReadTypeDescription
        {
            get
            {
                // Same grouping as CardReadTypeImageSource: anything that is not QR or SEARCH is
                // described as a physical card read.
                switch (CardReadType)
                {
                    case CardReadType.QR:
                        return "Read from a Virtual app";

                    case CardReadType.SEARCH:
                        return "Card Search";

                    case CardReadType.NFC:
                    default:
                        return "Read from a Physical Card";
                }
            }
        }

        public bool IsVirtualRead { get => CardReadType.Equals(CardReadType.QR); }

        /// <summary>
        /// Scans the list on each get and returns the first entry whose AppletName, lower-cased,
        /// equals skillsight, so the match ignores case; HasSkillSight repeats this scan.
        /// </summary>
        public ThirdPartyAppletData SkillSightData
        {
            get
            {
                if (ThirdPartyAppletsData != null)
                    foreach (var app in ThirdPartyAppletsData)
                        if (app.AppletName.ToLower().Equals("skillsight"))
                            return app;
                return null;
            }
        }

        /// <summary>
        /// Same first-match, case-ignoring lookup as SkillSightData, for the coursesight applet
        /// name.
        /// </summary>
        public ThirdPartyAppletData CourseSightData
        {
            get
            {
                if (ThirdPartyAppletsData != null)
                    foreach (var app in ThirdPartyAppletsData)
                        if (app.AppletName.ToLower().Equals("coursesight"))
                            return app;
                return null;
            }
        }

        public bool HasSkillSight { get => SkillSightData != null; }
        public bool HasCourseSight { get => CourseSightData != null; }
        /// <summary>
        /// An empty list counts as having no qualifications, the same as null.
        /// </summary>
        public bool HasQualifications { get => CardQualifications != null && CardQualifications.Count > 0; }

        public bool SyncAttempted { get => _syncAttempted; set => _syncAttempted = value; }
        /// <summary>
        /// True whenever OfflineRead is false, including before any sync has been attempted.
        /// </summary>
        public bool SyncSuccess { get => !OfflineRead; }
        public bool OfflineRead { get => _offlineRead; set => _offlineRead = value; }

        /// <summary>
        /// These three flags each test CardScanStatus against one value, so at most one of them is
        /// true.
        /// </summary>
        public bool Rejected { get => CardScanStatus.Equals(CardScanStatus.Rejected); }
        public bool Pending { get => CardScanStatus.Equals(CardScanStatus.Pending); }
        public bool Successful { get => CardScanStatus.Equals(CardScanStatus.Successful); }

        #endregion Properties
    }
}
