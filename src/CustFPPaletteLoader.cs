/*
 * Supplies a Panel palette bound to the xnetUdrFieldControlsPaletteIdentifier keyword by returning
 * an XML resource name for the inherited resource palette loader to read.
 */
using System.ComponentModel.Composition;
using NationalInstruments;
using NationalInstruments.ExecutionFramework;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Persistence;
using NationalInstruments.Core;

namespace NationalInstruments.XNET.Plugin.Refnums
{
	[ExportPaletteLoader("Panel")]
	[PartCreationPolicy(CreationPolicy.Shared)]
	[PartMetadata("ExportIdentifier", "ProductLevel:Base")]
    [BindsToKeyword("xnetUdrFieldControlsPaletteIdentifier")]
	public class CustFPPaletteLoader : ResourcePaletteLoader
	{
		/// <summary>
		/// The resource path.
		/// </summary>
		protected override string ResourcePath
		{
			get
			{
                // Only the FP segment distinguishes this name from the diagram customization
                // resource.
                return "NationalInstruments.XNET.Plugin.Resources.xnet_FPCustomizations.xml";
			}
		}
	}
}
