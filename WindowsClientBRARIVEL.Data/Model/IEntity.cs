namespace WindowsClientBRARIVEL.Data.Model {
    /// <summary>
    /// An entity with a key.
    /// </summary>
    /// <typeparam name="T">
    /// The type of the key.
    /// </typeparam>
    public interface IEntity<T> {
        T Id { get; set; }
    }
}
