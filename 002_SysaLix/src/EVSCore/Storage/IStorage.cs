namespace SysaLix.EVSCore.Storage
{
    /// <summary>
    /// Keeps objects by key in a folder: the storage's own folder, or the one given with the call.
    /// </summary>
    public interface IStorage
    {
        void Save<T>(string key, T value, string dir = null);

        /// <summary>The object saved under the key; default(T) when there is none.</summary>
        T Load<T>(string key, string dir = null);

        void Delete(string key, string dir = null);
    }
}
