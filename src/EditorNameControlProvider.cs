using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using NationalInstruments.Core;
using NationalInstruments.DataTypes;
using NationalInstruments.ExecutionFramework;
using NationalInstruments.Linking;
using NationalInstruments.MocCommon.SourceModel;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Envoys;
using NationalInstruments.XNET.RunTime.Plugin;
using static NationalInstruments.XNET.RunTime.Plugin.NixlvApi;

namespace NationalInstruments.XNET.Plugin.Refnums
{
    /// <summary>
    /// Provider for a xnet database controls.
    /// </summary>
    public class EditorNameControlProvider : EditorNameControlProviderBase, INameControlResourceDependencyProvider, IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// All provider logic is delegated; this class adds only target detection and passes the
        /// imported API along.
        /// </summary>
        private NameControlProviderImpl impl = new NameControlProviderImpl();

        [Import(typeof(IXnetApi))]
        internal IXnetApi XnetApi { get; set; }

        /// <summary>
        /// Select database for the given interface
        /// </summary>
        public string DatabaseSelection {
            get => this.impl.DatabaseSelection;
            set => this.impl.DatabaseSelection = value;
        }

        /// <summary>
        /// Gets the reference types that this NameControlProvider can provide resources for
        /// </summary>
        public override IEnumerable<string> SupportedUdrClasses => this.impl.SupportedUdrClasses;

        /// <summary>
        /// Gets the namespaces that this NameControlProvider can provide resources for
        /// </summary>
        public override IEnumerable<string> SupportedUdrNamespaces { get => this.impl.SupportedUdrNamespaces; }

        /// <summary>
        /// Called when the resource is changed
        /// </summary>
        /// <param name="instanceData">Instance data with control configuration</param>
        /// <param name="selectedResource">Selected resource</param>
        /// <param name="target">Target.</param>
        public override void ValueUpdated(InstanceDataDictionary instanceData, string selectedResource, INameControlTarget target)
        {
            // Changes to the selected resource are handled entirely by the shared implementation.
            impl.ValueUpdated(instanceData, selectedResource, target);
        }


        /// <summary>
        /// Determines if this node should tell Argo that it should ask again for a new set of resources for this
        /// NI Name control.
        /// </summary>
        /// <param name="instanceData">Data specific to the instance of this NI Name Control</param>
        /// <param name="target">Target.</param>
        /// <returns>
        /// Returns true if the resources should be asked again.  Returns false otherwise
        /// </returns>
        public override bool HaveResourcesChanged(InstanceDataDictionary instanceData, INameControlTarget target)
        {
            return impl.HaveResourcesChanged( instanceData, target);
        }

        /// <summary>
        /// Get the list of resources asynchronously which should show up in NI Name control.
        /// The contents of this list will not be modified.
        /// The action associated with this list is executed on the Ui thread - so there is no need to worry
        /// about synchronizing that portion of this method’s implementation.
        /// The action can also execute against the stateless data of this NI Control...but no other
        /// elements / can execute. When this execution is complete, the results and the action will be shipped back
        /// to the UI thread which will update the belt.
        /// Note - whenever the PropertyOrFieldChangedNotification is called on the NI Control which is targeting
        /// INstanceDataAccess (e.g. NI Name Control), the resources will be updated automatically.
        /// </summary>
        /// <param name="instanceData">Dictionary of key-value pairs specific to the instance of this NI Control</param>
        /// <param name="target">Target.</param>
        /// <returns>
        /// Task with results of the asynchronous UI Control Resource dependency execution.
        /// </returns>
        public override Task<IEnumerable<IONameControlResource>> GetResourcesAsync(InstanceDataDictionary instanceData, INameControlTarget target)
        {
            // Anything other than an in-process native desktop target, including an unresolved
            // target scope, is queried over remote SNMP.
            XNETConnType connType = XNETConnType.XNETConnTypeLocal;
            if (IsTargetedRemotely(((IQualifiedScopeService)TargetScopeServiceHelpers.GetOwningTrueTargetScope(this.AssociatedEnvoy))?.Envoy))
            {
                connType = XNETConnType.XNETConnTypeRemoteSnmp;
            }
            return impl.GetResourcesAsync(instanceData, target, connType);
        }

