// Stand-in for the bus-interface driver's API, which is not on these machines. It keeps an alias
// table in memory and reads each alias's database file as DBC text: BO_ frames, SG_ signals,
// BU_: ECUs and the BusType attribute. Every call returns a status, negative for an error.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace NationalInstruments.XNET.RunTime.Plugin
{
    public static class NixlvApi
    {
        private const int Error = -1074384758;

        private static readonly Dictionary<uint, string> databases = new Dictionary<uint, string>();
        private static readonly Dictionary<uint, string> clusters = new Dictionary<uint, string>();
        private static uint nextHandle = 1;

        public enum XNETConnType
        {
            XNETConnTypeLocal,
            XNETConnTypeRemoteSnmp,
        }

        public enum XNETRefClass
        {
            XNETRefTypeCanFrameDatabase,
            XNETRefTypeCluster,
            XNETRefTypeFrame,
            XNETRefTypeSignal,
            XNETRefTypePdu,
            XNETRefTypeEcu,
            XNETRefTypeLinSchedule,
        }

        public enum XNETPathType
        {
            XNETPathTypeXnetPlugin,
        }

        public enum XNETPathSubType
        {
            XNETPathSubTypeXnetPluginDlcInstall,
        }

        /// <summary>
        /// Registered aliases: the database file and the resync value of each.
        /// </summary>
        public static Dictionary<string, (string Path, ulong Resync)> Aliases { get; } = new Dictionary<string, (string, ulong)>();

        public static int NxdbAddAlias64(string alias, string path, ulong resync)
        {
            Aliases[alias] = (path, resync);
            return 0;
        }

        public static int NxdbRemoveAlias(string alias)
        {
            return Aliases.Remove(alias) ? 0 : Error;
        }

        public static int NxdbOpenDatabase(string alias, out uint database)
        {
            database = 0;
            if (!Aliases.TryGetValue(alias, out var entry) || !File.Exists(entry.Path))
            {
                return Error;
            }
            database = nextHandle++;
            databases[database] = entry.Path;
            return 0;
        }

        /// <summary>
        /// 100663298 on a database gives its cluster; 65651 on a cluster gives its CAN FD mode.
        /// </summary>
        public static int NxdbGetProperty(uint handle, uint property, uint size, out uint value)
        {
            value = 0;
            string path;
            if (property == 100663298u && databases.TryGetValue(handle, out path))
            {
                value = nextHandle++;
                clusters[value] = path;
                return 0;
            }
            if (property == 65651u && clusters.TryGetValue(handle, out path))
            {
                value = File.ReadAllText(path).Contains("BA_ \"BusType\" \"CAN FD\";") ? 1u : 0u;
                return 0;
            }
            return Error;
        }

        public static int NxdbCloseDatabase(uint database, uint closeAllRefs)
        {
            return databases.Remove(database) ? 0 : Error;
        }

        /// <summary>
        /// The size of the buffer that NixlvGetResources needs for the same request.
        /// </summary>
        public static int NixlvGetResourcesLength(XNETConnType connType, uint target, XNETRefClass refClass, string filter, out uint size)
        {
            int status = ListResources(refClass, filter, out string list);
            size = (uint)list.Length + 1;
            return status;
        }

        public static int NixlvGetResources(XNETConnType connType, uint target, XNETRefClass refClass, string filter, StringBuilder resources)
        {
            int status = ListResources(refClass, filter, out string list);
            resources.Append(list);
            return status;
        }

        /// <summary>
        /// The folder of this stand-in, ending in a separator.
        /// </summary>
        public static int XnetGetPath(XNETPathType pathType, XNETPathSubType subType, StringBuilder path, uint size)
        {
            path.Append(Path.GetDirectoryName(typeof(NixlvApi).Assembly.Location) + Path.DirectorySeparatorChar);
            return 0;
        }

        /// <summary>
        /// Databases list every alias; other classes list the names in the filter's database (the
        /// part before the first '.'), whose one cluster is named by its alias.
        /// </summary>
        private static int ListResources(XNETRefClass refClass, string filter, out string list)
        {
            list = string.Empty;
            if (refClass == XNETRefClass.XNETRefTypeCanFrameDatabase)
            {
                list = string.Join(",", Aliases.Keys);
                return 0;
            }
            string alias = (filter ?? string.Empty).Split('.')[0];
            if (!Aliases.TryGetValue(alias, out var entry) || !File.Exists(entry.Path))
            {
                return Error;
            }
            string pattern;
            switch (refClass)
            {
                case XNETRefClass.XNETRefTypeCluster: list = alias; return 0;
                case XNETRefClass.XNETRefTypeFrame:
                case XNETRefClass.XNETRefTypePdu: pattern = @"^BO_ \d+ (\w+)"; break;
                case XNETRefClass.XNETRefTypeSignal: pattern = @"^[ \t]*SG_ (\w+)"; break;
                case XNETRefClass.XNETRefTypeEcu: pattern = @"^BU_:(?:[ \t]+(\w+))*"; break;
                default: return 0;
            }
            var matches = Regex.Matches(File.ReadAllText(entry.Path), pattern, RegexOptions.Multiline).Cast<Match>();
            list = string.Join(",", matches.SelectMany(m => m.Groups[1].Captures.Cast<Capture>()).Select(c => c.Value));
            return 0;
        }
    }
}
