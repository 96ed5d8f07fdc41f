// Stand-in for Easy Save's ES3File: a key/value cache kept as a JSON file under
// Application.persistentDataPath. Sync writes the cache to the file; the raw calls read and
// replace the whole file.
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;
using UnityEngine;

namespace ES3Internal
{
    public class ES3File
    {
        private readonly string _path;
        private Dictionary<string, string> _cache = new Dictionary<string, string>();

        public ES3File(string fileName)
        {
            _path = Path.Combine(Application.persistentDataPath, fileName);
            if (File.Exists(_path)) Read(File.ReadAllBytes(_path));
        }

        private void Read(byte[] bytes) =>
            _cache = bytes.Length == 0 ? new Dictionary<string, string>() : JsonSerializer.Deserialize<Dictionary<string, string>>(bytes);

        public void Save<T>(string key, T value) => _cache[key] = JsonSerializer.Serialize(value);

        public T Load<T>(string key, T defaultValue) =>
            _cache.TryGetValue(key, out var json) ? JsonSerializer.Deserialize<T>(json) : defaultValue;

        public bool KeyExists(string key) => _cache.ContainsKey(key);

        public void Sync()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(_path));
            File.WriteAllBytes(_path, Encoding.UTF8.GetBytes(JsonSerializer.Serialize(_cache)));
        }

        public byte[] LoadRawBytes() => File.Exists(_path) ? File.ReadAllBytes(_path) : new byte[0];

        public void SaveRaw(byte[] bytes)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(_path));
            File.WriteAllBytes(_path, bytes);
            Read(bytes);
        }
    }
}
