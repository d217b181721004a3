/*
 * Reconciles a configuration profile tree of DataNode and DataAttribute objects with a hard-coded
 * default tree of the same shape, and supplies the parsing and comparison helpers used along the
 * way. ConfigAssignDefaultValues adds missing defaults to the profile as _NEW entries and nodes,
 * and corrects names that differ from the default only in letter case. The filter methods walk the
 * same pairs of trees and either mark profile entries and nodes whose values equal the defaults as
 * _DEFAULT or _DELETE, or remove entries flagged for the primary profile only.
 * ConfigFilterOutDefaultValuesRevert turns _DEFAULT marks back into _NEW. Every walk pairs
 * children by key, and with wildcards a default key ending in '*' applies to every profile child
 * whose key starts with the text before it.
 */
using System;
using System.Collections.Generic;

namespace Solbetec.Data
{
	public class CDataHelpers
	{
        /// <summary>
        /// Bit flags read from DataAttribute.Flags and DataNode.flags of the hard-coded
        /// configuration; values combine with bitwise OR.
        /// </summary>
        [Flags]
        public enum ConfigFlags : uint
        {
            /// <summary>
            /// ConfigAssignDefaultValues does not create a missing entry or child that carries this
            /// bit.
            /// </summary>
            Hidden = 0x1,
            /// <summary>
            /// Has the same effect in ConfigAssignDefaultValues as Hidden: a missing entry or child
            /// is not created from the default.
            /// </summary>
            NoDefaultValue = 0x2,
            /// <summary>
            /// ConfigFilterOutPrimaryProfileValues removes each profile entry whose default carries
            /// this bit.
            /// </summary>
            OnlyEffectiveForPrimaryProfile = 0x4
        };
        #region Config


