using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using NationalInstruments.MocCommon.SourceModel;
using static NationalInstruments.XNET.RunTime.Plugin.NixlvApi;

namespace NationalInstruments.XNET.RunTime.Plugin
{
    /// <summary>
    /// Lists the driver's names of an xnet database class in the selected database.
    /// </summary>
    public class NameControlProviderImpl
    {
        private static readonly Dictionary<string, XNETRefClass> RefClasses = new Dictionary<string, XNETRefClass>
        {
            { "XNET Database", XNETRefClass.XNETRefTypeCanFrameDatabase },
            { "XNET Cluster", XNETRefClass.XNETRefTypeCluster },
            { "XNET Frame", XNETRefClass.XNETRefTypeFrame },
            { "XNET Signal", XNETRefClass.XNETRefTypeSignal },
            { "XNET PDU", XNETRefClass.XNETRefTypePdu },
            { "XNET ECU", XNETRefClass.XNETRefTypeEcu },
            { "XNET LIN Schedule", XNETRefClass.XNETRefTypeLinSchedule },
        };

        /// <summary>
        /// The database that the last list was made for; null before the first list.
        /// </summary>
        private string listedDatabase;

        public IXnetApi XnetApi { get; set; }

        /// <summary>
        /// The database that lists are made for.
        /// </summary>
        public string DatabaseSelection { get; set; } = string.Empty;

        public IEnumerable<string> SupportedUdrClasses => RefClasses.Keys;

        public IEnumerable<string> SupportedUdrNamespaces => new[] { "xnet" };

        /// <summary>
        /// An item value "name\ndatabase" selects its database.
        /// </summary>
        public void ValueUpdated(InstanceDataDictionary instanceData, string selectedResource, INameControlTarget target)
        {
            string[] lines = (selectedResource ?? string.Empty).Split('\n');
            if (lines.Length > 1)
            {
                this.DatabaseSelection = lines[1];
            }
        }

        public bool HaveResourcesChanged(InstanceDataDictionary instanceData, INameControlTarget target)
        {
            return this.DatabaseSelection != this.listedDatabase;
        }

        /// <summary>
        /// Items of a database (frames, signals, PDUs, ECUs, LIN schedules) get the value
        /// "name\ndatabase"; databases and clusters get their name. A driver error gives no names.
        /// </summary>
        public Task<IEnumerable<IONameControlResource>> GetResourcesAsync(InstanceDataDictionary instanceData, INameControlTarget target, XNETConnType connType)
        {
            string database = this.DatabaseSelection;
            this.listedDatabase = database;
            XNETRefClass refClass = RefClasses[instanceData.UdrClass];
            bool isItem = refClass != XNETRefClass.XNETRefTypeCanFrameDatabase && refClass != XNETRefClass.XNETRefTypeCluster;
            return Task.Run(() =>
            {
                uint size;
                if (this.XnetApi.NixlvGetResourcesLength(connType, 0, refClass, database, out size) < 0)
                {
                    return Enumerable.Empty<IONameControlResource>();
                }
                StringBuilder names = new StringBuilder((int)size);
                if (this.XnetApi.NixlvGetResources(connType, 0, refClass, database, names) < 0)
                {
                    return Enumerable.Empty<IONameControlResource>();
                }
                return names.ToString().Split(',').Where(name => name.Length > 0)
                    .Select(name => new IONameControlResource(name, isItem ? name + "\n" + database : name)).ToList();
            });
        }

        public NineGridData GetIcon(InstanceDataDictionary instanceData, string selectedResource, NameControlIconSize iconSize, INameControlTarget target, Type type)
        {
            return new NineGridData(ResourceHelpers.LoadImage(type, type.Namespace + ".Resources.XNetDbEd.ico"));
        }
    }
}
