/*
 * Supplies the base Panel palette from an XML resource, returning only its name for the inherited
 * resource palette loader to read.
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
	/// Unlike the other palette loaders here, this class declares no keyword binding.
	/// </summary>
	[ExportPaletteLoader("Panel")]
	[PartCreationPolicy(CreationPolicy.Shared)]
	[PartMetadata("ExportIdentifier", "ProductLevel:Base")]
    public class FPPaletteLoader : ResourcePaletteLoader
	{
		/// <summary>
		/// The resource path.
		/// </summary>
		protected override string ResourcePath
		{
			get
			{
                return "NationalInstruments.XNET.Plugin.Resources.XNETRefnumsFPPalette.xml";
			}
		}
	}
}
