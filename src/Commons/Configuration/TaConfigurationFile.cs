using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;

namespace HP.TouchpointAnalyticsClient.Commons.Configuration
{
    /// <summary>
    /// The configuration file TaConfiguration.json shipped beside the program
    /// </summary>
    public class TaConfigurationFile
    {
        private readonly JObject _root;

        private TaConfigurationFile(string path)
        {
            _root = JObject.Parse(File.ReadAllText(path));
        }

        public static TaConfigurationFile Instance { get; } =
            new TaConfigurationFile(Path.Combine(AppContext.BaseDirectory, "TaConfiguration.json"));

        /// <summary>
        /// The list at a dotted path such as "a.b.c", or null where the path is absent
        /// </summary>
        public List<T> ReadList<T>(string key)
        {
            return _root.SelectToken(key)?.ToObject<List<T>>();
        }
    }
}
