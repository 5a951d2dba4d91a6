/*
 * Stored record of one card scan, keyed by Guid and carrying the inherited audit fields. It keeps
 * holder details, images, status and sync flags, and owns child competence and third-party applet
 * rows that point back to it through their DBCardScanId keys.
 */
using RPL.SmartcardSDK.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using WindowsClientBRARIVEL.Model;

namespace WindowsClientBRARIVEL.Data.Model {
    public class DBCardScan : AuditableEntity<Guid> {

        #region Properties
        /// <summary>
        /// Public field rather than a property, unlike every other member here; this class neither
        /// reads nor writes it.
        /// </summary>
        public Dictionary<string, string> RenderData;

        /// <summary>
        /// Forced to a SQL Server image column; MaxLength without a length removes any size cap.
        /// </summary>
        [Column(TypeName = "image")]
        [MaxLength]
        public byte[] PhotoBytes { get; set; }

        public byte[] ThumbnailBytes { get; set; }

        public string SchemeId { get; set; }
        public string SerialNumber { get; set; }
        public string RegNo { get; set; }
        public string Title { get; set; }
        public string Initial { get; set; }
        public string Surname { get; set; }
        public string Firstname { get; set; }
        /// <summary>
        /// Expiry is kept twice, as text and as a nullable date, so a scan can be saved even when
        /// no date is set.
        /// </summary>
        public string ExpiryDateStr { get; set; }
        public DateTime? ExpiryDate { get; set; }
        public string CancelledDateStr { get; set; }
        public string SuspendedDateStr { get; set; }
        public string Colour { get; set; }
        public string Scheme { get; set; }
        public string Type { get; set; }
        public string IssuedBy { get; set; }
        public string Foil { get; set; }
        public string Top { get; set; }
        public string Bottom { get; set; }
        public string PrintDateStr { get; set; }
        public DateTime? PrintDate { get; set; }
        public string AppletName { get; set; }
        public string LogoID { get; set; }
        public string Env { get; set; }
        public virtual ICollection<DBThirdPartyAppletData> ThirdPartyAppletsData { get; set; }
        public string CustomDataFieldsJson { get; set; }
        public virtual ICollection<DBCompetence> Competences { get; set; }
        public string[] Tests { get; set; }
        public CardScanStatus CardScanStatus { get; set; }
        public string RejectedMessage { get; set; }
        public bool Viewed { get; set; }
        public string QRText { get; set; }
        public QRCodeMemberInfo QRInfo { get; set; }
        public DateTime SwipeDateTime { get; set; }
        /// <summary>
        /// Nullable, unlike SwipeDateTime, which falls back to DateTime.MinValue when unset.
        /// </summary>
        public DateTime? OfflineUpdatedSwipeDateTime { get; set; }
        public CardReadType CardReadType { get; set; }
        public bool SyncAttempted { get; set; }
        public bool OfflineRead { get; set; }

        /// <summary>
        /// MaxLength alone makes the render bytes unbounded; unlike PhotoBytes, no column type is
        /// forced.
        /// </summary>
        [MaxLength]
        public byte[] FrontCardRenderBytes { get; set; }

        [MaxLength]
        public byte[] BackCardRenderBytes { get; set; }

        #endregion
    }
}
