using System;
using System.IO;
using System.Text;
using SysaLix.PluginCore.Json;

namespace SysaLix.EVSCore.Storage
{
    /// <summary>
    /// Keeps each object as JSON in the file key + ".json". Members declared as an interface or a
    /// base class keep their concrete class. A relative folder is taken from the program's folder;
    /// without a folder the program's folder itself is used.
    /// </summary>
    public class JsonStorage : IStorage
    {
        private const string FileExtension = ".json";

        private readonly string _dir;

        public JsonStorage()
        {
        }

        public JsonStorage(string dir)
        {
            _dir = dir;
        }

        /// <summary>Writes the object, creating the folder when needed, in place of any earlier one.</summary>
        public void Save<T>(string key, T value, string dir = null)
        {
            string fileName = GetFileName(key, dir);
            Directory.CreateDirectory(Path.GetDirectoryName(fileName));
            File.WriteAllText(fileName, value.Serialize(), Encoding.UTF8);
        }

        public T Load<T>(string key, string dir = null)
        {
            string fileName = GetFileName(key, dir);
            if (!File.Exists(fileName)) return default(T);
            return File.ReadAllText(fileName, Encoding.UTF8).Deserialize<T>();
        }

        public void Delete(string key, string dir = null)
        {
            string fileName = GetFileName(key, dir);
            if (File.Exists(fileName)) File.Delete(fileName);
        }

        private string GetFileName(string key, string dir)
        {
            string baseDir = AppDomain.CurrentDomain.BaseDirectory;
            return Path.Combine(baseDir, dir ?? _dir ?? baseDir, key + FileExtension);
        }
    }
}
