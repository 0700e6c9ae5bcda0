using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace HP.TouchpointAnalyticsClient.Commons
{
    /// <summary>
    /// Keeps a provider's records from its last run in a JSON file
    /// </summary>
    public class ProviderStateFile
    {
        private readonly string _path;

        public ProviderStateFile(string path)
        {
            _path = path;
        }

        /// <summary>
        /// Records of the last run; none when the file does not exist yet
        /// </summary>
        public List<T> ReadDataClasses<T>()
        {
            return File.Exists(_path)
                ? JsonConvert.DeserializeObject<List<T>>(File.ReadAllText(_path))
                : new List<T>();
        }

        /// <summary>
        /// Replaces the kept records
        /// </summary>
        public void WriteDataClasses<T>(List<T> dataClasses)
        {
            File.WriteAllText(_path, JsonConvert.SerializeObject(dataClasses, Formatting.Indented));
        }
    }
}
