/*
 * Tests the "Allow undefined names" checkbox in the Filter Settings group. Each test presents one
 * or more constants or controls, finds the checkbox by label, sets its checked state on the
 * parameter, and executes it. It then checks the literal's AllowUndefinedValues flag and the
 * transactions committed through the view model's transaction manager.
 */
using System.Linq;
using NationalInstruments.Composition;
using NationalInstruments.Controls.Design;
using NationalInstruments.Controls.Shell;
using NationalInstruments.Controls.SourceModel;
using NationalInstruments.DataTypes;
using NationalInstruments.MocCommon.Design;
using NationalInstruments.MocCommon.SourceModel;
using NationalInstruments.Shell;
using NationalInstruments.SourceModel;
using Xunit;

namespace NationalInstruments.XNET.Plugin.Tests
{
    public class NameControlFilteringCommandContentTests
    {
        private readonly CompositionHost host = TestData.NewHost();

        private static IONameConstantViewModel Constant(string udrClass)
        {
            // A null provider is passed because these tests never ask for resources.
            return new IONameConstantViewModel(new NIType("xnet", udrClass), "Motor", null);
        }

        private (CommandPresentationContext, ShellCommandInstance) AllowUndefinedNames(params Design.IViewModel[] selection)
        {
            var context = this.host.Present(selection);
            // Find gives null when no command has that label, and the tuple then carries the null.
            return (context, context.Find("Allow undefined names"));
        }

        [Fact]
        public void CheckboxReflectsAndSetsTheClusterConstant()
        {
            var cluster = Constant("XNET Cluster");
            ((IONameConstant)cluster.Literal).AllowUndefinedValues = true;
            var (context, checkbox) = this.AllowUndefinedNames(cluster);
            var state = (CheckableCommandParameter)checkbox.Parameter;

            Assert.Equal("Configuration Pane/Filter Settings", checkbox.Placement);
            Assert.True(context.CanExecute(checkbox));
            Assert.True(state.IsChecked);

            // Execute applies the state stored in the parameter rather than toggling it, so
            // setting false and then executing clears the flag.
            state.IsChecked = false;
            context.Execute(checkbox);
            Assert.False(((IONameConstant)cluster.Literal).AllowUndefinedValues);
            // Exactly one user transaction, with this name, is expected to be committed.
            Assert.Equal(new[] { ("allow undefined names", TransactionPurpose.User) }, cluster.TransactionManager.Committed);
        }

        [Fact]
        public void ClusterIndicatorCannotBeConfigured()
        {
            // An indicator-direction cluster control is expected to disable the checkbox.
            var indicator = new IONameControlViewModel(new IONameControlModel(new NIType("xnet", "XNET Cluster"), "Motor", Directionality.Indicator, null));
            var (context, checkbox) = this.AllowUndefinedNames(indicator);

            Assert.False(context.CanExecute(checkbox));
        }

        [Fact]
        public void FrameAndClusterSelectedTogetherChangeTheCluster()
        {
            var frame = Constant("XNET Frame");
            var cluster = Constant("XNET Cluster");
            // With a frame and a cluster selected together, only the cluster's literal changes,
            // and the frame's manager records no commit.
            var (context, checkbox) = this.AllowUndefinedNames(frame, cluster);

            ((CheckableCommandParameter)checkbox.Parameter).IsChecked = true;
            context.Execute(checkbox);

            Assert.True(((IONameConstant)cluster.Literal).AllowUndefinedValues);
            Assert.False(((IONameConstant)frame.Literal).AllowUndefinedValues);
            Assert.Empty(frame.TransactionManager.Committed);
        }
    }
}
