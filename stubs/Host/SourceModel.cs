// Stand-in for the host editor's source model: palette loading, namespace schemas, envoys and
// their services, target scopes, transactions and directional controls.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using NationalInstruments.Composition;
using NationalInstruments.Core;
using NationalInstruments.SourceModel.Envoys;

namespace NationalInstruments.SourceModel
{
    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class)]
    public class ExportPaletteLoaderAttribute : ExportAttribute
    {
        public ExportPaletteLoaderAttribute(string paletteName)
            : base(typeof(ResourcePaletteLoader))
        {
            this.PaletteName = paletteName;
        }

        public string PaletteName { get; }
    }

    /// <summary>
    /// Loads a palette from the XML resource at ResourcePath in the loader's assembly; a missing
    /// resource throws.
    /// </summary>
    public abstract class ResourcePaletteLoader
    {
        public string PaletteName => this.GetType().GetCustomAttribute<ExportPaletteLoaderAttribute>().PaletteName;

        public IEnumerable<string> Keywords => BindsToKeywordAttribute.Of(this.GetType());

        protected abstract string ResourcePath { get; }

        public XDocument Load()
        {
            using (var stream = this.GetType().Assembly.GetManifestResourceStream(this.ResourcePath))
            {
                return XDocument.Load(stream);
            }
        }
    }

    public enum TransactionPurpose
    {
        NonUser,
        User,
    }

    public interface IActiveTransaction : IDisposable
    {
        void Commit();
    }

    /// <summary>
    /// Records each committed transaction by name and purpose.
    /// </summary>
    public class TransactionManager
    {
        public List<(string Name, TransactionPurpose Purpose)> Committed { get; } = new List<(string, TransactionPurpose)>();

        public IActiveTransaction BeginTransaction(string name, TransactionPurpose purpose)
        {
            return new Transaction(() => this.Committed.Add((name, purpose)));
        }

        private class Transaction : IActiveTransaction
        {
            private readonly Action commit;

            public Transaction(Action commit)
            {
                this.commit = commit;
            }

            public void Commit()
            {
                this.commit();
            }

            public void Dispose()
            {
            }
        }
    }

    public enum Directionality
    {
        Control,
        Indicator,
    }

    public interface IDirectionalControl
    {
        Directionality Directionality { get; }
    }

    public interface IQualifiedScopeService
    {
        Envoy Envoy { get; }
    }

    public static class TargetScopeServiceHelpers
    {
        public static IQualifiedScopeService GetOwningTrueTargetScope(Envoy envoy)
        {
            return envoy?.TargetScope;
        }
    }
}

namespace NationalInstruments.SourceModel.Persistence
{
    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class)]
    public class ParsableNamespaceSchemaAttribute : ExportAttribute
    {
        public ParsableNamespaceSchemaAttribute(string namespaceName, string version)
            : base(typeof(NamespaceSchema))
        {
            this.NamespaceName = namespaceName;
            this.Version = version;
        }

        public string NamespaceName { get; }

        public string Version { get; }
    }

    public abstract class NamespaceSchema
    {
        protected NamespaceSchema(Assembly assembly)
        {
            this.Assembly = assembly;
        }

        public Assembly Assembly { get; }

        public abstract string NamespaceName { get; }

        public abstract string FeatureSetName { get; }
    }
}

namespace NationalInstruments.SourceModel.Envoys
{
    /// <summary>
    /// A target's envoy: its binding keywords choose the service factories that serve it. A target
    /// is its own target scope; a null TargetScope leaves the scope unresolved.
    /// </summary>
    public class Envoy : IQualifiedScopeService
    {
        private readonly CompositionHost host;

        public Envoy(CompositionHost host, params string[] bindingKeywords)
        {
            this.host = host;
            this.BindingKeywords = bindingKeywords;
            this.TargetScope = this;
        }

        public IEnumerable<string> BindingKeywords { get; }

        public IQualifiedScopeService TargetScope { get; set; }

        Envoy IQualifiedScopeService.Envoy => this;

        /// <summary>
        /// Creates the service from the first factory of that service type bound to one of this
        /// envoy's keywords; null when none is.
        /// </summary>
        public T QueryService<T>() where T : class
        {
            var factory = this.host.GetExportedValues<EnvoyServiceFactory>().FirstOrDefault(f =>
                f.GetType().GetCustomAttribute<ExportEnvoyServiceFactoryAttribute>().ServiceType == typeof(T)
                && BindsToKeywordAttribute.Of(f.GetType()).Intersect(this.BindingKeywords).Any());
            return factory?.CreateService(this, this.host) as T;
        }
    }

    public abstract class EnvoyService
    {
        public Envoy AssociatedEnvoy { get; internal set; }
    }

    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class)]
    public class ExportEnvoyServiceFactoryAttribute : ExportAttribute
    {
        public ExportEnvoyServiceFactoryAttribute(Type serviceType)
            : base(typeof(EnvoyServiceFactory))
        {
            this.ServiceType = serviceType;
        }

        public Type ServiceType { get; }
    }

    public abstract class EnvoyServiceFactory
    {
        protected ICompositionHost Host { get; private set; }

        public EnvoyService CreateService(Envoy envoy, ICompositionHost host)
        {
            this.Host = host;
            EnvoyService service = this.CreateService();
            service.AssociatedEnvoy = envoy;
            return service;
        }

        protected abstract EnvoyService CreateService();
    }
}
