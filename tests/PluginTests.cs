using System.ComponentModel.Composition.Hosting;
using System.Linq;
using NationalInstruments.Composition;
using NationalInstruments.XNET.Plugin.Refnums;
using Xunit;

namespace NationalInstruments.XNET.Plugin.Tests
{
    public class PluginTests
    {
        private static CompositionHost NewHost()
        {
            return new CompositionHost(new AssemblyCatalog(typeof(DatabaseSelectCommandGroup).Assembly));
        }

        [Fact]
        public void NamespaceSchemaIsFoundByItsUri()
        {
            var schema = NewHost().FindNamespaceSchema("http://www.ni.com/XNET.Plugin.Refnums.Design");

            Assert.IsType<XNETNamespaceSchema>(schema);
            Assert.Equal("XNETRefnums", schema.FeatureSetName);
            Assert.Equal("15.4.0d15", schema.GetType().GetCustomAttributes(false).OfType<SourceModel.Persistence.ParsableNamespaceSchemaAttribute>().Single().Version);
        }
    }
}
