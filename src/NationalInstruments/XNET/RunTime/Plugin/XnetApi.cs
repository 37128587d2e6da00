/*
 * Exported through MEF as the IXnetApi part, each method passes its arguments, including the out
 * size and the caller's StringBuilder, straight to the static NixlvApi function of the same name
 * and returns its status unchanged.
 */
using System.ComponentModel.Composition;
using System.Text;
using static NationalInstruments.XNET.RunTime.Plugin.NixlvApi;

namespace NationalInstruments.XNET.RunTime.Plugin
{
    /// <summary>
    /// Calls the driver directly.
    /// </summary>
    [Export(typeof(IXnetApi))]
    public class XnetApi : IXnetApi
    {
        public int NixlvGetResourcesLength(XNETConnType connType, uint target, XNETRefClass refClass, string filter, out uint size)
        {
            return NixlvApi.NixlvGetResourcesLength(connType, target, refClass, filter, out size);
        }

        public int NixlvGetResources(XNETConnType connType, uint target, XNETRefClass refClass, string filter, StringBuilder resources)
        {
            return NixlvApi.NixlvGetResources(connType, target, refClass, filter, resources);
        }
    }
}
