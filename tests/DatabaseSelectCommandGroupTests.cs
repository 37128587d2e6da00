/*
 * Tests the database combo and the edit button that are pushed onto an I/O name constant. Each
 * test builds a constant whose provider comes from the desktop target's envoy, presents it on the
 * host, finds commands by label in the recorded context, and runs them as a click would, after
 * first setting the combo's Chosen value. Browse drives the real file dialog by feeding an xdotool
 * script over standard input. EditDatabase waits for the log file that the external editor writes.
 * Aliases live in NixlvApi's static table and the chosen cluster in the group's static This, so
 * these tests depend on the assembly-wide serial run set in TestData.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NationalInstruments.Composition;
using NationalInstruments.Controls;
using NationalInstruments.Controls.Design;
using NationalInstruments.DataTypes;
using NationalInstruments.MocCommon.Design;
using NationalInstruments.MocCommon.SourceModel;
using NationalInstruments.Shell;
using NationalInstruments.SourceModel.Envoys;
using NationalInstruments.XNET.Plugin.Refnums;
using NationalInstruments.XNET.RunTime.Plugin;
using Xunit;

namespace NationalInstruments.XNET.Plugin.Tests
{
    public class DatabaseSelectCommandGroupTests
    {
        /// <summary>
        /// xUnit makes a new instance of the class for each test, so each test composes its own
        /// host.
        /// </summary>
        private readonly CompositionHost host = TestData.NewHost();

        /// <summary>
        /// QueryService finds the provider factory bound to the desktop target keyword. The value
        /// passed in is a frame name and a database alias joined by a newline, as in
        /// "Frame1\nMotor".
        /// </summary>
        private IONameConstantViewModel Constant(string udrClass, string value)
        {
            var provider = new Envoy(this.host, "InProcessNativeDesktopTarget").QueryService<INameControlProvider>();
            return new IONameConstantViewModel(new NIType("xnet", udrClass), value, (EditorNameControlProviderBase)provider);
        }

        [Fact]
        public void ItemConstantGetsTheDatabaseComboAndDatabaseConstantOnlyTheButton()
        {
            // Register writes Motor.dbc with one frame, EngineData, and adds it under the alias
            // Motor at 500000.
            TestData.Register("Motor", "EngineData");
            TestData.Register("Body", "Doors");

            var context = this.host.Present(this.Constant("XNET Frame", "Frame1\nMotor"));

            var combo = context.Find("Select Database");
            var choices = (ChoiceCommandParameter)combo.Parameter;
            // The placement is the scope stack joined outer-first: the configuration pane scope,
            // then the group's label.
            Assert.Equal("Configuration Pane/XNET I/O Ctl", combo.Placement);
            Assert.IsType<ChoiceComboBoxFactory>(combo.VisualFactory);
            var labels = choices.Choices.Select(c => c.Label).ToList();
            // Every label except the last must already be in sorted order. The last label must be
            // the browse entry, so it is not part of the sort check.
            Assert.Equal(labels.Take(labels.Count - 1).OrderBy(l => l), labels.Take(labels.Count - 1));
            Assert.Contains("Body", labels);
            Assert.Equal("<Browse ....>", labels.Last());
            // The selection follows the database part of the constant's value, "Motor" from
            // "Frame1\nMotor".
            Assert.Equal("Motor", choices.SelectedChoice.Label);
            Assert.Equal("Configuration Pane/XNET I/O Ctl", context.Find("Edit Database").Placement);

            // A database constant gets only the edit button and no combo.
            context = this.host.Present(this.Constant("XNET Database", "Motor"));
            Assert.Null(context.Find("Select Database"));
            Assert.NotNull(context.Find("Edit Database"));
        }

        [Fact]
        public async Task ChosenDatabaseIsPushedToTheProvider()
        {
            TestData.Register("Motor", "EngineData");
            TestData.Register("Body", "Doors");
            var constant = this.Constant("XNET Frame", "Frame1\nMotor");
            var context = this.host.Present(constant);
            var combo = context.Find("Select Database");

            ((ChoiceCommandParameter)combo.Parameter).Chosen = "Body";
            context.Execute(combo);

            Assert.Equal("Body", DatabaseSelectCommandGroup.This.UserSelectedCluster);
            // After the choice, the provider reports a change, and its list holds Body's only
            // frame as "Doors\nBody".
            Assert.True(constant.Provider.HaveResourcesChanged(constant.InstanceData, null));
            Assert.Equal(new[] { "Doors\nBody" }, (await constant.Provider.GetResourcesAsync(constant.InstanceData, null)).Select(r => r.Value));
        }

        [Fact]
        public void BrowseRegistersTheChosenFileUnderACleanedAlias()
        {
            // The first file has the CAN FD bus type attribute, the second is plain DBC, and the
            // third is not a DBC file.
            string canFd = TestData.WriteDbc("Body FD-1.x.dbc", true, "Doors");
            string plain = TestData.WriteDbc("Chassis.dbc", false, "Brakes");
            string other = TestData.WriteDbc("Gateway.xml", false);
            var context = this.host.Present(this.Constant("XNET Frame", "Frame1\nMotor"));
            var combo = context.Find("Select Database");

            Browse(context, combo, canFd);
            // The alias drops the extension and the inner dot, so "Body FD-1.x.dbc" is registered
            // as "Body FD-1x". The expected rates are 250000 for the CAN FD file, 500000 for the
            // plain one and 0 for the non-DBC file.
            Assert.Equal((canFd, 250000UL), NixlvApi.Aliases["Body FD-1x"]);
            Assert.Equal("Body FD-1x", ((ChoiceCommandParameter)combo.Parameter).SelectedChoice.Label);
            Assert.Equal("Body FD-1x", DatabaseSelectCommandGroup.This.NameProvider.DatabaseSelection);

            Browse(context, combo, plain);
            Assert.Equal((plain, 500000UL), NixlvApi.Aliases["Chassis"]);
            Browse(context, combo, other);
            Assert.Equal((other, 0UL), NixlvApi.Aliases["Gateway"]);

            // Escape cancels the dialog, and the snapshot is taken first so the test can check
            // that the alias keys stay exactly the same.
            var aliases = NixlvApi.Aliases.Keys.ToList();
            Browse(context, combo, null);
            Assert.Equal(aliases, NixlvApi.Aliases.Keys);
        }

        [Fact]
        public void EditDatabaseStartsTheEditorWithTheDatabase()
        {
            // The test expects the part after the dot to be left out of the database name. The
            // ":memory:" database opens the editor with no database.
            Assert.Equal("XNetDbEd: open Motor", this.EditDatabase("Frame1\nMotor.CAN1"));
            Assert.Equal("XNetDbEd: open (no database)", this.EditDatabase("Frame1\n:memory:"));
        }

        /// <summary>
        /// Chooses Browse and answers the file dialog as a user would: the path and Enter, or Escape.
        /// </summary>
        private static void Browse(CommandPresentationContext context, ShellCommandInstance combo, string path)
        {
            ((ChoiceCommandParameter)combo.Parameter).Chosen = "<Browse ....>";
            // The path is quoted, so a name with spaces is typed as one argument. The --delay
            // value is the number of milliseconds between keystrokes.
            string answer = path == null ? "key Escape" : $"type --delay 10 \"{path}\"\nkey Return";
            // The "-" argument makes xdotool read its commands from standard input. Redirecting
            // that input requires UseShellExecute to be false.
            using (var user = Process.Start(new ProcessStartInfo("xdotool", "-") { UseShellExecute = false, RedirectStandardInput = true }))
            {
                // search --sync blocks until a visible window named exactly "Open" appears.
                // Because the script is started and its input closed before Execute, it is already
                // waiting when the dialog opens.
                user.StandardInput.Write("search --sync --onlyvisible --maxdepth 1 --name ^Open$\nwindowfocus --sync\n" + answer);
                user.StandardInput.Close();
                context.Execute(combo);
                // Waiting for the script to exit makes sure typing has finished before the caller
                // asserts.
                user.WaitForExit();
            }
        }

        /// <summary>
        /// Clicks Edit Database for a frame constant and gives the line that the editor logged.
        /// </summary>
        private string EditDatabase(string value)
        {
            // The log is expected in an editor folder beside the runtime plugin assembly. It is
            // deleted first so that a log left from an earlier run is not read.
            string log = Path.Combine(Path.GetDirectoryName(typeof(NixlvApi).Assembly.Location), "editor", "XNetDbEd.log");
            File.Delete(log);
            var context = this.host.Present(this.Constant("XNET Frame", value));
            context.Execute(context.Find("Edit Database"));
            // Polls up to 100 times at 100 ms, about ten seconds. If the log never appears,
            // ReadAllText throws FileNotFoundException.
            for (int i = 0; i < 100 && !File.Exists(log); i++)
            {
                Thread.Sleep(100);
            }
            // Trim drops the trailing newline so the line can be compared exactly.
            return File.ReadAllText(log).Trim();
        }
    }
}
