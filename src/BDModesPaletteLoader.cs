/*
 * Points the inherited resource palette loader at the XML resource for a diagram palette bound to
 * the Modes keyword; it keeps no state.
 */
using System.ComponentModel.Composition;
using NationalInstruments;
using NationalInstruments.ExecutionFramework;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Persistence;
using NationalInstruments.Core;

namespace NationalInstruments.XNET.Plugin.Refnums
{
	[ExportPaletteLoader("Diagram")]
	[PartCreationPolicy(CreationPolicy.Shared)]
	[PartMetadata("ExportIdentifier", "ProductLevel:Base")]
	[BindsToKeyword("Modes")]
    public class BDModesPaletteLoader : ResourcePaletteLoader
	{
		/// <summary>
		/// The resource path.
		/// </summary>
		protected override string ResourcePath
		{
			get
			{
				// This is a full dotted resource name that shares its prefix with the .rcx
				// resource path.
				return "NationalInstruments.XNET.Plugin.Resources.XNETRefnumsBDModesPalette.xml";
			}
		}
	}
}
