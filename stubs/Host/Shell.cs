// Stand-in for the host editor's shell: commands, their parameters, and the presentation context
// in which pushed command content is laid out on the configuration pane.
using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.Composition;
using NationalInstruments.Controls.Shell;
using NationalInstruments.Core;
using NationalInstruments.Design;

namespace NationalInstruments.Controls
{
    public class ChoiceCommandParameterChoice
    {
        public ChoiceCommandParameterChoice(string label, object image, object value)
        {
            this.Label = label;
            this.Value = value;
        }

        public string Label { get; }

        public object Value { get; }
    }

    /// <summary>
    /// A combo's state: its choices, the one shown as selected, and the value the user chose.
    /// </summary>
    public class ChoiceCommandParameter : ICommandParameter
    {
        public ChoiceCommandParameter(ICommandEx command)
        {
        }

        public IEnumerable<ChoiceCommandParameterChoice> Choices { get; set; }

        public ChoiceCommandParameterChoice SelectedChoice { get; set; }

        public object Chosen { get; set; }

        public bool Executing { get; set; }
    }
}

namespace NationalInstruments.Controls.Shell
{
    public class CheckableCommandParameter : ICommandParameter
    {
        public bool? IsChecked { get; set; }

        public static void SetChecked(ICommandParameter parameter, bool isChecked)
        {
            ((CheckableCommandParameter)parameter).IsChecked = isChecked;
        }

        public static bool IsCheckedOrDefault(ICommandParameter parameter, bool defaultValue)
        {
            return (parameter as CheckableCommandParameter)?.IsChecked ?? defaultValue;
        }
    }
}

namespace NationalInstruments.Shell
{
    public class ShellRelayCommand : ICommandEx
    {
        private readonly Handler execute;

        public ShellRelayCommand(Handler execute = null)
        {
            this.execute = execute;
        }

        public delegate void Handler(ICommandParameter parameter, ICompositionHost host, DocumentEditSite site);

        public string UniqueId { get; set; }

        public string LabelTitle { get; set; }

        public string UIType { get; set; }

        public double Weight { get; set; }

        public object LargeImageSource { get; set; }

        public object SmallImageSource { get; set; }

        public virtual bool CanExecute(ICommandParameter parameter, IEnumerable<IViewModel> selection, ICompositionHost host, DocumentEditSite site)
        {
            return true;
        }

        public virtual void Execute(ICommandParameter parameter, IEnumerable<IViewModel> selection, ICompositionHost host, DocumentEditSite site)
        {
            this.execute?.Invoke(parameter, host, site);
        }
    }

    public class ShellSelectionRelayCommand : ShellRelayCommand
    {
        private readonly ExecuteHandler execute;
        private readonly CanExecuteHandler canExecute;

        public ShellSelectionRelayCommand(ExecuteHandler execute, CanExecuteHandler canExecute = null)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public delegate void ExecuteHandler(ICommandParameter parameter, IEnumerable<IViewModel> selection, ICompositionHost host, DocumentEditSite site);

        public delegate bool CanExecuteHandler(ICommandParameter parameter, IEnumerable<IViewModel> selection, ICompositionHost host, DocumentEditSite site);

        public override bool CanExecute(ICommandParameter parameter, IEnumerable<IViewModel> selection, ICompositionHost host, DocumentEditSite site)
        {
            return this.canExecute == null || this.canExecute(parameter, selection, host, site);
        }

        public override void Execute(ICommandParameter parameter, IEnumerable<IViewModel> selection, ICompositionHost host, DocumentEditSite site)
        {
            this.execute?.Invoke(parameter, selection, host, site);
        }
    }

    /// <summary>
    /// A command placed in pushed content, with its parameter, the visual factory that shows it and
    /// where it was placed ("Configuration Pane/group").
    /// </summary>
    public class ShellCommandInstance
    {
        public ShellCommandInstance(ICommandEx command, ICommandParameter parameter)
        {
            this.Command = command;
            this.Parameter = parameter;
        }

        public ICommandEx Command { get; }

        public ICommandParameter Parameter { get; }

        public object VisualFactory { get; internal set; }

        public string Placement { get; internal set; }
    }

    public interface IPushCommandContent
    {
        void CreateCommandContentForSelection(ICommandPresentationContext context);
    }

    public abstract class PushCommandContent : IPushCommandContent
    {
        public virtual void CreateCommandContentForElement(ICommandPresentationContext context)
        {
        }

        public virtual void CreateCommandContentForSelection(ICommandPresentationContext context)
        {
        }
    }

    public interface ICommandPresentationContext
    {
        IEnumerable<IViewModel> Selection { get; }

        IDisposable AddConfigurationPaneContent();

        IDisposable AddGroup(ICommandEx group);

        void Add(ICommandEx command);

        void Add(ShellCommandInstance commandInstance, object visualFactory);
    }

    /// <summary>
    /// Records what pushed content adds for a selection, and runs the added commands as a user's
    /// click would.
    /// </summary>
    public class CommandPresentationContext : ICommandPresentationContext, IDisposable
    {
        private readonly ICompositionHost host;
        private readonly Stack<string> scopes = new Stack<string>();

        public CommandPresentationContext(ICompositionHost host, params IViewModel[] selection)
        {
            this.host = host;
            this.Selection = selection;
        }

        public IEnumerable<IViewModel> Selection { get; }

        public List<ShellCommandInstance> Added { get; } = new List<ShellCommandInstance>();

        public IDisposable AddConfigurationPaneContent()
        {
            this.scopes.Push("Configuration Pane");
            return this;
        }

        public IDisposable AddGroup(ICommandEx group)
        {
            this.scopes.Push(group.LabelTitle);
            return this;
        }

        public void Dispose()
        {
            this.scopes.Pop();
        }

        public void Add(ICommandEx command)
        {
            this.Add(new ShellCommandInstance(command, command.UIType == "checkBox" ? new CheckableCommandParameter() : null), null);
        }

        public void Add(ShellCommandInstance commandInstance, object visualFactory)
        {
            commandInstance.VisualFactory = visualFactory;
            commandInstance.Placement = string.Join("/", this.scopes.Reverse());
            this.Added.Add(commandInstance);
        }

        public ShellCommandInstance Find(string label)
        {
            return this.Added.FirstOrDefault(instance => instance.Command.LabelTitle == label);
        }

        public bool CanExecute(ShellCommandInstance commandInstance)
        {
            return commandInstance.Command.CanExecute(commandInstance.Parameter, this.Selection, this.host, new DocumentEditSite());
        }

        public void Execute(ShellCommandInstance commandInstance)
        {
            commandInstance.Command.Execute(commandInstance.Parameter, this.Selection, this.host, new DocumentEditSite());
        }
    }
}
