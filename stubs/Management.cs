// Stand-in for the System.Management package, used off Windows: WMI is answered from the JSON
// repository file named by the environment variable WMI_REPOSITORY, laid out as
// { "namespace": { "Class": [ { "Property": value, ... } ] } }. Names match case-insensitively.
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace System.Management
{
    /// <summary>
    /// What WMI throws, with its own short messages
    /// </summary>
    public class ManagementException : SystemException
    {
        internal ManagementException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// The repository file, read anew on each call so that a changed file is seen
    /// </summary>
    internal static class WmiRepository
    {
        /// <summary>
        /// The classes of a namespace; an unknown one throws
        /// </summary>
        internal static JObject Namespace(string path)
        {
            var file = Environment.GetEnvironmentVariable("WMI_REPOSITORY") ?? throw new ManagementException("WMI_REPOSITORY is not set");
            return JObject.Parse(File.ReadAllText(file)).GetValue(path, StringComparison.OrdinalIgnoreCase) as JObject
                ?? throw new ManagementException("Invalid namespace");
        }
    }

    public class ManagementScope
    {
        private readonly string _path;

        public ManagementScope(string path)
        {
            _path = path;
        }

        public void Connect()
        {
            WmiRepository.Namespace(_path);
        }
    }

    public class ManagementObjectSearcher
    {
        private readonly string _scope;
        private readonly string _queryString;

        public ManagementObjectSearcher(string scope, string queryString)
        {
            _scope = scope;
            _queryString = queryString;
        }

        /// <summary>
        /// Parses "SELECT * | a, b FROM Class"; the namespace is checked here, the class on the first MoveNext
        /// </summary>
        public ManagementObjectCollection Get()
        {
            var classes = WmiRepository.Namespace(_scope);
            var match = Regex.Match(_queryString, @"^\s*select\s+(.+?)\s+from\s+(\w+)\s*$", RegexOptions.IgnoreCase);
            if (!match.Success)
            {
                throw new ManagementException("Invalid query");
            }
            var selected = match.Groups[1].Value.Trim() == "*"
                ? null
                : match.Groups[1].Value.Split(',').Select(name => name.Trim()).ToArray();
            return new ManagementObjectCollection(classes, match.Groups[2].Value, selected);
        }
    }

    public class ManagementObjectCollection
    {
        private readonly JObject _classes;
        private readonly string _className;
        private readonly string[] _selected;

        internal ManagementObjectCollection(JObject classes, string className, string[] selected)
        {
            _classes = classes;
            _className = className;
            _selected = selected;
        }

        public ManagementObjectEnumerator GetEnumerator()
        {
            return new ManagementObjectEnumerator(this);
        }

        public class ManagementObjectEnumerator
        {
            private readonly ManagementObjectCollection _collection;
            private JArray _rows;
            private int _index = -1;

            internal ManagementObjectEnumerator(ManagementObjectCollection collection)
            {
                _collection = collection;
            }

            public ManagementBaseObject Current { get; private set; }

            public bool MoveNext()
            {
                _rows ??= _collection._classes.GetValue(_collection._className, StringComparison.OrdinalIgnoreCase) as JArray
                    ?? throw new ManagementException("Invalid class");
                if (++_index >= _rows.Count)
                {
                    return false;
                }
                var row = (JObject)_rows[_index];
                var selected = _collection._selected;
                Current = new ManagementBaseObject(selected == null
                    ? row
                    : new JObject(row.Properties().Where(p => selected.Contains(p.Name, StringComparer.OrdinalIgnoreCase))));
                return true;
            }
        }
    }

    public class ManagementBaseObject
    {
        private readonly JObject _properties;

        internal ManagementBaseObject(JObject properties)
        {
            _properties = properties;
        }

        /// <summary>
        /// A property the row does not show throws "Not found"
        /// </summary>
        public object this[string propertyName] =>
            (_properties.GetValue(propertyName, StringComparison.OrdinalIgnoreCase) ?? throw new ManagementException("Not found"))
            .ToObject<object>();
    }
}
