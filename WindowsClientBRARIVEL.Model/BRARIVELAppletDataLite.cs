/*
 * Holds a reduced swipe record: photo bytes, holder name fields, scan status, QR data, swipe
 * times, read type and sync flags. It has no render images, audit columns, qualifications,
 * third-party data or custom fields. Its derived properties repeat those of BRARIVELAppletData
 * line for line, computing the photo, display name, local times, read-type icon and text, and
 * status flags on each get. A change to these rules in one class must be made in the other to keep
 * the two alike.
 */
using RPL.SmartCard.Utils;
using RPL.SmartcardSDK.Models;
using System;
using System.Windows.Media;

namespace WindowsClientBRARIVEL.Model
{
    public class BRARIVELAppletDataLite
    {
        #region Variables

        //Render
        private string _schemeId;
        private byte[] _photoBytes;

        private string _regNo, _title, _initial, _surname, _firstname;
        private Guid _id;
        private CardScanStatus _cardScanStatus;
        private string _rejectedMessage;
        private string _qrText;
        private QRCodeMemberInfo _qrInfo;
        private DateTime _swipeDateTime;
        private DateTime? _offlineUpdatedSwipeDateTime;
        private CardReadType _cardReadType;
        private bool _syncAttempted, _offlineRead;

        #endregion Variables

        #region Properties

        public string SchemeId { get => _schemeId; set => _schemeId = value; }
        public byte[] PhotoBytes { get => _photoBytes; set => _photoBytes = value; }
        /// <summary>
        /// Setting Photo is ignored; only PhotoBytes changes the image, which is decoded afresh on
        /// each read.
        /// </summary>
        public ImageSource Photo { get => ImageUtils.ByteToImage(PhotoBytes); set { } }
        public string RegNo { get => _regNo; set => _regNo = value; }
        public string Title { get => _title; set => _title = value; }
        public string Initial { get => _initial; set => _initial = value; }
        public string Surname { get => _surname; set => _surname = value; }
        public string Firstname { get => _firstname; set => _firstname = value; }
        public Guid Id { get => _id; set => _id = value; }
        public CardScanStatus CardScanStatus { get => _cardScanStatus; set => _cardScanStatus = value; }
        public string RejectedMessage { get => _rejectedMessage; set => _rejectedMessage = value; }
        public string QRText { get => _qrText; set => _qrText = value; }
        public QRCodeMemberInfo QRInfo { get => _qrInfo; set => _qrInfo = value; }
        public DateTime SwipeDateTime { get => _swipeDateTime; set => _swipeDateTime = value; }
        /// <summary>
        /// Treats the stored swipe time as UTC by relabelling it, not converting it, before the
        /// local conversion below.
        /// </summary>
        public DateTime SwipeDateTimeUTC { get => DateTime.SpecifyKind(SwipeDateTime, DateTimeKind.Utc); }
        public DateTime SwipeDateTimeLocal { get => SwipeDateTimeUTC.ToLocalTime(); }
        public DateTime? OfflineUpdatedSwipeDateTime { get => _offlineUpdatedSwipeDateTime; set => _offlineUpdatedSwipeDateTime = value; }
        /// <summary>
        /// ToLocalTime assumes UTC for an Unspecified value and returns a Local one unchanged.
        /// </summary>
        public DateTime? OfflineUpdatedSwipeDateTimeLocal { get => OfflineUpdatedSwipeDateTime?.ToLocalTime(); }
        /// <summary>
        /// Card fields are used only for a Successful scan; otherwise this gives the QR member's
        /// name, or an empty string when there is no QRInfo.
        /// </summary>
        public string FullName { get => CardScanStatus.Equals(CardScanStatus.Successful) ? Title + " " + Initial + " " + Surname : QRInfo != null ? QRInfo.FullName : string.Empty; }
        public CardReadType CardReadType { get => _cardReadType; set => _cardReadType = value; }

        public string CardReadTypeImageSource
        {
            get
            {
                // NFC and any unlisted read type fall through to the offline-device icon.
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

        public bool SyncAttempted { get => _syncAttempted; set => _syncAttempted = value; }
        /// <summary>
        /// Derived only from OfflineRead; SyncAttempted plays no part.
        /// </summary>
        public bool SyncSuccess { get => !OfflineRead; }
        public bool OfflineRead { get => _offlineRead; set => _offlineRead = value; }

        /// <summary>
        /// Each flag compares against a single status, so no two can be true together.
        /// </summary>
        public bool Rejected { get => CardScanStatus.Equals(CardScanStatus.Rejected); }
        public bool Pending { get => CardScanStatus.Equals(CardScanStatus.Pending); }
        public bool Successful { get => CardScanStatus.Equals(CardScanStatus.Successful); }

        #endregion Properties
    }
}
