using System;

namespace HP.TouchpointAnalyticsClient.Commons.Objects.Attributes
{
    /// <summary>
    /// Key that labels a record type when it is handed on
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class DataClassKeyAttribute : Attribute
    {
        public DataClassKeyAttribute(string key)
        {
            Key = key;
        }

        /// <summary>
        /// Key of the record type
        /// </summary>
        public string Key { get; }
    }
}
