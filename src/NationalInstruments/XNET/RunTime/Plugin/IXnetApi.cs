using System.Text;
using static NationalInstruments.XNET.RunTime.Plugin.NixlvApi;

namespace NationalInstruments.XNET.RunTime.Plugin
{
    /// <summary>
    /// The driver calls that list resources; imported through MEF by the configuration pane and
    /// the name-control provider.
    /// </summary>
    public interface IXnetApi
    {
        int NixlvGetResourcesLength(XNETConnType connType, uint target, XNETRefClass refClass, string filter, out uint size);

        int NixlvGetResources(XNETConnType connType, uint target, XNETRefClass refClass, string filter, StringBuilder resources);
    }
}
