// Stand-in for the WMI device query of System.Management, which Mono does not implement.
// It answers only "SELECT ProcessorId FROM Win32_Processor" (case-insensitive), with this
// machine's id from /etc/machine-id (or /var/lib/dbus/machine-id) as the processor id.
using System;
using System.Collections.Generic;
using System.IO;

namespace System.Management
{
    public class ManagementObjectSearcher
    {
        private readonly string queryString;

        public ManagementObjectSearcher(string queryString)
        {
            this.queryString = queryString;
        }

        public IEnumerable<ManagementObject> Get()
        {
            if (queryString.IndexOf("Win32_Processor", StringComparison.OrdinalIgnoreCase) < 0)
                throw new ManagementException("Not supported by this stand-in: " + queryString);
            foreach (var path in new[] { "/etc/machine-id", "/var/lib/dbus/machine-id" })
            {
                if (File.Exists(path))
                {
                    yield return new ManagementObject(new PropertyData(File.ReadAllText(path).Trim().ToUpperInvariant()));
                    yield break;
                }
            }
        }
    }

    public class ManagementObject
    {
        public ManagementObject(params PropertyData[] properties)
        {
            Properties = properties;
        }

        public IEnumerable<PropertyData> Properties { get; }
    }

    public class PropertyData
    {
        public PropertyData(object value)
        {
            Value = value;
        }

        public object Value { get; }
    }

    public class ManagementException : Exception
    {
        public ManagementException(string message) : base(message) { }
    }
}
