/*
 * Runs WQL queries against local WMI namespaces and flattens each returned object into a
 * Struct_WMIData. The four methods share one loop and differ only in the namespace they target:
 * root\WMI, root\CIMV2, a namespace below root\CIMV2, or any namespace below root. Each result
 * carries a zero-based GroupID in enumeration order, plus two dictionaries keyed by property name:
 * one holds the values and the other the CIM types. A blank or whitespace query returns an empty
 * list without contacting WMI. Errors from the searcher are not caught here and reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Management;


namespace DiagnosticTool
{
    public static class EX_WMI
    {
        /// <summary> For ROOT\WMI
        /// </summary>
        /// <param name="QuerySyntax">For Example, Select * From MSYS_Setting_Info</param>
        public static List<Struct_WMIData> QueryWMI(string QuerySyntax)
        {
            // The list is returned even when the query is skipped or matches nothing, so callers
            // get an empty list, never null.
            List<Struct_WMIData> wmiData = new List<Struct_WMIData>();

            if (!string.IsNullOrWhiteSpace(QuerySyntax))
            {
                Struct_WMIData srt_WMIData;

                // Position counter: the first object gets GroupID 0 and the third gets 2.
                var temp_group = 0;
                // The \\localhost prefix means only the local machine is queried.
                using (ManagementObjectSearcher managementObjectSearcher = new ManagementObjectSearcher(@"\\localhost\root\WMI", QuerySyntax))
                using (ManagementObjectCollection managementObjects = managementObjectSearcher.Get())
                {
                    foreach (ManagementObject item in managementObjects)
                    {
                        srt_WMIData = new Struct_WMIData();

                        srt_WMIData.GroupID = temp_group;

                        srt_WMIData.DictData = new Dictionary<string, object>();
                        srt_WMIData.DictType = new Dictionary<string, CimType>();
                        // Each value is stored boxed, as WMI returns it; DictType keeps the
                        // matching CimType so callers can tell how to convert it.
                        foreach (PropertyData p in item.Properties)
                        {
                            srt_WMIData.DictData.Add(p.Name, p.Value);
                            srt_WMIData.DictType.Add(p.Name, p.Type);
                        }

                        wmiData.Add(srt_WMIData);

                        temp_group++;
                        // Each object is disposed right after its properties are copied into the
                        // dictionaries.
                        item.Dispose();
                    }
                }
            }

            return wmiData;
        }


        /// <summary> For ROOT\CIMV2
        /// </summary>
        /// <param name="QuerySyntax">For Example, Select * From MSYS_Setting_Info</param>
        public static List<Struct_WMIData> QueryCIMV2(string QuerySyntax)
        {
            // Same loop as QueryWMI; only the target namespace differs.
            List<Struct_WMIData> wmiData = new List<Struct_WMIData>();

            if (!string.IsNullOrWhiteSpace(QuerySyntax))
            {
                Struct_WMIData srt_WMIData;

                var temp_group = 0;
                using (ManagementObjectSearcher managementObjectSearcher = new ManagementObjectSearcher(@"\\localhost\root\CIMV2", QuerySyntax))
                using (ManagementObjectCollection managementObjects = managementObjectSearcher.Get())
                {
                    foreach (ManagementObject item in managementObjects)
                    {
                        srt_WMIData = new Struct_WMIData();

                        srt_WMIData.GroupID = temp_group;

                        srt_WMIData.DictData = new Dictionary<string, object>();
                        srt_WMIData.DictType = new Dictionary<string, CimType>();
                        foreach (PropertyData p in item.Properties)
                        {
                            srt_WMIData.DictData.Add(p.Name, p.Value);
                            srt_WMIData.DictType.Add(p.Name, p.Type);
                        }

                        wmiData.Add(srt_WMIData);

                        temp_group++;
                        item.Dispose();
                    }
                }
            }

            return wmiData;
        }


        /// <summary> For ROOT\CIMV2
        /// </summary>
        /// <param name="ExternalPath">External Path Name</param>
        /// <param name="QuerySyntax">For Example, Select * From MSYS_Setting_Info</param>
        public static List<Struct_WMIData> QueryCIMV2(string ExternalPath, string QuerySyntax)
        {
            List<Struct_WMIData> wmiData = new List<Struct_WMIData>();

            if (!string.IsNullOrWhiteSpace(QuerySyntax))
            {
                Struct_WMIData srt_WMIData;

                // GroupID numbering restarts at zero on every call, so IDs from separate queries
                // overlap.
                var temp_group = 0;
                // ExternalPath is appended without its own separator check, so it must be a relative
                // namespace name such as one segment below CIMV2.
                using (ManagementObjectSearcher managementObjectSearcher = new ManagementObjectSearcher(@"\\localhost\root\CIMV2\" + ExternalPath, QuerySyntax))
                using (ManagementObjectCollection managementObjects = managementObjectSearcher.Get())
                {
                    foreach (ManagementObject item in managementObjects)
                    {
                        srt_WMIData = new Struct_WMIData();

                        srt_WMIData.GroupID = temp_group;

                        srt_WMIData.DictData = new Dictionary<string, object>();
                        srt_WMIData.DictType = new Dictionary<string, CimType>();
                        foreach (PropertyData p in item.Properties)
                        {
                            srt_WMIData.DictData.Add(p.Name, p.Value);
                            srt_WMIData.DictType.Add(p.Name, p.Type);
                        }

                        wmiData.Add(srt_WMIData);

                        temp_group++;
                        item.Dispose();
                    }
                }
            }

            return wmiData;
        }


        /// <param name="ExternalPath">External Path Name</param>
        /// <param name="QuerySyntax">Select * From MSYS_Setting_Info</param>
        public static List<Struct_WMIData> QueryExternal(string ExternalPath, string QuerySyntax)
        {
            List<Struct_WMIData> wmiData = new List<Struct_WMIData>();

            if (!string.IsNullOrWhiteSpace(QuerySyntax))
            {
                Struct_WMIData srt_WMIData;

                var temp_group = 0;
                // ExternalPath supplies everything after root, so passing "CIMV2" queries the same
                // namespace as the one-argument QueryCIMV2.
                using (ManagementObjectSearcher managementObjectSearcher = new ManagementObjectSearcher(@"\\localhost\root\" + ExternalPath, QuerySyntax))
                using (ManagementObjectCollection managementObjects = managementObjectSearcher.Get())
                {
                    foreach (ManagementObject item in managementObjects)
                    {
                        srt_WMIData = new Struct_WMIData();

                        srt_WMIData.GroupID = temp_group;

                        srt_WMIData.DictData = new Dictionary<string, object>();
                        srt_WMIData.DictType = new Dictionary<string, CimType>();
                        foreach (PropertyData p in item.Properties)
                        {
                            srt_WMIData.DictData.Add(p.Name, p.Value);
                            srt_WMIData.DictType.Add(p.Name, p.Type);
                        }

                        wmiData.Add(srt_WMIData);

                        temp_group++;
                        item.Dispose();
                    }
                }
            }

            return wmiData;
        }
    }
}
