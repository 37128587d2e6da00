/*
 * Registers an envoy service factory that provides the name control provider for "xnet" on the
 * keyword-bound execution targets. Each service is an EditorNameControlProvider created through
 * the host.
 */
using NationalInstruments.Core;
using NationalInstruments.ExecutionFramework;
using NationalInstruments.MocCommon.SourceModel;
using NationalInstruments.SourceModel.Envoys;

namespace NationalInstruments.XNET.Plugin.Refnums
{
    [ExportEnvoyServiceFactory(typeof(INameControlProvider))]
    [ProvidedInterface(typeof(INameControlResourceDependencyProvider))]
    [BindsToKeyword("InProcessNativeDesktopTarget", "")]
    [BindsToKeyword("RemoteExecutionTarget")]
    [ExportNameControlProvider("xnet")]
    public class NameControlProviderFactory : EnvoyServiceFactory
    {
        protected override EnvoyService CreateService()
        {
            // Creating the service through the host, not with new, lets the host supply its
            // dependencies.
            return Host.CreateInstance<EditorNameControlProvider>();
        }
    }
}
