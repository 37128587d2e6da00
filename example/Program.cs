// The start: a short program that plays the host editor. It composes the plug-in with MEF from its
// own folder, prints what the plug-in supplies, then reads typed commands that place and select
// xnet elements and use the configuration pane, printing what the host would show after each.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Reflection;
using NationalInstruments.Composition;
using NationalInstruments.Controls;
using NationalInstruments.Controls.Design;
using NationalInstruments.Controls.Shell;
using NationalInstruments.Controls.SourceModel;
using NationalInstruments.DataTypes;
using NationalInstruments.MocCommon.Design;
using NationalInstruments.MocCommon.SourceModel;
using NationalInstruments.Shell;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Envoys;
using NationalInstruments.SourceModel.Persistence;

namespace NationalInstruments.XNET.Plugin.Example
{
    /// <summary>
    /// Keeps all session state in static fields, shared by the command handlers. Main composes the
    /// host and fills the class list once before reading any command. After that, each command
    /// changes the placements, the selection or the pane, and Show prints the result.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Every element placed in this session, in order, and never removed; the numbers printed
        /// by Place and typed after "select" are 1-based positions in this list.
        /// </summary>
        private static readonly List<Placement> Placed = new List<Placement>();
        private static CompositionHost host;
        private static List<string> classes;
        /// <summary>
        /// Binding keyword that Place passes to the Envoy; changing it affects only later
        /// placements, because each placement keeps the provider it was created with.
        /// </summary>
        private static string target = "InProcessNativeDesktopTarget";
        /// <summary>
        /// The elements that Show prints; Select replaces this list wholesale.
        /// </summary>
        private static List<Placement> selection = new List<Placement>();
        /// <summary>
        /// Stays null until the first placement or select, so "choose" and "click" fail with their
        /// own errors before then.
        /// </summary>
        private static CommandPresentationContext pane;

        [STAThread]
        public static void Main()
        {
            // Parts are discovered only in the program's own folder, so the plug-in assembly must
            // be copied next to the executable.
            host = new CompositionHost(new DirectoryCatalog(AppDomain.CurrentDomain.BaseDirectory));
            foreach (var palette in host.GetExportedValues<ResourcePaletteLoader>())
            {
                // Each palette Item is printed as "Kind Class"; a missing attribute prints as
                // empty text.
                var items = palette.Load().Root.Elements("Item").Select(item => $"{(string)item.Attribute("Kind")} {(string)item.Attribute("Class")}");
                Console.WriteLine($"palette {palette.PaletteName} [{string.Join(", ", palette.Keywords)}]: {string.Join(", ", items)}");
            }
            // Materialized once because LoadRcxClasses is lazy and would reload every rcx stream
            // each time Place searches the classes.
            classes = host.LoadRcxClasses().ToList();
            Console.WriteLine("rcx classes: " + string.Join(", ", classes));
            foreach (var schema in host.GetExportedValues<NamespaceSchema>())
            {
                var attribute = schema.GetType().GetCustomAttribute<ParsableNamespaceSchemaAttribute>();
                Console.WriteLine($"namespace schema {attribute.NamespaceName}, version {attribute.Version}, feature set {schema.FeatureSetName}");
            }

            string line;
            // Runs until standard input ends, for example at the end of a piped file.
            while ((line = Console.ReadLine()) != null)
            {
                // Any exception from a command, including the ArgumentExceptions thrown in Run, is
                // printed and the loop goes on; Show is skipped after a failed command because it
                // follows Run inside the same try.
                try
                {
                    Run(line.Trim());
                    Show();
                }
                catch (Exception e)
                {
                    Console.WriteLine("error: " + e.Message);
                }
            }
        }

        private static void Run(string line)
        {
            // Splits only at the first space: "control XNET Frame Msg1" gives "control" and "XNET
            // Frame Msg1". An empty line gives the word "" and ends in the unknown-command error.
            string[] words = line.Split(new[] { ' ' }, 2);
            string rest = words.Length > 1 ? words[1].Trim() : string.Empty;
            switch (words[0])
            {
                case "target":
                    target = rest != string.Empty ? rest : throw new ArgumentException("target needs a binding keyword");
                    break;
                case "constant":
                case "control":
                case "indicator":
                    Place(words[0], rest);
                    break;
                case "select":
                    // Numbers are checked while Select's ToList runs, so one bad number throws
                    // before the selection or the pane changes. Duplicates such as "select 1 1"
                    // are kept, and a bare "select" gives an empty selection.
                    Select(rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(n =>
                        int.TryParse(n, out int i) && i >= 1 && i <= Placed.Count ? Placed[i - 1] : throw new ArgumentException($"no element {n}")));
                    break;
                case "choose":
                    // Takes the first combo on the pane; a null pane falls through to the same
                    // error.
                    var combo = pane?.Added.FirstOrDefault(instance => instance.Parameter is ChoiceCommandParameter) ?? throw new ArgumentException("no database combo on the pane");
                    var choices = (ChoiceCommandParameter)combo.Parameter;
                    // Matches the label exactly as typed. Both SelectedChoice and Chosen are set
                    // before Execute runs.
                    choices.SelectedChoice = choices.Choices.FirstOrDefault(choice => choice.Label == rest) ?? throw new ArgumentException($"no choice '{rest}'");
                    choices.Chosen = choices.SelectedChoice.Value;
                    pane.Execute(combo);
                    break;
                case "click":
                    // Finds buttons and checkboxes by label; when several share a label, the first
                    // one added is used.
                    var clicked = pane?.Added.FirstOrDefault(instance => instance.Command.LabelTitle == rest && !(instance.Parameter is ChoiceCommandParameter)) ?? throw new ArgumentException($"no button or checkbox '{rest}' on the pane");
                    // Checked before toggling, so a disabled checkbox keeps its state.
                    if (!pane.CanExecute(clicked))
                    {
                        throw new ArgumentException($"'{rest}' is disabled");
                    }
                    if (clicked.Parameter is CheckableCommandParameter box)
                    {
                        // A null or false state becomes true, and true becomes false.
                        box.IsChecked = box.IsChecked != true;
                    }
                    pane.Execute(clicked);
                    break;
                default:
                    throw new ArgumentException($"unknown command '{words[0]}'");
            }
        }

