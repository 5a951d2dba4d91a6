using System;

namespace WindowsClientBRARIVEL.Data.Model {
    /// <summary>
    /// An entity that records who created and last updated it, and when. BRARIVELContext stamps
    /// these on save.
    /// </summary>
    public interface IAuditableEntity {
        DateTime CreatedDate { get; set; }
        string CreatedBy { get; set; }
        DateTime UpdatedDate { get; set; }
        string UpdatedBy { get; set; }
    }
}
