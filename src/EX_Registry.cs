/*
 * Opens HKEY_LOCAL_MACHINE once into a shared static base key and has every method open its
 * subkeys from that base at call time, so a SetBase call changes the view for all later calls.
 * Each method opens the one key it needs, reads or writes it, and disposes it through using, so no
 * subkey handle outlives a call. Reads open keys read-only, while writes and deletes open them
 * writable or create them. Typed getters accept a value only when its registry kind matches the
 * requested type. Base variants work under a RegistryKey the caller passes in and leaves open.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;

namespace DiagnosticTool
{
    /// <summary>
    /// Static helpers over HKEY_LOCAL_MACHINE. Paths passed to the non-Extern methods are appended
    /// to DataCenter.PELRAVEL_Reg_Root, while Extern and Base methods take the path as given. Every
    /// getter returns a fallback ("" , -1, empty array) instead of throwing when the key or value
    /// is missing or has another kind.
    /// </summary>
    class EX_Registry
    {
        //Get registy
        private static RegistryKey Registry_Base = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);

        //set the view Architecture
        public static void SetBase(RegistryView Base)
        {
            // Every method reads Registry_Base when it runs, so after this call all of them use
            // the new view; until then the field initializer's 64-bit view is used.
            Registry_Base = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, Base); 
        }

        //Determine the existing of key
        public static bool IsKeyExist(string KeyPath)
        {
            // OpenSubKey opens read-only and gives null for a missing key, which is the false
            // case; the opened key is disposed as soon as the using block ends.
            using (RegistryKey RegKey_First = Registry_Base.OpenSubKey(DataCenter.PELRAVEL_Reg_Root + KeyPath))
            {
                if (RegKey_First != null)
                {
                    return true;
                }
            }

            return false;
        }

        public static bool IsKeyNameExist(string KeyPath, string KeyName)
        {
            using (RegistryKey RegKey_First = Registry_Base.OpenSubKey(DataCenter.PELRAVEL_Reg_Root + KeyPath))
            {
                // A value counts as present whenever GetValue returns non-null, whatever its kind;
                // a missing key and an existing key without that value both give false.
                if (RegKey_First!= null &&
                    RegKey_First.GetValue(KeyName) != null)
                {
                    return true;
                }
            }

            return false;
        }

        //Create the SubKey
        public static bool CreateSubKey(string KeyPath, string SubKeyPath)
        {
            // The parent is opened writable because CreateSubKey needs write access on it; when
            // the parent is missing, the null-conditional leaves RegKey_Sub null and the method
            // returns false without creating the parent, while an existing subkey is simply opened
            // and also gives true.
            using (RegistryKey RegKey_First = Registry_Base.OpenSubKey(DataCenter.PELRAVEL_Reg_Root + KeyPath, true))
            using (RegistryKey RegKey_Sub = RegKey_First?.CreateSubKey(SubKeyPath))
            {
                if (RegKey_Sub != null)
                {
                    return true;
                }
            }

            return false;
        }

        //Get string the value of key
        public static string GetKeyValue(string KeyPath, string KeyName)
        {
            using (RegistryKey RegKey = Registry_Base.OpenSubKey(DataCenter.PELRAVEL_Reg_Root + KeyPath))
            {
                if (RegKey != null)
                {
                    // GetValue gives null when the value name is absent, which drops through to
                    // the empty-string result.
                    object oKeyValue = RegKey.GetValue(KeyName);

                    if (oKeyValue != null)
                    {
                        // Only REG_SZ and REG_EXPAND_SZ pass; GetValue called without options has
                        // already expanded environment references in an expand string, so such
                        // text comes back resolved.
                        if (RegKey.GetValueKind(KeyName).Equals(RegistryValueKind.String) ||
                            RegKey.GetValueKind(KeyName).Equals(RegistryValueKind.ExpandString))
                        {
                            // Text is cut at the first embedded null character, so a stored value
                            // of abc, a null character, then xyz is returned as abc; a string with
                            // no null character comes back whole.
                            if (oKeyValue.ToString().IndexOf('\0') > -1)
                            {
                                return oKeyValue.ToString().Remove(oKeyValue.ToString().IndexOf('\0'));
                            }
                            else
                            {
                                return oKeyValue.ToString();
                            }
                        }
                    }
                }
            }

            return "";
        }

        //Get int the value of key
        public static int GetKeyIntValue(string KeyPath, string KeyName)
        {
            using (RegistryKey RegKey = Registry_Base.OpenSubKey(DataCenter.PELRAVEL_Reg_Root + KeyPath))
            {
                if (RegKey != null)
                {
                    object oKeyValue = RegKey.GetValue(KeyName);

                    if (oKeyValue != null)
                    {
                        // Only a DWORD passes; GetValue boxes it as an int, so the ToString and
                        // Convert.ToInt32 round trip gives back the same signed number, and a
                        // stored 0xFFFFFFFF reads as -1, the same as the not-found result.
                        if (RegKey.GetValueKind(KeyName).Equals(RegistryValueKind.DWord))
                        {
                            if (oKeyValue.ToString().IndexOf('\0') > -1)
                            {
                                return Convert.ToInt32(oKeyValue.ToString().Remove(oKeyValue.ToString().IndexOf('\0')));
                            }
                            else
                            {
                                return Convert.ToInt32(oKeyValue.ToString());
                            }
                        }
                    }
                }
            }

            return -1;
        }

        //Get long the value of key
        public static long GetKeyLongValue(string KeyPath, string KeyName)
        {
            using (RegistryKey RegKey = Registry_Base.OpenSubKey(DataCenter.PELRAVEL_Reg_Root + KeyPath))
            {
                if (RegKey != null)
                {
                    object oKeyValue = RegKey.GetValue(KeyName);

                    if (oKeyValue != null)
                    {
                        // Only a QWORD passes; GetValue boxes it as a long that is converted back
                        // through its decimal text, and -1 again doubles as the not-found result.
                        if (RegKey.GetValueKind(KeyName).Equals(RegistryValueKind.QWord))
                        {
                            if (oKeyValue.ToString().IndexOf('\0') > -1)
                            {
                                return Convert.ToInt64(oKeyValue.ToString().Remove(oKeyValue.ToString().IndexOf('\0')));
                            }
                            else
                            {
                                return Convert.ToInt64(oKeyValue.ToString());
                            }
                        }
                    }
                }
            }

            return -1;
        }

        //Get byte[] the value of key
        public static byte[] GetKeyBinaryValue(string KeyPath, string KeyName)
        {
            using (RegistryKey RegKey = Registry_Base.OpenSubKey(DataCenter.PELRAVEL_Reg_Root + KeyPath))
            {
                if (RegKey != null)
                {
                    object oKeyValue = RegKey.GetValue(KeyName);

                    if (oKeyValue != null)
                    {
                        // Only REG_BINARY passes, so the cast matches the byte[] GetValue gives
                        // for that kind; an empty binary value and a missing one both reach the
                        // caller as a zero-length array.
                        if (RegKey.GetValueKind(KeyName).Equals(RegistryValueKind.Binary))
                        {
                            return (byte[])oKeyValue;
                        }
                    }
                }
            }

            return new byte[0];
        }

        //Get string the value of Extern key
        public static string GetExternKeyValue(string ExternKeyPath, string KeyName)
        {
            // The path is relative to the HKLM base in the current view, with no PELRAVEL root
            // prefix.
            using (RegistryKey RegKey = Registry_Base.OpenSubKey(ExternKeyPath))
            {
                if (RegKey != null)
                {
                    object oKeyValue = RegKey.GetValue(KeyName);

                    if (oKeyValue != null)
                    {
                        // Same kind check and null-character cut as GetKeyValue, only without the
                        // root prefix.
                        if (RegKey.GetValueKind(KeyName).Equals(RegistryValueKind.String) ||
                            RegKey.GetValueKind(KeyName).Equals(RegistryValueKind.ExpandString))
                        {
                            if (oKeyValue.ToString().IndexOf('\0') > -1)
                            {
                                return oKeyValue.ToString().Remove(oKeyValue.ToString().IndexOf('\0'));
                            }
                            else
                            {
                                return oKeyValue.ToString();
                            }
                        }
                    }
                }
            }

            return "";
        }

        //Get byte[] the value of Extern key
        public static byte[] GetExternKeyBinaryValue(string ExternKeyPath, string KeyName)
        {
            // The path is used exactly as passed, relative to the base key; the kind rule is the
            // one in GetKeyBinaryValue.
            using (RegistryKey RegKey = Registry_Base.OpenSubKey(ExternKeyPath))
            {
                if (RegKey != null)
                {
                    object oKeyValue = RegKey.GetValue(KeyName);

                    if (oKeyValue != null)
                    {
                        if (RegKey.GetValueKind(KeyName).Equals(RegistryValueKind.Binary))
                        {
                            return (byte[])oKeyValue;
                        }
                    }
                }
            }

            return new byte[0];
        }

        //Get int the value of Extern key
        public static int GetExternKeyIntValue(string ExternKeyPath, string KeyName)
        {
            using (RegistryKey RegKey = Registry_Base.OpenSubKey(ExternKeyPath))
            {
                if (RegKey != null)
                {
                    object oKeyValue = RegKey.GetValue(KeyName);

                    if (oKeyValue != null)
                    {
                        // Same DWORD rule as GetKeyIntValue, so -1 means either not found or a
                        // stored 0xFFFFFFFF.
                        if (RegKey.GetValueKind(KeyName).Equals(RegistryValueKind.DWord))
                        {
                            if (oKeyValue.ToString().IndexOf('\0') > -1)
                            {
                                return Convert.ToInt32(oKeyValue.ToString().Remove(oKeyValue.ToString().IndexOf('\0')));
                            }
                            else
                            {
                                return Convert.ToInt32(oKeyValue.ToString());
                            }
                        }
                    }
                }
            }

            return -1;
        }

        public static bool SetExternKeyValue(string ExternKeyPath, string KeyName, object KeyValue, RegistryValueKind Kind)
        {
            // SetValue overwrites any value of that name and sets its kind to Kind; a KeyValue
            // that cannot be stored as Kind makes SetValue throw, and that exception is not caught
            // here.
            using (RegistryKey RegKey = Registry_Base.OpenSubKey(ExternKeyPath, true))
            {
                if (RegKey != null)
                {
                    //There is key, set the value of key.
                    RegKey.SetValue(KeyName, KeyValue, Kind);
                    return true;
                }
            }

            // Reached only when the key could not be opened; CreateSubKey builds every missing
            // level of the path and returns it writable, so a path such as A\B\C is made in one
            // call.
            using (RegistryKey RegKeyNew = Registry_Base.CreateSubKey(ExternKeyPath))
            {
                if (RegKeyNew != null)
                {
                    RegKeyNew.SetValue(KeyName, KeyValue, Kind);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same open-or-create order as SetExternKeyValue, applied under PELRAVEL_Reg_Root.
        /// </summary>
        public static bool SetKeyValue(string KeyPath, string KeyName, object KeyValue, RegistryValueKind Kind)
        {
            using (RegistryKey RegKey = Registry_Base.OpenSubKey(DataCenter.PELRAVEL_Reg_Root + KeyPath, true))
            {
                if (RegKey != null)
                {
                    //There is key, set the value of key.
                    RegKey.SetValue(KeyName, KeyValue, Kind);
                    return true;
                }
            }

            // The root plus KeyPath is created as a whole, including the root itself when it does
            // not exist yet.
            using (RegistryKey RegKeyNew = Registry_Base.CreateSubKey(DataCenter.PELRAVEL_Reg_Root + KeyPath))
            {
                if (RegKeyNew != null)
                {
                    RegKeyNew.SetValue(KeyName, KeyValue, Kind);
                    return true;
                }
            }
            return false;
        }

        public static bool DeleteSubKeyTree(string KeyPath, string KeyName)
        {
            // IsKeyExist adds the root itself, so it gets the path below the root: for KeyPath
            // Logs and KeyName Old it checks the root plus Logs\Old, and a missing subkey returns
            // false before any writable open.
            if (IsKeyExist(KeyPath + "\\" + KeyName))
            {
                using (RegistryKey RegKey = Registry_Base.OpenSubKey(
                    DataCenter.PELRAVEL_Reg_Root + KeyPath, true))
                {
                    if (RegKey != null)
                    {
                        // DeleteSubKeyTree removes KeyName with every key and value beneath it;
                        // KeyName names a subkey here, not a value as it does in DeleteKey.
                        RegKey.DeleteSubKeyTree(KeyName);
                        return true;
                    }
                }
            }
            return false;
        }

        public static bool DeleteExternKey(string ExternKeyPath, string KeyName)
        {
            using (RegistryKey RegKey = Registry_Base.OpenSubKey(ExternKeyPath, true))
            {
                if (RegKey != null)
                {
                    //There is key, delete the value of key.
                    RegKey.DeleteValue(KeyName, false);
                    // True means only that the key opened: DeleteValue with false as its second
                    // argument does nothing for an absent value, so a missing value still gives
                    // true.
                    return true;
                }
            }
            return false;
        }

        public static bool DeleteKey(string KeyPath, string KeyName)
        {
            using (RegistryKey RegKey = Registry_Base.OpenSubKey(DataCenter.PELRAVEL_Reg_Root + KeyPath, true))
            {
                if (RegKey != null)
                {
                    //There is key, delete the value of key.
                    RegKey.DeleteValue(KeyName, false);
                    // Same rule as DeleteExternKey under the root prefix: true whenever the key
                    // opens, whether or not the value existed.
                    return true;
                }
            }
            return false;
        }
        
        //Get all value of subkey
        public static Dictionary<string, object> GetSubKeyValues(string KeyPath)
        {
            // Starts empty and stays empty when the key is missing, so callers can enumerate the
            // result without a null check.
            Dictionary<string, object> Dict_keys = new Dictionary<string, object>();
            using (RegistryKey RegKey = Registry_Base.OpenSubKey(DataCenter.PELRAVEL_Reg_Root + KeyPath))
            {
                if (RegKey != null)
                {
                    foreach (string KeyName in RegKey.GetValueNames())
                    {
                        // Value names are unique within a key, so Add meets no duplicate; a set
                        // default value appears under the empty name, and each entry holds the raw
                        // object GetValue gives, such as string, int, long, byte[] or string[]
                        // depending on kind.
                        Dict_keys.Add(KeyName, RegKey.GetValue(KeyName));
                    }
                }
            }
            return Dict_keys;
        }

        //Get all value of Extern subkey
        public static Dictionary<string, object> GetExternSubKeyValues(string ExternKeyPath)
        {
            Dictionary<string, object> Dict_keys = new Dictionary<string, object>();
            using (RegistryKey RegKey = Registry_Base.OpenSubKey(ExternKeyPath))
            {
                if (RegKey != null)
                {
                    foreach (string KeyName in RegKey.GetValueNames())
                    {
                        // Same collection rule as GetSubKeyValues, with the path used as given.
                        Dict_keys.Add(KeyName, RegKey.GetValue(KeyName));
                    }
                }
            }
            return Dict_keys;
        }

        //Get all subkeys
        public static string[] GetSubKeyNames(string KeyPath)
        {
            using (RegistryKey RegKey = Registry_Base.OpenSubKey(DataCenter.PELRAVEL_Reg_Root + KeyPath))
            {
                if (RegKey != null)
                {
                    // Only the direct child key names are returned, not deeper levels; the array
                    // is taken before the key is disposed.
                    return RegKey.GetSubKeyNames();
                }
            }

            return new string[0];
        }

        //Get all subkeys
        public static string[] GetExternKeyNames(string KeyPath)
        {
            // KeyPath is used as given, relative to the base key, with no root prefix.
            using (RegistryKey RegKey = Registry_Base.OpenSubKey(KeyPath))
            {
                if (RegKey != null)
                {
                    return RegKey.GetSubKeyNames();
                }
            }

            return new string[0];
        }

        public static bool IsKeyExist(RegistryKey KeyRoot, string KeyPath)
        {
            // KeyRoot is only opened under, not disposed, so the caller keeps ownership of it;
            // only the child key opened here is released.
            using (RegistryKey RegKey = KeyRoot.OpenSubKey(KeyPath))
            {
                if (RegKey != null)
                {
                    return true;
                }
            }

            return false;
        }

        public static string GetBaseKeyValue(RegistryKey KeyRoot, string KeyPath, string KeyName)
        {
            using (RegistryKey RegKey = KeyRoot.OpenSubKey(KeyPath))
            {
                if (RegKey != null)
                {
                    object oKeyValue = RegKey.GetValue(KeyName);

                    if (oKeyValue != null)
                    {
                        // Same REG_SZ or REG_EXPAND_SZ check and null-character cut as
                        // GetKeyValue, applied under the caller's root.
                        if (RegKey.GetValueKind(KeyName).Equals(RegistryValueKind.String) ||
                            RegKey.GetValueKind(KeyName).Equals(RegistryValueKind.ExpandString))
                        {
                            if (oKeyValue.ToString().IndexOf('\0') > -1)
                            {
                                return oKeyValue.ToString().Remove(oKeyValue.ToString().IndexOf('\0'));
                            }
                            else
                            {
                                return oKeyValue.ToString();
                            }
                        }
                    }
                }
            }

            return "";
        }

        public static int GetBaseKeyIntValue(RegistryKey KeyRoot, string KeyPath, string KeyName)
        {
            using (RegistryKey RegKey = KeyRoot.OpenSubKey(KeyPath))
            {
                if (RegKey != null)
                {
                    object oKeyValue = RegKey.GetValue(KeyName);

                    if (oKeyValue != null)
                    {
                        // Same DWORD rule as GetKeyIntValue, under the caller's root.
                        if (RegKey.GetValueKind(KeyName).Equals(RegistryValueKind.DWord))
                        {
                            if (oKeyValue.ToString().IndexOf('\0') > -1)
                            {
                                return Convert.ToInt32(oKeyValue.ToString().Remove(oKeyValue.ToString().IndexOf('\0')));
                            }
                            else
                            {
                                return Convert.ToInt32(oKeyValue.ToString());
                            }
                        }
                    }
                }
            }

            return -1;
        }

        //Get int the value of key
        public static int GetKeyBaseValue(RegistryKey KeyRoot, string KeyPath, string KeyName)
        {
            // Reads a DWORD the same way GetBaseKeyIntValue does, giving -1 when the key, the
            // value or the kind does not match.
            using (RegistryKey RegKey = KeyRoot.OpenSubKey(KeyPath))
            {
                if (RegKey != null)
                {
                    object oKeyValue = RegKey.GetValue(KeyName);

                    if (oKeyValue != null)
                    {
                        if (RegKey.GetValueKind(KeyName).Equals(RegistryValueKind.DWord))
                        {
                            if (oKeyValue.ToString().IndexOf('\0') > -1)
                            {
                                return Convert.ToInt32(oKeyValue.ToString().Remove(oKeyValue.ToString().IndexOf('\0')));
                            }
                            else
                            {
                                return Convert.ToInt32(oKeyValue.ToString());
                            }
                        }
                    }
                }
            }

            return -1;
        }

        //Get all subkeys
        public static string[] GetKeyBaseNames(RegistryKey KeyRoot, string KeyPath)
        {
            // Lists direct child names under the caller's root, or an empty array when KeyPath
            // does not open.
            using (RegistryKey RegKey = KeyRoot.OpenSubKey(KeyPath))
            {
                if (RegKey != null)
                {
                    return RegKey.GetSubKeyNames();
                }
            }

            return new string[0];
        }
    }
}
