/*
 * Adds XNET database commands to the configuration pane when the selection holds an I/O name
 * constant or control whose refnum type is an XNET database, cluster or database item.
 * CreateCommandContentForElement stores the instance in a static field and records the selected
 * view model. It then builds a group with a database choice combo, for database items only, and an
 * editor-launch button. The static command handlers have no instance, so they reach this state
 * through This, and content must be created before any handler runs. Picking a database, or
 * browsing to a file that gets registered under a generated alias, writes the choice to
 * selectedCluster and to the name provider's DatabaseSelection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel.Composition;
using NationalInstruments.Composition;
using NationalInstruments.Core;
using NationalInstruments.Controls;
using NationalInstruments.Controls.Design;
using NationalInstruments.Controls.Shell;
using NationalInstruments.Design;
using NationalInstruments.DataTypes;
using NationalInstruments.MocCommon.Design;
using NationalInstruments.Shell;
using System.Windows.Forms;
using NationalInstruments.DataValues;
using NationalInstruments.MocCommon.SourceModel;
using NationalInstruments.XNET.RunTime.Plugin;
using static NationalInstruments.XNET.RunTime.Plugin.NixlvApi;

namespace NationalInstruments.XNET.Plugin.Refnums
{
    [Export(typeof(IPushCommandContent))]
    public class DatabaseSelectCommandGroup : PushCommandContent
    {
        /// <summary>
        /// These command definitions are shared by every instance and built once in the static
        /// constructor. SelectDatabase and EditDatabase run the static handlers SelectDb and
        /// CallEditor.
        /// </summary>
        static private readonly ICommandEx XnetIoCtl;
        static private readonly ICommandEx SelectDatabase;
        static private readonly ICommandEx EditDatabase;

        /// <summary>
        /// Holds the instance whose CreateCommandContentForElement ran most recently. The static
        /// handlers read and write its state through This, and it is null until that first call.
        /// </summary>
        static private DatabaseSelectCommandGroup commandGroup = null;
        /// <summary>
        /// After CreateDatabaseSelectionGroup at most one of these two is non-null. DataType, Value
        /// and NameProvider check the constant first.
        /// </summary>
        private NationalInstruments.Controls.SourceModel.IONameControlModel viewModelCtrl;
        private IONameConstantViewModel viewModelConst;

        /// <summary>
        /// Holds the database the user picked in the combo or through browsing. It is empty until
        /// then, and Cluster falls back to it when the view model has no value.
        /// </summary>
        private string selectedCluster = string.Empty;

        static DatabaseSelectCommandGroup()
        {
            XnetIoCtl = new ShellRelayCommand
            {
                UniqueId = "NI.XNET:Command.XNET_IOCtl",
                LabelTitle = LocalizedRefnumStrings.CmdXNET,
            };

            SelectDatabase = new ShellSelectionRelayCommand(SelectDb)
            {
                UniqueId = "NI.XNET:Command.SelectDatabase",
                LabelTitle = LocalizedRefnumStrings.CmdDatabaseSelect,
                UIType = "choice",
            };


            EditDatabase = new ShellRelayCommand(CallEditor)
            {
                UniqueId = "NI.XNET:Command.EditDatabase",
                LabelTitle = LocalizedRefnumStrings.CmdDatabaseEdit,
                LargeImageSource = ResourceHelpers.LoadImage(typeof(EditorNameControlProvider), "NationalInstruments.XNET.Plugin.Refnums.Resources.XNetDbEd.ico"),
                SmallImageSource = ResourceHelpers.LoadImage(typeof(EditorNameControlProvider), "NationalInstruments.XNET.Plugin.Refnums.Resources.XNetDbEd.ico"),
                UIType = "button",
            };
        }

        public static DatabaseSelectCommandGroup This { get => commandGroup; }

        [Import(typeof(IXnetApi))]
        internal IXnetApi XnetApi { get; set; }

        /// <summary>
        /// Falls back to NIType.Unset when neither a constant nor a control has been recorded.
        /// </summary>
        public NIType DataType {
            get {
                if (this.viewModelConst != null) {
                    return this.viewModelConst.DataType;
                } else if (this.viewModelCtrl != null) {
                    return this.viewModelCtrl.DataType;
                }
                return NIType.Unset;
            }
        }

        public string Value
        {
            get
            {
                if (this.viewModelConst != null)
                {
                    return this.viewModelConst.SelectedResource;
                }
                else if (this.viewModelCtrl != null)
                {
                    // A control's selected resource is cast to TagRefnum, and its Value is
                    // returned in place of the raw resource.
                    return ((TagRefnum)this.viewModelCtrl.SelectedResource).Value;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Finds the database name used by the combo and the editor. With no value it returns
        /// selectedCluster. For a database item the value is split on newlines and the second line
        /// is returned, e.g. "x\nMyDb.CAN1" gives "MyDb.CAN1", while a one-line value gives an
        /// empty string. A database or cluster value is returned unchanged.
        /// </summary>
        public string Cluster {
            get {
                if (this.Value == null || this.Value.Length == 0) {
                    return this.selectedCluster;
                }
                else if (this.IsDatabaseItem( this.DataType ) ) {
                    string[] parts = this.Value.Split('\n');
                    return ( parts.Length > 1 ) ? parts[1] : String.Empty;
                }
                return this.Value;
            }
        }

        public string UserSelectedCluster {
            get => this.selectedCluster;
        }

        /// <summary>
        /// A selection takes effect through this provider. It is null when no view model is
        /// recorded or the provider found is not an EditorNameControlProvider, and every writer
        /// checks for null first.
        /// </summary>
        public EditorNameControlProvider NameProvider {
            get {
                if (this.viewModelConst != null) {
                    return this.viewModelConst.Provider as EditorNameControlProvider;
                } else if (this.viewModelCtrl != null) {
                    return NameControlProviderHelper.FindINameControlProvider(this.viewModelCtrl) as EditorNameControlProvider;
                }
                return null;
            }
        }

        /// <summary>
        /// Constants are searched first, and controls only when no constant matches. Only the first
        /// match gets a group, so a mixed selection configures the first matching constant.
        /// </summary>
        public override void CreateCommandContentForElement(ICommandPresentationContext context)
        {
            // This is set before any filtering, so This points here even when nothing matches. The
            // view-model fields then keep their earlier values.
            commandGroup = this;
            var selectionConsts = context.Selection.OfType<IONameConstantViewModel>().Where(vm => this.IsDatabase(vm.DataType) || this.IsDatabaseItem(vm.DataType));
            if (selectionConsts.Any())
            {
                this.CreateDatabaseSelectionGroup(context, selectionConsts.First());
            }
            else
            {
                // Each control view model's Model is cast to IONameControlModel so its DataType
                // can be tested.
                var selectionCtrls = context.Selection.OfType<IONameControlViewModel>().Where(vm => this.IsDatabase(((vm.Model as NationalInstruments.Controls.SourceModel.IONameControlModel).DataType)) || this.IsDatabaseItem((vm.Model as NationalInstruments.Controls.SourceModel.IONameControlModel).DataType));
                if (selectionCtrls.Any())
                {
                    this.CreateDatabaseSelectionGroup(context, selectionCtrls.First());
                }
            }
        }

        /// <summary>
        /// A selection request produces the same content as an element request.
        /// </summary>
        public override void CreateCommandContentForSelection(ICommandPresentationContext context)
        {
            this.CreateCommandContentForElement(context);
        }

        /// <summary>
        /// Queries the native API in two steps. The first call reports the buffer length for the
        /// XNETRefTypeCanFrameDatabase resources on the local connection, and the second fills a
        /// buffer of that capacity. A negative status from either call returns an empty list with
        /// no browse entry.
        /// </summary>
        internal List<ChoiceCommandParameterChoice> GetDbSelectionCombo()
        {
            List<string> dbList = new List<string>();

            uint size;
            if (this.XnetApi.NixlvGetResourcesLength(XNETConnType.XNETConnTypeLocal, 0, XNETRefClass.XNETRefTypeCanFrameDatabase, string.Empty, out size) < 0)
            {
                return new List<ChoiceCommandParameterChoice>();
            }

            StringBuilder dbListStr = new StringBuilder((int)size);
            if (this.XnetApi.NixlvGetResources(XNETConnType.XNETConnTypeLocal, 0, XNETRefClass.XNETRefTypeCanFrameDatabase, string.Empty, dbListStr) < 0)
            {
                return new List<ChoiceCommandParameterChoice>();
            }

            // The result is comma-separated, e.g. "B,A" becomes the choices A and B followed by
            // the browse entry. An empty result still yields one empty entry, because Split
            // returns a single empty string.
            foreach (var db in dbListStr.ToString().Split(','))
            {
                dbList.Add(db);
            }
            dbList.Sort();

            List<ChoiceCommandParameterChoice> dbSel = new List<ChoiceCommandParameterChoice>();
            foreach (var db in dbList)
            {
                // Label and value are both the alias name, and FindDatabase matches on the label.
                dbSel.Add(new ChoiceCommandParameterChoice(db, null, db));
            }
            // The browse entry is appended after sorting, so it stays last in the combo.
            var strBrowse = LocalizedRefnumStrings.DatabaseBrowse;
            dbSel.Add(new ChoiceCommandParameterChoice(strBrowse, null, strBrowse));
            return dbSel;
        }

        private static void CallEditor(ICommandParameter parameter, ICompositionHost host, DocumentEditSite site)
        {
            StringBuilder dlcInstall = new StringBuilder(1024);
            // The plug-in install path is written into a buffer of 1024 characters.
            NixlvApi.XnetGetPath(XNETPathType.XNETPathTypeXnetPlugin, XNETPathSubType.XNETPathSubTypeXnetPluginDlcInstall, dlcInstall, (uint)dlcInstall.Capacity);
            string cluster = DatabaseSelectCommandGroup.This.Cluster;
            // Only the part of Cluster before the first '.' is passed, with quotes stripped and
            // the result re-wrapped in quotes, e.g. "MyDb.CAN1" gives "\"MyDb\"". An empty
            // Cluster, or one starting with ':', starts the editor with no argument.
            string editorArgs = !string.IsNullOrEmpty(cluster) && cluster.First() != ':' ? "\"" + cluster.Split('.')[0].Replace("\"", string.Empty) + "\"" : String.Empty;
            // The executable path is appended directly to the returned directory text, so that
            // text has to end with a separator.
            System.Diagnostics.Process.Start(dlcInstall + @"editor\XNetDbEd.exe", editorArgs);
        }

        /// <summary>
        /// Handles a pick from the combo by storing the chosen label as the user's database and
        /// pushing it to the name provider.
        /// </summary>
        private static void SelectDb(ICommandParameter parameter, IEnumerable<IViewModel> selection, ICompositionHost host, DocumentEditSite site)
        {
            ChoiceCommandParameter cmdParam = parameter as ChoiceCommandParameter;
            string selectedDb = cmdParam.Chosen.ToString();
            // A label containing '<' is not stored. It opens the file dialog, and HandleBrowse
            // then updates the combo itself.
            if (selectedDb.IndexOf('<') >= 0)
            {
                HandleBrowse( cmdParam );
                return;
            }

            DatabaseSelectCommandGroup.This.selectedCluster = selectedDb;

            if (DatabaseSelectCommandGroup.This.NameProvider != null)
            {
                DatabaseSelectCommandGroup.This.NameProvider.DatabaseSelection = selectedDb;
            }
        }

        /// <summary>
        /// Registers a chosen database file under an alias built from its file name, refreshes the
        /// combo choices and selects the new alias. If the dialog is cancelled, the current
        /// selectedCluster is looked up and reselected when it is still a choice.
        /// </summary>
        private static void HandleBrowse(ChoiceCommandParameter databases)
        {
            OpenFileDialog openDatabase = new OpenFileDialog();
            openDatabase.Filter = LocalizedRefnumStrings.DatabaseFilter;
            openDatabase.FilterIndex = 0;

            if (DialogResult.OK == openDatabase.ShowDialog())
            {
                string path = openDatabase.FileName;
                // Splits the name at the last '.', e.g. "My Bus-2.dbc" gives the alias base "My
                // Bus-2" and the type "DBC". A name without a '.' keeps the whole name and gets an
                // empty type.
                int pos = openDatabase.SafeFileName.LastIndexOf('.');
                string aliasName = (pos < 0) ? openDatabase.SafeFileName : openDatabase.SafeFileName.Substring(0, pos);
                string fileType = (pos < 0) ? string.Empty : openDatabase.SafeFileName.Substring(pos + 1, openDatabase.SafeFileName.Length - pos - 1).ToUpper();

                string curAlias = DatabaseSelectCommandGroup.This.MakeAliasName(aliasName);
                ulong resyncTime = 0;
                // For DBC and NCD files the alias is added for a short time with 500000 so the
                // database can be opened and queried. A queried CanFdMode of 1 changes the value
                // to 250000. Any other file type is registered with 0.
                if (fileType == "DBC" || fileType == "NCD")
                {
                    resyncTime = 500000;
                    NixlvApi.NxdbAddAlias64(curAlias, path, resyncTime);
                    uint database;
                    NixlvApi.NxdbOpenDatabase(curAlias, out database);

                    uint cluster;
                    // The cluster handle read here is the input to the second property query.
                    NixlvApi.NxdbGetProperty(database, 100663298u, 4u, out cluster);

                    uint CanFdMode;
                    NixlvApi.NxdbGetProperty(cluster, 65651u, 4u, out CanFdMode);

                    NixlvApi.NxdbCloseDatabase(database, 1);
#pragma warning disable UW0015 // Do not call API (NxdbRemoveAlias) without check (0)
                    // The temporary alias is removed after the database is closed, so the alias
                    // can be added again below with the final value.
                    NixlvApi.NxdbRemoveAlias(curAlias);
#pragma warning restore UW0015 // Do not call API (NxdbRemoveAlias) without check (0)

                    if (CanFdMode == 1)
                    {
                        resyncTime = 250000;
                    }
                }
                NixlvApi.NxdbAddAlias64(curAlias, path, resyncTime);

                // The combo is rebuilt so the new alias is among the choices before it is searched
                // for.
                databases.Choices = DatabaseSelectCommandGroup.This.GetDbSelectionCombo();
                DatabaseSelectCommandGroup.This.selectedCluster = curAlias;

                // If no label equals the alias exactly, the first label starting with the alias
                // plus '.' is taken instead, and that label becomes selectedCluster. For example,
                // the alias "MyBus" matches "MyBus.CAN1".
                var selection = DatabaseSelectCommandGroup.This.FindDatabase(databases.Choices, DatabaseSelectCommandGroup.This.selectedCluster);
                if (selection == null)
                {
                    selection = DatabaseSelectCommandGroup.This.FindFirstDatabase(databases.Choices, DatabaseSelectCommandGroup.This.selectedCluster + ".");
                    if (selection != null)
                    {
                        DatabaseSelectCommandGroup.This.selectedCluster = (selection.Value as string);
                    }
                }
            }
            openDatabase.Dispose();

            // This also runs after a cancel. The existing selectedCluster is reselected if it is
            // still among the choices, and nothing changes if it is not found.
            var found = DatabaseSelectCommandGroup.This.FindDatabase(databases.Choices, DatabaseSelectCommandGroup.This.selectedCluster);
            if (found != null)
            {
                databases.Executing = false;
                databases.SelectedChoice = found;
                databases.Executing = true;

                if (DatabaseSelectCommandGroup.This.NameProvider != null)
                {
                    DatabaseSelectCommandGroup.This.NameProvider.DatabaseSelection = DatabaseSelectCommandGroup.This.selectedCluster;
                }
            }
        }

        /// <summary>
        /// Database and cluster refnums qualify a selection for the group, but unlike database
        /// items they do not get the choice combo.
        /// </summary>
        private bool IsDatabase(NIType myControl)
        {
            return RefnumAttributes.IsOfUdrClass(myControl, "xnet", "XNET Database", RefnumOrTag.Refnum)
                || RefnumAttributes.IsOfUdrClass(myControl, "xnet", "XNET Cluster", RefnumOrTag.Refnum);
        }

        /// <summary>
        /// Only these item types get the database combo, and only their value is split on newlines
        /// in Cluster.
        /// </summary>
        private bool IsDatabaseItem(NIType myControl)
        {
            return RefnumAttributes.IsOfUdrClass(myControl, "xnet", "XNET Frame", RefnumOrTag.Refnum)
                || RefnumAttributes.IsOfUdrClass(myControl, "xnet", "XNET Signal", RefnumOrTag.Refnum)
                || RefnumAttributes.IsOfUdrClass(myControl, "xnet", "XNET PDU", RefnumOrTag.Refnum)
                || RefnumAttributes.IsOfUdrClass(myControl, "xnet", "XNET ECU", RefnumOrTag.Refnum)
                || RefnumAttributes.IsOfUdrClass(myControl, "xnet", "XNET LIN Schedule", RefnumOrTag.Refnum);
        }

        private bool IsInterface(NIType myControl)
        {
            return RefnumAttributes.IsOfUdrClass(myControl, "xnet", "XNET Interface", RefnumOrTag.Refnum);
        }

        /// <summary>
        /// Each of the two overloads records one kind of view model and clears the other, so the
        /// getters never mix an old constant with a new control.
        /// </summary>
        private void CreateDatabaseSelectionGroup(ICommandPresentationContext context, IONameControlViewModel viewModel)
        {
            this.viewModelCtrl = viewModel.Model as NationalInstruments.Controls.SourceModel.IONameControlModel;
            this.viewModelConst = null;
            this.CreateDatabaseSelectionGroup(context);
        }

        private void CreateDatabaseSelectionGroup(ICommandPresentationContext context, IONameConstantViewModel viewModel)
        {
            this.viewModelConst = viewModel;
            this.viewModelCtrl = null;
            this.CreateDatabaseSelectionGroup(context);
        }

        /// <summary>
        /// Cluster is read before the push, so the combo preselects the value-derived database even
        /// when a different user choice is pushed to the provider.
        /// </summary>
        private void CreateDatabaseSelectionGroup(ICommandPresentationContext context)
        {
            string selectedDatabase = this.Cluster;
            // The user's earlier pick wins over the value-derived database, so the provider keeps
            // the database chosen last.
            this.PushDatabaseSelection( string.Empty != this.UserSelectedCluster ? this.UserSelectedCluster : this.Cluster );

            // Commands added inside these scopes land in the XnetIoCtl group of the configuration
            // pane.
            using (context.AddConfigurationPaneContent())
            using (context.AddGroup(DatabaseSelectCommandGroup.XnetIoCtl))
            {
                if (this.IsDatabaseItem(this.DataType)) {
                    ChoiceCommandParameter parameter = new ChoiceCommandParameter(DatabaseSelectCommandGroup.SelectDatabase);
                    parameter.Choices = this.GetDbSelectionCombo();
                    // SelectedChoice is null when no label equals the derived database.
                    parameter.SelectedChoice = this.FindDatabase(parameter.Choices, selectedDatabase);

                    ShellCommandInstance choiceCmdInstance = new ShellCommandInstance(DatabaseSelectCommandGroup.SelectDatabase, parameter);
                    ChoiceComboBoxFactory choiceComboVisFac = new ChoiceComboBoxFactory() { LabelOrientation = System.Windows.Controls.Orientation.Vertical };

                    context.Add(choiceCmdInstance, choiceComboVisFac);
                }

                // The editor button is added for every qualifying selection, including database
                // and cluster refnums.
                context.Add(DatabaseSelectCommandGroup.EditDatabase);
            }
        }

        /// <summary>
        /// Matches labels exactly and returns null when no label matches.
        /// </summary>
        private ChoiceCommandParameterChoice FindDatabase( IEnumerable<ChoiceCommandParameterChoice> list, string selection )
        {
            return list.FirstOrDefault( x => ( x.Label == selection ) );
        }

        private ChoiceCommandParameterChoice FindFirstDatabase(IEnumerable<ChoiceCommandParameterChoice> list, string selection)
        {
            // Compares the first selection.Length characters of each label with selection. A label
            // shorter than selection is compared whole, so it matches only when equal, and
            // Substring never reads past the label's end.
            return list.FirstOrDefault(x => (x.Label.Substring(0, selection.Length < x.Label.Length ? selection.Length : x.Label.Length ) == selection));
        }

        private void PushDatabaseSelection(string selectedDatabase)
        {
            if (this.NameProvider != null)
            {
                this.NameProvider.DatabaseSelection = selectedDatabase;
            }
        }

        /// <summary>
        /// Builds an alias from a file name. German umlauts and ß become two-letter spellings,
        /// listed accented vowels lose the accent, and space, '-' and '_' are kept. Other letters
        /// and decimal digits are kept, and every other character is dropped, e.g. "Müller (v2)"
        /// gives "Mueller v2".
        /// </summary>
        private string MakeAliasName(string fileName)
        {
            string result = string.Empty;
            foreach (char c in fileName)
            {
                switch (c)
                {
                    case 'ä': result += "ae"; continue;
                    case 'ö': result += "oe"; continue;
                    case 'ü': result += "ue"; continue;
                    case 'Ä': result += "Ae"; continue;
                    case 'Ö': result += "Oe"; continue;
                    case 'Ü': result += "Ue"; continue;
                    case 'ß': result += "ss"; continue;
                    case 'à': case 'á': case 'â': result += "a"; continue;
                    case 'è': case 'é': case 'ê': result += "e"; continue;
                    case 'ì': case 'í': case 'î': result += "i"; continue;
                    case 'ò': case 'ó': case 'ô': result += "o"; continue;
                    case 'ù': case 'ú': case 'û': result += "u"; continue;
                    case 'À': case 'Á': case 'Â': result += "A"; continue;
                    case 'È': case 'É': case 'Ê': result += "E"; continue;
                    case 'Ì': case 'Í': case 'Î': result += "I"; continue;
                    case 'Ò': case 'Ó': case 'Ô': result += "O"; continue;
                    case 'Ù': case 'Ú': case 'Û': result += "U"; continue;
                    case ' ':
                    case '-':
                    case '_': result += c.ToString(); continue;
                    // Letters that reach this point, including accented letters not listed above,
                    // are kept unchanged, so the alias can still contain non-ASCII characters.
                    default:
                        {
                            System.Globalization.UnicodeCategory cat = System.Char.GetUnicodeCategory(c);
                            switch (cat)
                            {
                                case System.Globalization.UnicodeCategory.UppercaseLetter:
                                case System.Globalization.UnicodeCategory.LowercaseLetter:
                                case System.Globalization.UnicodeCategory.DecimalDigitNumber: result += c.ToString(); break;
                            }
                        }
                        break;
                }
            }
            return result;
        }
    }
}
