/*
 * Adds a checkbox to the configuration pane that turns "allow undefined names" on or off for a
 * selected name control or constant whose instance data has namespace "xnet" and class "XNET
 * Cluster". The push content methods show the group and checkbox only when exactly one such item
 * is selected. The can-execute handler reads the current flag into the checkbox. The execute
 * handler writes the checkbox state back inside a user transaction. Both handlers find their
 * target through one helper, which also rejects indicators.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using NationalInstruments;
using NationalInstruments.MocCommon.SourceModel;
using NationalInstruments.MocCommon.Design;
using NationalInstruments.Controls.Design;
using NationalInstruments.Controls.Shell;
using NationalInstruments.Controls.SourceModel;
using NationalInstruments.Shell;
using NationalInstruments.SourceModel;
using NationalInstruments.Core;
using NationalInstruments.Design;

namespace NationalInstruments.XNET.Plugin.Refnums
{
	[Export(typeof(IPushCommandContent))]
	public class NameControlFilteringCommandContent : PushCommandContent
	{
        #region Commands

        /// <summary>
        /// This group command has no execute handler. It only serves as the labelled container that
        /// holds the checkbox in the pane.
        /// </summary>
        internal static readonly ICommandEx IOControlFilterSettingsGroup = new ShellSelectionRelayCommand((ShellSelectionRelayCommand.ExecuteHandler)null)
        {
            LabelTitle = LocalizedRefnumStrings.FilterSettings,
            Weight = 0.1,
            UniqueId = "NI.XNET:Command.FilterSettingsGroup",
        };

        /// <summary>
        /// The checkbox's checked state is pushed in by the can-execute handler and read back by
        /// the execute handler.
        /// </summary>
        internal static readonly ICommandEx AllowUndefinedNamesCommand = new ShellSelectionRelayCommand(AllowUndefinedNamesExecute, AllowUndefinedNamesCanExecute)
        {
            UIType = "checkBox",
            LabelTitle = LocalizedRefnumStrings.AllowUndefinedNames,
            UniqueId = "NI.XNET:Command.AllowUndefinedNames",
        };

        #endregion

        #region PushCommandContent

        public override void CreateCommandContentForElement(ICommandPresentationContext context)
        {
            // The content is shown only for exactly one match. For example, with zero or two XNET
            // Cluster items selected, nothing is added.
            if (!(from vm in context.Selection.OfType<INameInstanceDataAccessor>() where vm.InstanceData != null && vm.InstanceData.UdrNamespace == "xnet" && vm.InstanceData.UdrClass == "XNET Cluster" select vm).HasExactly(1))
            {
                return;
            }
            // The nested scopes place the group inside the configuration pane and the checkbox
            // inside the group.
            using (context.AddConfigurationPaneContent())
            {
                using (context.AddGroup(IOControlFilterSettingsGroup))
                {
                    context.Add(AllowUndefinedNamesCommand);
                }
            }
        }

        public override void CreateCommandContentForSelection(ICommandPresentationContext context)
        {
            // A whole selection gets the same filtering and content as a single element.
            CreateCommandContentForElement(context);
        }
        #endregion

        #region AllowUndefinedNames
        /// <summary>
        /// Apart from enabling the command, this handler keeps the checkbox in step with the model
        /// by setting its checked state.
        /// </summary>
        private static bool AllowUndefinedNamesCanExecute(ICommandParameter parameter, IEnumerable<IViewModel> selection, NationalInstruments.Composition.ICompositionHost host, DocumentEditSite site)
        {
            INameInstanceDataAccessor ioControl = GetIOControlViewModel(selection);
            if(ioControl == null)
            {
                return false;
            }

            // This stays false when the view model is neither type or its model or literal is not
            // the expected type.
            bool allowUndefinedNames = false;
            
            if (ioControl is IONameControlViewModel)
            {
                var nameControl = ioControl as IONameControlViewModel;
                if (nameControl.Model is IONameControlModel)
                {
                    allowUndefinedNames = ((IONameControlModel)nameControl.Model).AllowUndefinedValues;
                }
            }
            else if (ioControl is IONameConstantViewModel)
            {
                var nameConstant = ioControl as IONameConstantViewModel;
                if (nameConstant.Literal is IONameConstant)
                {
                    allowUndefinedNames = ((IONameConstant)nameConstant.Literal).AllowUndefinedValues;
                }
            }

            // The checked state is set before returning true, so an enabled checkbox shows the
            // current value.
            CheckableCommandParameter.SetChecked(parameter, allowUndefinedNames);
            return true;
        }

        private static void AllowUndefinedNamesExecute(ICommandParameter parameter, IEnumerable<IViewModel> selection, NationalInstruments.Composition.ICompositionHost host, DocumentEditSite site)
        {
            INameInstanceDataAccessor ioControl = GetIOControlViewModel(selection);
            if (ioControl == null)
            {
                return;
            }

            // If the parameter carries no checked state, the value defaults to false.
            bool allowUndefinedNames = CheckableCommandParameter.IsCheckedOrDefault(parameter, false);

            // The edit runs in a transaction from the selected item's own transaction manager,
            // marked as a user action.
            using (NationalInstruments.SourceModel.IActiveTransaction trans = ioControl.TransactionManager.BeginTransaction("allow undefined names", TransactionPurpose.User))
            {
                if (ioControl is IONameControlViewModel)
                {
                    var nameControl = ioControl as IONameControlViewModel;
                    if (nameControl.Model is IONameControlModel)
                    {
                        var model = (IONameControlModel)nameControl.Model;
                        model.AllowUndefinedValues = allowUndefinedNames;
                    }
                }
                else if (ioControl is IONameConstantViewModel)
                {
                    var nameConstant = ioControl as IONameConstantViewModel;
                    if (nameConstant.Literal is IONameConstant)
                    {
                        var model = (IONameConstant)nameConstant.Literal;
                        model.AllowUndefinedValues = allowUndefinedNames;
                    }
                }

                // Commit runs whether or not either branch changed a model.
                trans.Commit();
            }
        }
        #endregion

        #region Helper Methods
        private static INameInstanceDataAccessor GetIOControlViewModel(IEnumerable<IViewModel> selection)
        {
            // Matches what the display filter matched, the xnet cluster element. Indicators are
            // skipped because they have no name to configure.
            return selection.OfType<INameInstanceDataAccessor>().FirstOrDefault(vm => vm.InstanceData != null && vm.InstanceData.UdrNamespace == "xnet" && vm.InstanceData.UdrClass == "XNET Cluster" && SupportsConfiguration(vm as IElementViewModel));
        }
        /// <summary>
        /// This returns true for a null view model or for an element that is not a directional
        /// control. Only an element whose directionality is Indicator returns false.
        /// </summary>
        private static bool SupportsConfiguration(IElementViewModel viewModel)
        {
            IDirectionalControl control = viewModel?.Element as IDirectionalControl;
            return control == null || control.Directionality != NationalInstruments.SourceModel.Directionality.Indicator;
        }

        #endregion
    }
}
