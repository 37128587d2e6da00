/*
 * Checks what the plugin assembly exports: one palette loader for each palette and keyword pair,
 * whose XML holds the expected item, the list of classes loaded from the RCX, and the namespace
 * schema found by its URI.
 */
using System.Linq;
using NationalInstruments.Composition;
using NationalInstruments.SourceModel;
using NationalInstruments.XNET.Plugin.Refnums;
using Xunit;

namespace NationalInstruments.XNET.Plugin.Tests
{
    public class PluginTests
    {
        [Theory]
        [InlineData("Diagram", "NativeTarget", "Constant", "XNET Frame")]
        [InlineData("Diagram", "Modes", "Constant", "XNET Cluster")]
        [InlineData("Diagram", "xnetUdrFieldConstantsPaletteIdentifier", "Constant", "XNET Signal")]
        [InlineData("Panel", null, "Control", "XNET Frame")]
        [InlineData("Panel", "xnetUdrFieldControlsPaletteIdentifier", "Control", "XNET Signal")]
        public void EachPaletteLoaderLoadsItsItems(string paletteName, string keyword, string kind, string udrClass)
        {
            // Single throws unless exactly one loader matches. A null keyword selects the loader
            // that has no keywords.
            var loader = TestData.NewHost().GetExportedValues<ResourcePaletteLoader>().Single(l => l.PaletteName == paletteName && (keyword == null ? !l.Keywords.Any() : l.Keywords.Contains(keyword)));

            var items = loader.Load().Root.Elements("Item");

            // Casting a missing attribute to string gives null, so an item without Kind or Class
            // simply fails to match.
            Assert.Contains(items, item => (string)item.Attribute("Kind") == kind && (string)item.Attribute("Class") == udrClass);
        }

        [Fact]
        public void RcxDefinesTheXnetClasses()
        {
            // Assert.Equal compares sequences in order, so the class order matters as well as the
            // set.
            Assert.Equal(
                new[] { "XNET Database", "XNET Cluster", "XNET Frame", "XNET Signal", "XNET PDU", "XNET ECU", "XNET LIN Schedule", "XNET Interface" },
                TestData.NewHost().LoadRcxClasses());
        }

        [Fact]
        public void NamespaceSchemaIsFoundByItsUri()
        {
            var schema = TestData.NewHost().FindNamespaceSchema("http://www.ni.com/XNET.Plugin.Refnums.Design");

            Assert.IsType<XNETNamespaceSchema>(schema);
            Assert.Equal("XNETRefnums", schema.FeatureSetName);
            // The version comes from the ParsableNamespaceSchema attribute on the schema type, not
            // from the schema object.
            Assert.Equal("15.4.0d15", schema.GetType().GetCustomAttributes(false).OfType<SourceModel.Persistence.ParsableNamespaceSchemaAttribute>().Single().Version);
        }
    }
}