        /// <summary>
        /// Gets the icon which should be showed in the NI Control associated with this provider.
        /// Note - in the UI Space use:
        /// AsyncHelpersUiThread.ExecuteOnUiThread(() => DependencyPropertyComponents.GetPropertyObjectValue(_cmb_choice, ComboBox.TextProperty))
        /// </summary>
        /// <param name="instanceData">Dictionary of key-value pairs specific to the instance of this NI Control</param>
        /// <param name="selectedResource">Selected resource (e.g. in the NI Enum Control given to the dev, this would be something like 1 while the Text might say One)</param>
        /// <param name="iconSize">Size of the icon to be returned</param>
        /// <param name="target">Target.</param>
        /// <returns>
        /// Icon which will be displayed in the NI Control associated with this provider.
        /// </returns>
        public override NineGridData GetIcon(InstanceDataDictionary instanceData, string selectedResource, NameControlIconSize iconSize, INameControlTarget target)
        {
            return impl.GetIcon(instanceData, selectedResource, iconSize, target, typeof(EditorNameControlProvider));
        }

        /// <summary>
        /// Gets the data type of the given resource.  If there is no data associated with this resource, return NIType.Unset;
        /// </summary>
        /// <param name="text">Name of the resource based on the dependent variables</param>
        /// <param name="dependencies">List of the dependent variables in order to identify the resource</param>
        /// <returns>
        /// Data type of the given resource.
        /// </returns>
        public NIType GetResourceDataType(string text, IEnumerable<NameControlResourceDependency> dependencies)
        {
            // Resources carry no data type, so callers always get Unset.
            return NIType.Unset;
        }

        /// <summary>
        /// Updates the type of the NI Name control.  This is called immediately prior to realization of the target.
        /// The initial type is expanded at build time to complex or chained types.
        /// </summary>
        /// <param name="initialType">Initial type of the NI Control.</param>
        /// <param name="instanceData">Dictionary of key-value pairs specific to the instance of this NI Control</param>
        /// <returns>
        /// Updated type based on the instance data of this provider
        /// </returns>
        public NIType AdaptTypeFromInstanceData(NIType initialType, InstanceDataDictionary instanceData)
        {
            // The control type is never adapted from instance data.
            return initialType;
        }

        /// <summary>
        /// Creates resource dependency object from a source
        /// </summary>
        /// <param name="source">Source representing an envoy</param>
        /// <returns>Resource dependency object for the provided source</returns>
        public NameControlResourceDependency CreateResourceDependency(IQualifiedSource source)
        {
            return new NameControlResourceDependency(source);
        }

        /// <summary>
        /// Get the resource targets that text is bound to.
        /// </summary>
        /// <param name="text">Resource text to get targets from</param>
        /// <param name="instanceData">Instance Data for Name Control</param>
        /// <returns>Targets in text</returns>
        public IEnumerable<QualifiedName> GetResourceTargetsFromText(string text, InstanceDataDictionary instanceData)
        {
            // Resource text is not bound to any targets, so this is always empty.
            return new List<QualifiedName>();
        }

        /// <summary>
        /// Gets the text from a list of targets.
        /// </summary>
        /// <param name="targets">Targets to parse</param>
        /// <returns>Text of the targets</returns>
        public string GetTextFromResourceTargets(IEnumerable<QualifiedName> targets)
        {
            return string.Empty;
        }

        /// <summary>
        /// The API import is set only after MEF finishes composing, so the implementation has no
        /// API before this runs.
        /// </summary>
        public void OnImportsSatisfied()
        {
            this.impl.XnetApi = this.XnetApi;
        }

        /// <summary>
        /// Determines whether the given environment is targeted at something that is not the current executing process
        /// </summary>
        /// <param name="targetEnvoy">Target's envoy</param>
        /// <returns>Whether the given envoy is targeted remotely</returns>
        private static bool IsTargetedRemotely(Envoy targetEnvoy)
        {
            return !IsInProcessNativeDesktopTarget(targetEnvoy);
        }

        private static bool IsInProcessNativeDesktopTarget(Envoy targetEnvoy)
        {
            // A null envoy counts as not in-process, which makes the target remote.
            return targetEnvoy?.BindingKeywords.Contains(BindingKeywords.InProcessNativeDesktopTarget) == true;
        }
    }
}
