/*
 * One competence of a card scan, with optional expiry; DBCardScanId and DBCardScan tie it to its
 * owning scan.
 */
using System;

namespace WindowsClientBRARIVEL.Data.Model {
    public class DBCompetence : AuditableEntity<Guid> {
        #region Properties

        public string Text { get; set; }
        public DateTime? ExpiryDate { get; set; }
        public Guid DBCardScanId { get; set; }

        public virtual DBCardScan DBCardScan { get; set; }

        #endregion
    }
}
