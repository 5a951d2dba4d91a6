using System;
using System.ComponentModel.DataAnnotations;

namespace WindowsClientBRARIVEL.Data.Model {
    /// <summary>
    /// The auditable entity base class.
    /// </summary>
    /// <typeparam name="T">
    /// The type of the entity.
    /// </typeparam>
    public abstract class AuditableEntity<T> : Entity<T>, IAuditableEntity {

        #region Fields

        /// <summary>
        /// The created date.
        /// </summary>
        private DateTime createdDate;

        /// <summary>
        /// The created by.
        /// </summary>
        private string createdBy;

        /// <summary>
        /// The updated date.
        /// </summary>
        private DateTime updatedDate;

        /// <summary>
        /// The updated by.
        /// </summary>
        private string updatedBy;
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="AuditableEntity{T}"/> class.
        /// </summary>
        protected AuditableEntity() {
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the created date.
        /// </summary>
        [ScaffoldColumn(false)]
        public DateTime CreatedDate {
            // A DateTime that is never assigned stays at DateTime.MinValue. A SQL Server datetime
            // column cannot store that, so set this before saving.
            get {
                return this.createdDate;
            }
            set {
                this.createdDate = value;
            }
        }

        /// <summary>
        /// Gets or sets the created by.
        /// </summary>
        [ScaffoldColumn(false)]
        [MaxLength(256)]
        public string CreatedBy {
            get {
                return this.createdBy;
            }
            set {
                this.createdBy = value;
            }
        }


        /// <summary>
        /// Gets or sets the updated date.
        /// </summary>
        [ScaffoldColumn(false)]
        public DateTime UpdatedDate {
            // This is non-nullable like CreatedDate, so it also needs a real value before the
            // first save, not only on later edits.
            get {
                return this.updatedDate;
            }
            set {
                this.updatedDate = value;
            }
        }

        /// <summary>
        /// Gets or sets the updated by.
        /// </summary>
        [ScaffoldColumn(false)]
        [MaxLength(256)]
        public string UpdatedBy {
            get {
                return this.updatedBy;
            }
            set {
                this.updatedBy = value;
            }
        }
        #endregion
    }
}
