namespace WindowsClientBRARIVEL.Data.Model {
    /// <summary>
    /// The base entity.
    /// </summary>
    public abstract class BaseEntity {
        /// <summary>
        /// Initializes a new instance of the <see cref="BaseEntity"/> class.
        /// </summary>
        protected BaseEntity() {
        }
    }
}
