/*
 * Supplies the diagram palette tied to the xnetUdrFieldConstantsPaletteIdentifier keyword by
 * giving the inherited resource palette loader the name of an XML resource.
 */
using System.ComponentModel.Composition;
using NationalInstruments;
using NationalInstruments.ExecutionFramework;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Persistence;
using NationalInstruments.Core;

namespace NationalInstruments.XNET.Plugin.Refnums
{
	/// <summary>
	/// The Shared creation policy gives all importers in a MEF container one instance.
	/// </summary>
	[ExportPaletteLoader("Diagram")]
	[PartCreationPolicy(CreationPolicy.Shared)]
	[PartMetadata("ExportIdentifier", "ProductLevel:Base")]
    [BindsToKeyword("xnetUdrFieldConstantsPaletteIdentifier")]
	public class CustBDPaletteLoader : ResourcePaletteLoader
	{
		/// <summary>
		/// The resource path.
		/// </summary>
		protected override string ResourcePath
		{
			get
			{
				return "NationalInstruments.XNET.Plugin.Resources.xnet_BDCustomizations.xml";
			}
		}
	}
}
