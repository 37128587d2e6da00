/*
 * Tests the name control provider that an envoy serves for each target keyword. On the desktop
 * target, the provider lists the frames of the selected database as "frame\nalias" values and
 * flags a change until the list is fetched. A remote target is expected to call the native API
 * with the remote SNMP connection type. A target bound to no factory gets null from QueryService.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using NationalInstruments.Composition;
using NationalInstruments.DataTypes;
using NationalInstruments.MocCommon.SourceModel;
using NationalInstruments.SourceModel.Envoys;
using NationalInstruments.XNET.Plugin.Refnums;
using NationalInstruments.XNET.RunTime.Plugin;
using Xunit;
using static NationalInstruments.XNET.RunTime.Plugin.NixlvApi;

namespace NationalInstruments.XNET.Plugin.Tests
{
    public class NameControlProviderTests
    {
        private static readonly InstanceDataDictionary Frame = new InstanceDataDictionary(new NIType("xnet", "XNET Frame"));

        [Fact]
        public async Task DesktopProviderListsTheSelectedDatabaseAndFollowsANewSelection()
        {
            TestData.Register("Motor", "EngineData", "Throttle");
            TestData.Register("Body", "Doors");
            var provider = (EditorNameControlProvider)new Envoy(TestData.NewHost(), "InProcessNativeDesktopTarget").QueryService<INameControlProvider>();

            // ValueUpdated takes the database from the value's second part, Motor here, and marks
            // the resources as changed.
            provider.ValueUpdated(Frame, "EngineData\nMotor", null);
            Assert.True(provider.HaveResourcesChanged(Frame, null));
            Assert.Equal(new[] { "EngineData\nMotor", "Throttle\nMotor" }, (await provider.GetResourcesAsync(Frame, null)).Select(r => r.Value));
            // Fetching the resources clears the change flag.
            Assert.False(provider.HaveResourcesChanged(Frame, null));
            Assert.NotNull(provider.GetIcon(Frame, "EngineData\nMotor", NameControlIconSize.Small, null).Image);

            provider.DatabaseSelection = "Body";
            Assert.True(provider.HaveResourcesChanged(Frame, null));
            Assert.Equal(new[] { "Doors\nBody" }, (await provider.GetResourcesAsync(Frame, null)).Select(r => r.Value));

            // An alias that was never registered gives an empty list rather than an error.
            provider.DatabaseSelection = "Unregistered";
            Assert.Empty(await provider.GetResourcesAsync(Frame, null));
        }

        [Fact]
        public async Task RemoteTargetAsksOverRemoteSnmpAndOtherTargetsGetNoProvider()
        {
            // The catalog holds only the factory and the recording API, so composition supplies
            // RecordingXnetApi as the provider's IXnetApi.
            var host = new CompositionHost(new TypeCatalog(typeof(NameControlProviderFactory), typeof(RecordingXnetApi)));
            var provider = (EditorNameControlProvider)new Envoy(host, "RemoteExecutionTarget").QueryService<INameControlProvider>();

            await provider.GetResourcesAsync(Frame, null);

            // Two calls are expected, the length query and then the fetch, both with the remote
            // SNMP connection type.
            Assert.Equal(new List<XNETConnType> { XNETConnType.XNETConnTypeRemoteSnmp, XNETConnType.XNETConnTypeRemoteSnmp }, host.GetExportedValues<IXnetApi>().Cast<RecordingXnetApi>().Single().ConnTypes);
            // No factory is bound to "FpgaTarget", so FirstOrDefault in QueryService finds nothing
            // and null is returned.
            Assert.Null(new Envoy(host, "FpgaTarget").QueryService<INameControlProvider>());
        }

        [Export(typeof(IXnetApi))]
        public class RecordingXnetApi : IXnetApi
        {
            public List<XNETConnType> ConnTypes { get; } = new List<XNETConnType>();

            /// <summary>
            /// Reports a size of 1 with status 0, so the provider goes on to the second call.
            /// </summary>
            public int NixlvGetResourcesLength(XNETConnType connType, uint target, XNETRefClass refClass, string filter, out uint size)
            {
                this.ConnTypes.Add(connType);
                size = 1;
                return 0;
            }

            public int NixlvGetResources(XNETConnType connType, uint target, XNETRefClass refClass, string filter, StringBuilder resources)
            {
                this.ConnTypes.Add(connType);
                return 0;
            }
        }
    }
}