        /// <summary>
        /// Removes all default values from the dnRootProfile.
        /// </summary>
        /// <param name="withWildcards">Set it to true if dnHardcodedConfiguration contains '*' wildcards in DN</param>
        public static void ConfigFilterOutDefaultValues2(DataNode dnRootProfile, DataNode dnHardcodedConfiguration, bool withWildcards)
        {
            int i;
            DataAttribute da;
            // Each default entry is matched against the first profile entry with exactly the same
            // name, compared case-sensitively. Defaults with no match, and profile entries with no
            // default, are left alone. Entries are marked, not removed: an equal entry that is
            // _UNMODIFIED becomes _DELETE, and an equal entry in any other state becomes _DEFAULT.
            foreach (DataAttribute daDefault in dnHardcodedConfiguration.entries)
            {
                for (i = 0; i < dnRootProfile.entries.Count; i++)
                {
                    da = dnRootProfile.entries[i];
                    if (da.name == daDefault.name)
                    {
                        // A differing value keeps the entry unchanged. Both branches break at the
                        // first entry with the same name, so later duplicates are never checked.
                        if (!objectValuesEquals(da.value, daDefault.value))
                        {
                            break;
                        }
                        else
                        {
                            // Example: profile "Port"=80 in state _UNMODIFIED, with default
                            // "Port"=80, becomes _DELETE. The same entry in state _NEW becomes
                            // _DEFAULT.
                            if (da.state == DataAttribute.State._UNMODIFIED)
                            {
                                da.state = DataAttribute.State._DELETE;
                            }
                            else
                            {
                                da.state = DataAttribute.State._DEFAULT;
                            }
                            break;
                        }
                    }
                }
            }


            
            DataNode dn;
            DataNode dnChildDefault;
            String key;
            bool allEntriesAreDefault;
            // In the children pass, an exact key recurses into the matching profile child and may
            // then mark that whole node. Profile children with no default key are untouched, and
            // default children missing from the profile are skipped.
            foreach (KeyValuePair<String, DataNode> dnChildDefaultPair in dnHardcodedConfiguration.childs)
            {
                dn = null;
                dnChildDefault = dnChildDefaultPair.Value;
                // Example: the default key "Dev*" gives the prefix "Dev", which matches profile
                // children "Dev1" and "Device". A bare "*" gives an empty prefix and matches every
                // child. Wildcard matches are recursed into but never marked as a node.
                if (withWildcards && dnChildDefaultPair.Key.EndsWith("*"))
                {
                    key = dnChildDefaultPair.Key.Substring(0, dnChildDefaultPair.Key.Length - 1);
                    foreach (KeyValuePair<String, DataNode> profileChildPair in dnRootProfile.childs)
                    {
                        if (profileChildPair.Key.StartsWith(key))
                        {
                            ConfigFilterOutDefaultValues2(profileChildPair.Value, dnChildDefaultPair.Value, withWildcards);
                        }
                    }
                }
                else
                {
                    if (dnRootProfile.childs.ContainsKey(dnChildDefaultPair.Key))
                    {
                        dn = dnRootProfile.childs[dnChildDefaultPair.Key];
                        // Recursion runs first, so the child's entries and grandchildren carry
                        // their final marks before the check below reads them.
                        ConfigFilterOutDefaultValues2(dn, dnChildDefault, withWildcards);


                        // A node counts as all-default when every entry and every child is _DELETE
                        // or _DEFAULT; a node with no entries and no children also passes. An
                        // unmodified node then becomes _DELETE and a new node becomes _DEFAULT.
                        // _MODIFIED and other states keep their state.
                        if ((dn.state == DataNode.State._UNMODIFIED) || dn.state == DataNode.State._NEW)
                        {
                            allEntriesAreDefault = true;
                            foreach (DataAttribute daEntry in dn.entries)
                            {
                                if (daEntry.state != DataAttribute.State._DELETE && daEntry.state != DataAttribute.State._DEFAULT)
                                {
                                    allEntriesAreDefault = false;
                                    break;
                                }
                            }
                            foreach (KeyValuePair<String, DataNode> pair in dn.childs)
                            {
                                if (pair.Value.state != DataNode.State._DELETE && pair.Value.state != DataNode.State._DEFAULT)
                                {
                                    allEntriesAreDefault = false;
                                    break;
                                }
                            }
                            if (allEntriesAreDefault)
                            {
                                if (dn.state == DataNode.State._UNMODIFIED)
                                {
                                    dn.state = DataNode.State._DELETE;
                                }
                                else
                                {
                                    dn.state = DataNode.State._DEFAULT;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same paired walk as ConfigFilterOutDefaultValues2, but judges entries by the
        /// default's flags rather than by value. A profile entry whose default has
        /// OnlyEffectiveForPrimaryProfile is removed from the list outright, whatever its value or
        /// state. A child matched by exact key becomes _DEFAULT only if it is _NEW and all its
        /// remaining entries and children are _DEFAULT.
        /// </summary>
        public static void ConfigFilterOutPrimaryProfileValues(DataNode dnRootProfile, DataNode dnHardcodedConfiguration, bool withWildcards)
        {
            ConfigFlags configFlags;
            int i;
            DataAttribute da;
            foreach (DataAttribute daDefault in dnHardcodedConfiguration.entries)
            {
                // Flags is a uint; the cast to the enum lets the bit test below read as a flag
                // check.
                configFlags = (ConfigFlags)(daDefault.Flags);

                for (i = 0; i < dnRootProfile.entries.Count; i++)
                {
                    da = dnRootProfile.entries[i];
                    if (da.name == daDefault.name)
                    {
                        if ((configFlags & ConfigFlags.OnlyEffectiveForPrimaryProfile) == 0)
                        {
                            break;
                        }
                        else
                        {
                            // The break right after RemoveAt means the shifted list is never
                            // indexed again, so only the first entry with the same name is
                            // removed.
                            dnRootProfile.entries.RemoveAt(i);
                            break;
                        }
                    }
                }
            }



            DataNode dn;
            DataNode dnChildDefault;
            String key;
            bool allEntriesAreDefault;
            foreach (KeyValuePair<String, DataNode> dnChildDefaultPair in dnHardcodedConfiguration.childs)
            {
                dn = null;
                dnChildDefault = dnChildDefaultPair.Value;
                // Wildcard keys recurse into every profile child that starts with the prefix, as
                // in the other filters, with no node-level check.
                if (withWildcards && dnChildDefaultPair.Key.EndsWith("*"))
                {
                    key = dnChildDefaultPair.Key.Substring(0, dnChildDefaultPair.Key.Length - 1);
                    foreach (KeyValuePair<String, DataNode> profileChildPair in dnRootProfile.childs)
                    {
                        if (profileChildPair.Key.StartsWith(key))
                        {
                            ConfigFilterOutPrimaryProfileValues(profileChildPair.Value, dnChildDefaultPair.Value, withWildcards);
                        }
                    }
                }
                else
                {
                    if (dnRootProfile.childs.ContainsKey(dnChildDefaultPair.Key))
                    {
                        dn = dnRootProfile.childs[dnChildDefaultPair.Key];
                        ConfigFilterOutPrimaryProfileValues(dn, dnChildDefault, withWildcards);

                        
                        
                        // Only _NEW nodes can collapse. An empty _NEW node is marked _DEFAULT, and
                        // that includes a node whose entries were all removed above.
                        if (dn.state == DataNode.State._NEW)
                        {
                            allEntriesAreDefault = true;
                            foreach (DataAttribute daEntry in dn.entries)
                            {
                                if (daEntry.state != DataAttribute.State._DEFAULT)
                                {
                                    allEntriesAreDefault = false;
                                    break;
                                }
                            }
                            foreach (KeyValuePair<String, DataNode> pair in dn.childs)
                            {
                                if (pair.Value.state != DataNode.State._DEFAULT)
                                {
                                    allEntriesAreDefault = false;
                                    break;
                                }
                            }
                            if (allEntriesAreDefault)
                            {
                                dn.state = DataNode.State._DEFAULT;
                            }
                        }
                    }
                }
            }
        }

        
        /// <summary>
        /// Removes all default values from the dnRootProfile.
        /// </summary>
        /// <param name="withWildcards">Set it to true if dnHardcodedConfiguration contains '*' wildcards in DN</param>
        public static void ConfigFilterOutDefaultValues(DataNode dnRootProfile, DataNode dnHardcodedConfiguration,bool withWildcards)
        {
            int i;                      
            DataAttribute da;
            // Narrower than ConfigFilterOutDefaultValues2. Only a _NEW entry whose value equals
            // the default becomes _DEFAULT; entries in any other state are untouched, and nothing
            // is marked _DELETE. This matches the entries ConfigAssignDefaultValues creates, which
            // are _NEW and hold the default value until a changeValue alters it.
            foreach (DataAttribute daDefault in dnHardcodedConfiguration.entries)
            {
                for (i = 0; i < dnRootProfile.entries.Count; i++)
                {
                    da = dnRootProfile.entries[i];
                    if (da.name == daDefault.name)
                    {
                        // Both branches break, so only the first entry with the same name is
                        // considered.
                        if (da.state == DataAttribute.State._NEW)
                        {
                            if (objectValuesEquals(da.value, daDefault.value))
                            {
                                da.state = DataAttribute.State._DEFAULT;
                            }                            
                            break;
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }

            DataNode dn;
            DataNode dnChildDefault;
            String key;
            bool allEntriesAreDefault;
            foreach (KeyValuePair<String, DataNode> dnChildDefaultPair in dnHardcodedConfiguration.childs)
            {
                dn = null;
                dnChildDefault = dnChildDefaultPair.Value;
                // A '*' key applies the default subtree to every profile child with the prefix.
                // Such children are recursed into but never collapsed as a node.
                if (withWildcards && dnChildDefaultPair.Key.EndsWith("*"))
                {
                    key = dnChildDefaultPair.Key.Substring(0, dnChildDefaultPair.Key.Length - 1);
                    foreach (KeyValuePair<String, DataNode> profileChildPair in dnRootProfile.childs)
                    {
                        if (profileChildPair.Key.StartsWith(key))
                        {
                            ConfigFilterOutDefaultValues(profileChildPair.Value, dnChildDefaultPair.Value, withWildcards);
                        }
                    }
                }
                else
                {
                    if (dnRootProfile.childs.ContainsKey(dnChildDefaultPair.Key))
                    {
                        dn = dnRootProfile.childs[dnChildDefaultPair.Key];
                        // The child is processed before its own all-_DEFAULT check, so the marks
                        // on its contents are final when read.
                        ConfigFilterOutDefaultValues(dn, dnChildDefault, withWildcards);

                        
                        
                        // Only a _NEW node whose entries and children are all _DEFAULT, or that
                        // has none, becomes _DEFAULT; existing nodes are never marked.
                        if (dn.state == DataNode.State._NEW)
                        {
                            allEntriesAreDefault = true;
                            foreach (DataAttribute daEntry in dn.entries)
                            {
                                if (daEntry.state != DataAttribute.State._DEFAULT)
                                {
                                    allEntriesAreDefault = false;
                                    break;
                                }
                            }
                            foreach (KeyValuePair<String, DataNode> pair in dn.childs)
                            {
                                if (pair.Value.state != DataNode.State._DEFAULT)
                                {
                                    allEntriesAreDefault = false;
                                    break;
                                }
                            }
                            if (allEntriesAreDefault)
                            {
                                dn.state = DataNode.State._DEFAULT;
                            }
                        }
                    }
                }
            }
        }

       

        /// <summary>
        /// Undoes _DEFAULT marks across the whole subtree without consulting any default tree:
        /// every _DEFAULT entry and child node turns back into _NEW, depth first. The passed root's
        /// own state is not changed, and _DELETE marks set by ConfigFilterOutDefaultValues2 stay as
        /// they are.
        /// </summary>
        public static void ConfigFilterOutDefaultValuesRevert(DataNode dnRootProfile)
        {
            foreach (DataAttribute da in dnRootProfile.entries)
            {
                if (da.state == DataAttribute.State._DEFAULT)
                {
                    da.state = DataAttribute.State._NEW;
                }
            }

            DataNode dn;
            foreach (KeyValuePair<String, DataNode> pair in dnRootProfile.childs)
            {
                dn = pair.Value;
                ConfigFilterOutDefaultValuesRevert(dn);
                if (dn.state == DataNode.State._DEFAULT)
                {
                    dn.state = DataNode.State._NEW;
                }
            }
        }

        /// <summary>
        /// Writes default values and ensures that all necessary keys are in the rootProfile.
        /// </summary>
        /// <param name="dnRootProfile">Final Profile</param>
        /// <param name="dnHardcodedConfiguration">Hard-coded default configuration</param>
        /// <param name="withWildcards">Set it to true if dnHardcodedConfiguration contains '*' wildcards in DN</param>
        public static void ConfigAssignDefaultValues(DataNode dnRootProfile, DataNode dnHardcodedConfiguration, bool withWildcards)
        {
            // Walks the profile and hard-coded trees together. Missing entries and children are
            // created as _NEW from the defaults unless flagged Hidden or NoDefaultValue, and names
            // that differ from the default only in case are corrected. An existing entry whose
            // value type differs from the default's throws. Children are recursed into, including
            // newly created ones, so a whole default subtree is copied into the profile.
            bool entryAlreadyExists;
            bool entryIsCaseInsensitivelySame;
            // Holds the profile entry matched to the current default: the exact match if there is
            // one, or else the first entry whose name equals it ignoring case.
            DataAttribute daErrorneouslyWithDifferentCases = null;
            ConfigFlags actConfigFlags;
            //Entries direkt im Root Verzeichnis Default Werte zuweisen wenn nicht existent
            foreach (DataAttribute daDefault in dnHardcodedConfiguration.entries)
            {
                entryAlreadyExists = false;
                entryIsCaseInsensitivelySame = true;
                daErrorneouslyWithDifferentCases = null;
                // An exact match ends the scan and wins over an earlier case-only match. A
                // case-only match keeps the scan going, because an exact match may still follow.
                foreach (DataAttribute da in dnRootProfile.entries)
                {
                    if (da.name == daDefault.name)
                    {
                        entryAlreadyExists = true;
                        entryIsCaseInsensitivelySame = true;
                        daErrorneouslyWithDifferentCases = da;
                        break;
                    }
                    else
                    {
                        // check if there is an Entry which differs only in its case from the daDefault.name
                        if (daErrorneouslyWithDifferentCases == null && da.name.ToLower().Equals(daDefault.name.ToLower()))
                        {
                            entryAlreadyExists = true;
                            entryIsCaseInsensitivelySame = false;
                            daErrorneouslyWithDifferentCases = da;
                        }
                    }
                }
                // The flags come from the default entry; zero leaves every bit clear.
                actConfigFlags = 0;
                if (daDefault.Flags != 0)
                {
                    actConfigFlags = (ConfigFlags)daDefault.Flags;
                }
                // The enum's underlying type is uint, so each "<= 0" test holds only when that bit
                // is clear.
                if (!entryAlreadyExists && ((actConfigFlags & ConfigFlags.NoDefaultValue) <= 0) && ((actConfigFlags & ConfigFlags.Hidden) <= 0))
                {
                    // Create keys which are not existent in the human readable or registry configuration
                    dnRootProfile.entries.Add(new DataAttribute(dnRootProfile, daDefault.name, daDefault.value, DataAttribute.State._NEW));
                }
                else
                {
                    // Runs for exact and case-only matches alike, whatever the flags. Example: if
                    // the default "Port" holds an int and the profile holds the string "80", the
                    // types differ and the exception names the entry's full path and the expected
                    // type.
                    if (entryAlreadyExists && daDefault.value.GetType() != daErrorneouslyWithDifferentCases.value.GetType())
                    {
                        throw (new Exception("ValueType Mismatch! " + Environment.NewLine + daErrorneouslyWithDifferentCases.containingDataNode.getFdn() + "\\" + daErrorneouslyWithDifferentCases.name + Environment.NewLine + daDefault.value.GetType().ToString() + " expected."));
                    }
                }
                // Example: default "Timeout" with profile "timeout"=30 adds "Timeout"=30 as _NEW,
                // keeping the profile's value, and marks "timeout" _DELETE. The type check above
                // has already passed for the kept value.
                if (!entryIsCaseInsensitivelySame)
                {
                    // Correct any case-erroneous values
                    dnRootProfile.entries.Add(new DataAttribute(dnRootProfile, daDefault.name, daErrorneouslyWithDifferentCases.value, DataAttribute.State._NEW));
                    daErrorneouslyWithDifferentCases.state = DataAttribute.State._DELETE;
                }
            }

            //Subkeys vom Root Verzeichnis durchsuchen nach den SubKeys die sie enthaelt
            KeyValuePair<String, DataNode> pair;
            bool containsKey;
            DataNode dn;
            DataNode dnChildDefault;
            String key;
            // In the children pass, pair, containsKey and the case flag are reset for each default
            // child.
            foreach (KeyValuePair<String, DataNode> dnChildDefaultPair in dnHardcodedConfiguration.childs)
            {
                containsKey = false;
                entryIsCaseInsensitivelySame = true;
                pair = new KeyValuePair<string, DataNode>();
                dn = null;
                dnChildDefault = dnChildDefaultPair.Value;
                // Wildcard keys only recurse into existing profile children with the prefix;
                // nothing is created or renamed for them. The two-argument overload passes false,
                // so there a key ending in '*' is matched as a literal name.
                if (withWildcards && dnChildDefaultPair.Key.EndsWith("*"))
                {
                    key = dnChildDefaultPair.Key.Substring(0, dnChildDefaultPair.Key.Length - 1);
                    foreach (KeyValuePair<String, DataNode> profileChildPair in dnRootProfile.childs)
                    {
                        if (profileChildPair.Key.StartsWith(key))
                        {
                            ConfigAssignDefaultValues(profileChildPair.Value, dnChildDefaultPair.Value, withWildcards);
                        }
                    }
                }
                else
                {
                    // An exact key match needs no repair; dn becomes the profile child to recurse
                    // into.
                    if (dnRootProfile.childs.ContainsKey(dnChildDefaultPair.Key))
                    {
                        dn = dnRootProfile.childs[dnChildDefaultPair.Key];
                        containsKey = true;
                    }
                    else
                    {
                        // Check if there is childs which differ only in its case
                        foreach (KeyValuePair<String, DataNode> profileChildPair in dnRootProfile.childs)
                        {
                            // Compares keys ignoring case. The loop breaks at the first match
                            // before rename runs, because rename re-keys this same dictionary and
                            // cannot do so while it is being enumerated.
                            if (String.Compare(dnChildDefaultPair.Key, profileChildPair.Key, true) == 0)
                            {
                                containsKey = true;
                                entryIsCaseInsensitivelySame = false;
                                pair = profileChildPair;
                                break;
                            }
                        }
                        if (containsKey && !entryIsCaseInsensitivelySame)
                        {
                            // rename re-keys the child under the default's exact spelling and
                            // marks it _MODIFIED unless it is _NEW.
                            pair.Value.rename(dnChildDefaultPair.Key);
                            dn = pair.Value;
                        }
                    }
                    actConfigFlags = 0;
                    if (dnChildDefaultPair.Value.flags != 0)
                    {
                        actConfigFlags = (ConfigFlags)(dnChildDefaultPair.Value.flags);
                    }
                    // A child missing in every spelling is created unless flagged Hidden or
                    // NoDefaultValue. The DataNode constructor already adds it to
                    // dnRootProfile.childs.
                    if (!containsKey && ((actConfigFlags & ConfigFlags.NoDefaultValue) <= 0) && ((actConfigFlags & ConfigFlags.Hidden) <= 0))
                    {
                        // Create subkeys which are not existent in the human readable or registry configuration
                        dn = new DataNode(dnRootProfile, dnChildDefaultPair.Key);
                        dn.state = DataNode.State._NEW;
                    }
                    // dn stays null only for a missing child that was not created, so that child's
                    // defaults are skipped too.
                    if (dn != null)
                    {
                        ConfigAssignDefaultValues(dn, dnChildDefault, withWildcards);
                    }
                }
            }
        }

        /// <summary>
        /// Passes no wildcards, so every default key is matched literally.
        /// </summary>
        public static void ConfigAssignDefaultValues(DataNode dnRootProfile, DataNode dnHardcodedConfiguration)
        {
            ConfigAssignDefaultValues(dnRootProfile, dnHardcodedConfiguration, false);
        }


        /// <summary>
        /// Follows dnPath one key at a time from rootDN, splitting on the provider's separator
        /// string with empty parts dropped. Leading, trailing or doubled separators are therefore
        /// ignored, and an empty path returns rootDN. A missing key returns null; with
        /// createTemporaryChildsIfNotExist set, a _TEMP node is created instead, and the
        /// constructor links it into its parent's childs. Example: path "a" + separator + "b" with
        /// only "a" present yields a new _TEMP "b" under "a". rootDN.dp must be set.
        /// </summary>
        public static DataNode GetSubDataNode(DataNode rootDN, String dnPath, bool createTemporaryChildsIfNotExist)
        {
            String[] path = dnPath.Split(new String[] { rootDN.dp.dnSeperator }, StringSplitOptions.RemoveEmptyEntries);
            DataNode dn = rootDN;

            foreach (String pathItem in path)
            {
                if (dn.childs.ContainsKey(pathItem))
                {
                    dn = dn.childs[pathItem];
                }
                else if (createTemporaryChildsIfNotExist)
                {
                    dn = new DataNode(dn, pathItem);
                    dn.state = DataNode.State._TEMP;
                }
                else
                {
                    return null;
                }
            }
            return dn;
        }

        #endregion Config

        #region Helper functions
        /// <summary>
        /// Compares element by element with string ==, so order matters and two null elements count
        /// as equal. Both arrays must be non-null.
        /// </summary>
        public static bool StringArrayEqual(string[] a, string[] b)
        {
            if (a.Length != b.Length)
            {
                return false;
            }
            for (int i = 0; i < a.Length; i++)
            {
                if (a[i] != b[i])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Values of different runtime types are never equal, so a boxed int 5 and a boxed uint 5
        /// differ. For int, string and string[] the contents are compared. Any other type falls
        /// back to reference comparison, so two separate boxes or arrays with equal contents
        /// compare unequal. Both arguments must be non-null, since GetType is called on each.
        /// </summary>
        public static bool objectValuesEquals(Object a, Object b)
        {
            if (a.GetType() == b.GetType())
            {
                if (a.GetType() == typeof(int))
                {
                    return ((int)a == (int)b);
                }
                else if (a.GetType() == typeof(String))
                {
                    return ((string)a == (String)b);
                }
                else if (a.GetType() == typeof(String[]))
                {
                    return StringArrayEqual((String[])a, (String[])b);
                }
                else
                {
                    return (a == b);
                }
            }
            return false;
        }

        #endregion Helper functions

        /// <summary>
        /// Maps one hex digit in either case to 0–15, so 'b' or 'B' gives 11; any other character
        /// throws.
        /// </summary>
        private int numFromHex(char b)
        {
            if ((b >= '0') && (b <= '9'))
            {
                return b - '0';
            }
            else if ((b >= 'a') && (b <= 'f'))
            {
                return b + 10 - 'a';
            }
            else if ((b >= 'A') && (b <= 'F'))
            {
                return b + 10 - 'A';
            }
            else
            {
                throw (new Exception("Can't convert"));
            }
        }

        /// <summary>
        /// Only a lower-case "0x" prefix selects hex parsing; anything else, including "0X", goes
        /// to the decimal parser. The hex result is reinterpreted as int, so "0xFFFFFFFF" gives -1
        /// in an unchecked context. On failure num is 0.
        /// </summary>
        public static bool tryIntFromHexOrIntText(String text, out int num)
        {
            uint uintVal;
            if (text.StartsWith("0x"))
            {
                if (!tryHexToUint32(text, out uintVal))
                {
                    num = 0;
                    return false;
                }
                num = (int)uintVal;
                return true;
            }
            else
            {
                int ret;
                if (!tryIntFromText(text, out ret))
                {
                    num = 0;
                    return false;
                }
                num = ret;
                return true;
            }
        }


        /// <summary>
        /// Tries Int32 first, then UInt32 for values above Int32.MaxValue, which are reinterpreted
        /// as negative ints: "4294967295" gives -1 and "2147483648" gives Int32.MinValue. On
        /// failure num is 0.
        /// </summary>
        public static Boolean tryIntFromText(String text,out int num)
        {
            Int32 int32val;
            if (Int32.TryParse(text, out int32val))
            {
                num = int32val;
                return true;
            }
            UInt32 uint32val;
            if (UInt32.TryParse(text, out uint32val))
            {
                num = (int)uint32val;
                return true;
            }
            num = 0;
            return false;
        }

		/// <summary>
		/// Throwing variant of tryIntFromText, accepting the same signed and unsigned range.
		/// </summary>
		public static int intFromText(string text)
		{
            int num;
            if (!tryIntFromText(text,out num))
            {
                throw(new Exception("Can't convert"));
            }
            return num;
		}

		/// <summary>
		/// Accepts at most 10 characters, counting any prefix. The text is lower-cased and an
		/// optional "0x" is stripped. Each digit shifts the total left four bits and adds its
		/// value, so "0x1F" gives 1, then 16 + 15 = 31. Any non-hex character throws.
		/// </summary>
		public static uint UintFromHex(string text)
		{
			uint num = 0;
			if (text.Length>10)
				throw(new Exception("Can't convert"));
			text = text.ToLower();
			if (text.StartsWith("0x"))
				text = text.Substring(2);
			foreach(char b in text)
			{
				num <<= 4;
				if ((b >= '0') && (b <= '9'))
				{
					num+= (uint)(b - '0');
					continue;
				}
				else if ((b >= 'a') && (b <= 'f'))
				{
					num+= (uint)(b + 10 - 'a');
					continue;
				}
				else
					throw(new Exception("Can't convert"));
			}
			return num;
		}

        /// <summary>
        /// Non-throwing twin of UintFromHex with the same rules. It returns false for text over 10
        /// characters or for any non-hex digit, leaving result holding the digits read so far;
        /// "0x1F" yields 31.
        /// </summary>
        public static bool tryHexToUint32(string text,out uint result)
        {
            result = 0;
            if (text.Length > 10)
                return false;
            text = text.ToLower();
            if (text.StartsWith("0x"))
                text = text.Substring(2);
            foreach (char b in text)
            {
                result <<= 4;
                if ((b >= '0') && (b <= '9'))
                {
                    result += (uint)(b - '0');
                    continue;
                }
                else if ((b >= 'a') && (b <= 'f'))
                {
                    result += (uint)(b + 10 - 'a');
                    continue;
                }
                else
                    return false;
            }
            return true;
        }
	}
}