        /// <summary>
        /// Places a constant, control or indicator of an rcx class on the current target and selects it alone.
        /// </summary>
        private static void Place(string kind, string rest)
        {
            // A class matches when it is the whole rest or is followed by a space, and the first
            // match in class order wins. "XNET Frame Msg1" gives the class "XNET Frame".
            string udrClass = classes.FirstOrDefault(c => rest == c || rest.StartsWith(c + " ")) ?? throw new ArgumentException($"no xnet class at '{rest}'");
            // The typed two characters \n become a real newline, so "XNET Signal Speed\nMyDb"
            // gives the value "Speed", a newline, then "MyDb".
            string value = rest.Substring(udrClass.Length).Trim().Replace("\\n", "\n");
            var type = new NIType("xnet", udrClass);
            // The as cast makes any other provider type null. Placement still goes ahead, and Show
            // then reports that this target has no provider.
            var provider = new Envoy(host, target).QueryService<INameControlProvider>() as EditorNameControlProviderBase;
            // Only "constant" makes a constant; "control" makes a control, and every other kind
            // reaching here becomes an indicator.
            var element = kind == "constant"
                ? new IONameConstantViewModel(type, value, provider)
                : (INameInstanceDataAccessor)new IONameControlViewModel(new IONameControlModel(type, value, kind == "control" ? Directionality.Control : Directionality.Indicator, provider));
            // Resources stays null, so the first Show always lists them.
            Placed.Add(new Placement { Element = element, Provider = provider });
            Console.WriteLine($"placed {Placed.Count}: {kind} {udrClass} on {target}");
            Select(new[] { Placed.Last() });
        }

        private static void Select(IEnumerable<Placement> elements)
        {
            selection = elements.ToList();
            // Builds a fresh pane each time, so combo and checkbox states come from the exported
            // command contents and are not carried over from the previous pane.
            pane = host.Present(selection.Select(p => (Design.IViewModel)p.Element).ToArray());
        }

        /// <summary>
        /// Prints the selected elements' resources, asked again when the provider says they changed, and the pane.
        /// </summary>
        private static void Show()
        {
            foreach (var placement in selection)
            {
                // Uses the same 1-based number that "select" accepts.
                string number = $"element {Placed.IndexOf(placement) + 1}";
                if (placement.Provider == null)
                {
                    Console.WriteLine($"{number}: no name-control provider on this target");
                    continue;
                }
                // Resources are listed on first display, and again whenever the provider reports a
                // change, for example after a new database is chosen. Both calls pass a null
                // target.
                if (placement.Resources == null || placement.Provider.HaveResourcesChanged(placement.Element.InstanceData, null))
                {
                    // Result blocks until the listing finishes; a faulted task throws here, and
                    // the loop in Main prints the error.
                    placement.Resources = placement.Provider.GetResourcesAsync(placement.Element.InstanceData, null).Result.Select(r => r.Text).ToList();
                }
                Console.WriteLine($"{number} resources: {string.Join(", ", placement.Resources)}");
            }
            // Prints nothing while no pane exists.
            foreach (var instance in pane?.Added ?? Enumerable.Empty<ShellCommandInstance>())
            {
                string shown = "button";
                if (instance.Parameter is ChoiceCommandParameter combo)
                {
                    shown = "combo: " + string.Join(", ", combo.Choices.Select(c => c == combo.SelectedChoice ? $"[{c.Label}]" : c.Label));
                }
                else if (instance.Parameter is CheckableCommandParameter box)
                {
                    shown = pane.CanExecute(instance) ? $"checkbox [{(box.IsChecked == true ? "x" : " ")}]" : "checkbox, disabled";
                }
                Console.WriteLine($"{instance.Placement}: {instance.Command.LabelTitle} {shown}");
            }
        }

        /// <summary>
        /// Pairs an element with the provider found when it was placed and the resource texts last
        /// listed for it.
        /// </summary>
        private class Placement
        {
            public INameInstanceDataAccessor Element { get; set; }

            public EditorNameControlProviderBase Provider { get; set; }

            public List<string> Resources { get; set; }
        }
    }
}
