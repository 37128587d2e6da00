// Stand-in for the host editor's core types that the plug-in names.
using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.Composition;
using NationalInstruments.Design;

namespace NationalInstruments
{
    public static class ResourceHelpers
    {
        /// <summary>
        /// Loads an icon embedded in the type's assembly; a missing resource throws.
        /// </summary>
        public static System.Drawing.Icon LoadImage(Type type, string resourceName)
        {
            return new System.Drawing.Icon(type.Assembly.GetManifestResourceStream(resourceName));
        }
    }
}

namespace NationalInstruments.Core
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BindsToKeywordAttribute : Attribute
    {
        public BindsToKeywordAttribute(params string[] keywords)
        {
            this.Keywords = keywords;
        }

        public string[] Keywords { get; }

        public static IEnumerable<string> Of(Type type)
        {
            return type.GetCustomAttributes(typeof(BindsToKeywordAttribute), false).Cast<BindsToKeywordAttribute>().SelectMany(a => a.Keywords);
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ProvidedInterfaceAttribute : Attribute
    {
        public ProvidedInterfaceAttribute(Type interfaceType)
        {
            this.InterfaceType = interfaceType;
        }

        public Type InterfaceType { get; }
    }

    public class QualifiedName
    {
    }

    public interface ICommandParameter
    {
    }

    public interface ICommandEx
    {
        string LabelTitle { get; }

        string UIType { get; }

        bool CanExecute(ICommandParameter parameter, IEnumerable<IViewModel> selection, ICompositionHost host, DocumentEditSite site);

        void Execute(ICommandParameter parameter, IEnumerable<IViewModel> selection, ICompositionHost host, DocumentEditSite site);
    }

    public static class EnumerableExtensions
    {
        public static bool HasExactly<T>(this IEnumerable<T> items, int count)
        {
            return items.Take(count + 1).Count() == count;
        }
    }
}

namespace NationalInstruments.Design
{
    public interface IViewModel
    {
    }

    public interface IElementViewModel : IViewModel
    {
        object Element { get; }
    }

    public class DocumentEditSite
    {
    }
}

namespace NationalInstruments.ExecutionFramework
{
    public static class BindingKeywords
    {
        public const string InProcessNativeDesktopTarget = "InProcessNativeDesktopTarget";
    }
}

namespace NationalInstruments.Linking
{
    public interface IQualifiedSource
    {
    }
}

namespace NationalInstruments.DataTypes
{
    public enum RefnumOrTag
    {
        Refnum,
        Tag,
    }

    /// <summary>
    /// A refnum or tag type of a UDR class; Unset carries no class.
    /// </summary>
    public class NIType
    {
        public static readonly NIType Unset = new NIType(null, null);

        public NIType(string udrNamespace, string udrClass, RefnumOrTag kind = RefnumOrTag.Refnum)
        {
            this.UdrNamespace = udrNamespace;
            this.UdrClass = udrClass;
            this.Kind = kind;
        }

        public string UdrNamespace { get; }

        public string UdrClass { get; }

        public RefnumOrTag Kind { get; }
    }

    public static class RefnumAttributes
    {
        public static bool IsOfUdrClass(NIType type, string udrNamespace, string udrClass, RefnumOrTag kind)
        {
            return type.UdrNamespace == udrNamespace && type.UdrClass == udrClass && type.Kind == kind;
        }
    }
}

namespace NationalInstruments.DataValues
{
    public class TagRefnum
    {
        public TagRefnum(string value)
        {
            this.Value = value;
        }

        public string Value { get; }
    }
}

namespace NationalInstruments.VI.SourceModel
{
    public interface IRcxProvider
    {
        string RelativePathToResources { get; }

        IEnumerable<System.IO.Stream> LoadRcxStreams();
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class UdrNamespaceAttribute : Attribute
    {
        public UdrNamespaceAttribute(string udrNamespace)
        {
            this.UdrNamespace = udrNamespace;
        }

        public string UdrNamespace { get; }
    }
}

namespace System.Windows.Controls
{
    public enum Orientation
    {
        Horizontal,
        Vertical,
    }
}
