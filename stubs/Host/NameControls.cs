// Stand-in for the host editor's name controls and constants: their models, view models and
// instance data, and the base of the name-control providers that serve them.
using System.Collections.Generic;
using System.Threading.Tasks;
using NationalInstruments.Controls.SourceModel;
using NationalInstruments.DataTypes;
using NationalInstruments.DataValues;
using NationalInstruments.Design;
using NationalInstruments.MocCommon.SourceModel;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Envoys;

namespace NationalInstruments.MocCommon.SourceModel
{
    public interface INameControlProvider
    {
    }

    public interface INameControlResourceDependencyProvider
    {
    }

    public interface INameControlTarget
    {
    }

    [System.AttributeUsage(System.AttributeTargets.Class)]
    public class ExportNameControlProviderAttribute : System.Attribute
    {
        public ExportNameControlProviderAttribute(string udrNamespace)
        {
            this.UdrNamespace = udrNamespace;
        }

        public string UdrNamespace { get; }
    }

    public enum NameControlIconSize
    {
        Small,
        Large,
    }

    public class NineGridData
    {
        public NineGridData(System.Drawing.Icon image)
        {
            this.Image = image;
        }

        public System.Drawing.Icon Image { get; }
    }

    /// <summary>
    /// One entry of a name control's list: the text shown and the value it sets.
    /// </summary>
    public class IONameControlResource
    {
        public IONameControlResource(string text, string value)
        {
            this.Text = text;
            this.Value = value;
        }

        public string Text { get; }

        public string Value { get; }
    }

    public class NameControlResourceDependency
    {
        public NameControlResourceDependency(Linking.IQualifiedSource source)
        {
            this.Source = source;
        }

        public Linking.IQualifiedSource Source { get; }
    }

    /// <summary>
    /// The UDR namespace and class of the element that a name control or constant configures.
    /// </summary>
    public class InstanceDataDictionary
    {
        public InstanceDataDictionary(NIType dataType)
        {
            this.UdrNamespace = dataType.UdrNamespace;
            this.UdrClass = dataType.UdrClass;
        }

        public string UdrNamespace { get; }

        public string UdrClass { get; }
    }

    public interface INameInstanceDataAccessor : IViewModel
    {
        InstanceDataDictionary InstanceData { get; }

        TransactionManager TransactionManager { get; }
    }

    public abstract class EditorNameControlProviderBase : EnvoyService, INameControlProvider
    {
        public abstract IEnumerable<string> SupportedUdrClasses { get; }

        public abstract IEnumerable<string> SupportedUdrNamespaces { get; }

        public abstract void ValueUpdated(InstanceDataDictionary instanceData, string selectedResource, INameControlTarget target);

        public abstract bool HaveResourcesChanged(InstanceDataDictionary instanceData, INameControlTarget target);

        public abstract Task<IEnumerable<IONameControlResource>> GetResourcesAsync(InstanceDataDictionary instanceData, INameControlTarget target);

        public abstract NineGridData GetIcon(InstanceDataDictionary instanceData, string selectedResource, NameControlIconSize iconSize, INameControlTarget target);
    }

    /// <summary>
    /// A name constant's literal.
    /// </summary>
    public class IONameConstant
    {
        public bool AllowUndefinedValues { get; set; }
    }
}

namespace NationalInstruments.MocCommon.Design
{
    /// <summary>
    /// A name constant on the diagram; its provider is told the value it is placed with.
    /// </summary>
    public class IONameConstantViewModel : INameInstanceDataAccessor, IElementViewModel
    {
        public IONameConstantViewModel(NIType dataType, string value, EditorNameControlProviderBase provider)
        {
            this.DataType = dataType;
            this.SelectedResource = value;
            this.Provider = provider;
            this.InstanceData = new InstanceDataDictionary(dataType);
            provider?.ValueUpdated(this.InstanceData, value, null);
        }

        public NIType DataType { get; }

        public string SelectedResource { get; }

        public EditorNameControlProviderBase Provider { get; }

        public object Literal { get; } = new IONameConstant();

        public object Element => this.Literal;

        public InstanceDataDictionary InstanceData { get; }

        public TransactionManager TransactionManager { get; } = new TransactionManager();
    }

    public static class NameControlProviderHelper
    {
        public static INameControlProvider FindINameControlProvider(IONameControlModel model)
        {
            return model.Provider;
        }
    }
}

namespace NationalInstruments.Controls.SourceModel
{
    /// <summary>
    /// A name control or indicator on the panel, with the provider that serves it.
    /// </summary>
    public class IONameControlModel : IDirectionalControl
    {
        public IONameControlModel(NIType dataType, string value, Directionality directionality, EditorNameControlProviderBase provider)
        {
            this.DataType = dataType;
            this.SelectedResource = new TagRefnum(value);
            this.Directionality = directionality;
            this.Provider = provider;
        }

        public NIType DataType { get; }

        public object SelectedResource { get; }

        public Directionality Directionality { get; }

        public EditorNameControlProviderBase Provider { get; }

        public bool AllowUndefinedValues { get; set; }
    }
}

namespace NationalInstruments.Controls.Design
{
    public class IONameControlViewModel : INameInstanceDataAccessor, IElementViewModel
    {
        public IONameControlViewModel(IONameControlModel model)
        {
            this.Model = model;
            this.InstanceData = new InstanceDataDictionary(model.DataType);
            model.Provider?.ValueUpdated(this.InstanceData, ((TagRefnum)model.SelectedResource).Value, null);
        }

        public object Model { get; }

        public object Element => this.Model;

        public InstanceDataDictionary InstanceData { get; }

        public TransactionManager TransactionManager { get; } = new TransactionManager();
    }

    public class ChoiceComboBoxFactory
    {
        public System.Windows.Controls.Orientation LabelOrientation { get; set; }
    }
}
