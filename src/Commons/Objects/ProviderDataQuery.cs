using System;
using System.Management;

namespace HP.TouchpointAnalyticsClient.Commons.Objects
{
    /// <summary>
    /// Runs a WQL query and reads the properties of each row it returns
    /// </summary>
    public class ProviderDataQuery
    {
        private readonly ManagementObjectCollection.ManagementObjectEnumerator _rows;

        /// <summary>
        /// Runs the query at once; an unknown namespace throws here
        /// </summary>
        public ProviderDataQuery(string query, string wmiNamespace = @"root\cimv2")
        {
            _rows = new ManagementObjectSearcher(wmiNamespace, query).Get().GetEnumerator();
        }

        /// <summary>
        /// Steps to the next row; false after the last
        /// </summary>
        public bool MoveNext()
        {
            return _rows.MoveNext();
        }

        /// <summary>
        /// Reading a property the row lacks throws, as WMI does
        /// </summary>
        public string ReadString(string name)
        {
            return Convert.ToString(_rows.Current[name]);
        }

        public int ReadInt(string name)
        {
            return Convert.ToInt32(_rows.Current[name]);
        }

        public uint ReadUint(string name)
        {
            return Convert.ToUInt32(_rows.Current[name]);
        }

        public bool ReadBool(string name)
        {
            return Convert.ToBoolean(_rows.Current[name]);
        }
    }
}
