using System.Collections.Generic;
using System.Management;

namespace DiagnosticTool
{
    /// <summary>
    /// One object returned by a WMI query: its property values and CIM types keyed by property
    /// name, and GroupID, the object's place in the query result.
    /// </summary>
    public struct Struct_WMIData
    {
        public int GroupID;
        public Dictionary<string, object> DictData;
        public Dictionary<string, CimType> DictType;
    }
}
