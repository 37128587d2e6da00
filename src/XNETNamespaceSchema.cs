/*
 * Declares the persistence namespace schema for this assembly's types, tying the parsable
 * namespace name and current version to the executing assembly. The Shared creation policy gives
 * one instance per composition container.
 */
using System.ComponentModel.Composition;
using System.Reflection;
using NationalInstruments.SourceModel.Persistence;

namespace NationalInstruments.XNET.Plugin.Refnums
{
	[PartCreationPolicy(CreationPolicy.Shared)]
	[ParsableNamespaceSchema(ParsableNamespaceName, CurrentVersion)]
	public sealed class XNETNamespaceSchema : NamespaceSchema
	{
        public const string ParsableNamespaceName = "http://www.ni.com/XNET.Plugin.Refnums.Design";
        /// <summary>
        /// This version string is passed to the ParsableNamespaceSchema attribute along with the
        /// namespace name.
        /// </summary>
        public const string CurrentVersion = "15.4.0d15";

        public XNETNamespaceSchema()
            : base(Assembly.GetExecutingAssembly())
        {
        }

        public override string NamespaceName
        {
            get { return ParsableNamespaceName; }
        }

        public override string FeatureSetName
        {
            // This feature set name goes with the namespace name returned above.
            get { return "XNETRefnums"; }
        }
    }
}
