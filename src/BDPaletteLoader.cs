/*
 * Registers a shared diagram palette loader, bound to the NativeTarget keyword, whose palette
 * entries are read from the embedded XML resource that ResourcePath names.
 */
using NationalInstruments.Core;
using NationalInstruments.SourceModel;
using System.ComponentModel.Composition;

namespace NationalInstruments.XNET.Plugin.Refnums
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    [ExportPaletteLoader("Diagram")]
    [PartMetadata("ExportIdentifier", "ProductLevel:Base")]
    [BindsToKeyword("NativeTarget")]
    public class BDPaletteLoader : ResourcePaletteLoader
    {
        protected override string ResourcePath
        {
            get { return "NationalInstruments.XNET.Plugin.Resources.XNETRefnumsBDPalette.xml"; }
        }
    }
}
