using System.ComponentModel.Composition;
using System.IO;
using System.Collections.Generic;
using NationalInstruments;
using NationalInstruments.VI.SourceModel;
using NationalInstruments.ExecutionFramework;
using NationalInstruments.SourceModel;

namespace NationalInstruments.XNET.Plugin.Refnums
{
    /// <summary>
    /// Plugin class to load XNET .Rcx file
    /// </summary>
    [PartMetadata("ExportIdentifier", "ProductLevel:Base")]
    [Export(typeof(IRcxProvider))]
    [UdrNamespace("xnet")]
    public class ProvideRcxStream : IRcxProvider
    {
        /// <summary>
        /// Prefix of manifest resource names in this assembly; the rcx name is built from it, so
        /// both must stay in step.
        /// </summary>
        public string RelativePathToResources
        {
            get
            {
                return "NationalInstruments.XNET.Plugin.Resources";
            }
        }

        /// <summary>
        /// Gets the streams that contain all data in rcx.
        /// </summary>
        /// <returns> The streams that contain the rcx data.</returns>
        public IEnumerable<Stream> LoadRcxStreams()
        {
            // retrieve Rcx stream in type's assembly
            yield return this.GetType().Assembly.GetManifestResourceStream(RelativePathToResources + ".xnet.rcx");
        }
    }
}
