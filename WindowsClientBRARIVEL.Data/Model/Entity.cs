using System.ComponentModel.DataAnnotations;

namespace WindowsClientBRARIVEL.Data.Model {
    /// <summary>
    /// The entity.
    /// </summary>
    /// <typeparam name="T"> The type of the entity
    /// </typeparam>
    public abstract class Entity<T> : BaseEntity, IEntity<T> {
        #region Fields
        /// <summary>
        /// The id.
        /// </summary>
        private T id;
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Entity{T}"/> class.
        /// </summary>
        protected Entity() {
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        public virtual T Id {
            // Until assigned, this returns default(T). For the Guid keys used here that is
            // Guid.Empty, so every new entity needs an Id set before insert unless the database
            // generates one.
            get {
                return this.id;
            }
            set {
                this.id = value;
            }
        }
        #endregion

    }
}
