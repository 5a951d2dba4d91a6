/*
 * Holds one third-party applet's data for a card scan, linked to that scan by DBCardScanId.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace WindowsClientBRARIVEL.Data.Model {
    public class DBThirdPartyAppletData : AuditableEntity<Guid> {
        public string AppletName { get; set; }

        /// <summary>
        /// Details maps to an ntext column, SQL Server's unbounded Unicode text type.
        /// </summary>
        [MaxLength]
        [Column(TypeName = "ntext")]
        public string Details { get; set; }

        public Guid DBCardScanId { get; set; }

        public virtual DBCardScan DBCardScan { get; set; }
    }
}
