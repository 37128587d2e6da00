// Stand-in for the host editor's composition: it composes the plug-in's MEF parts and creates
// parts with their imports satisfied, as the editor that loads the plug-in does.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using NationalInstruments.Design;
using NationalInstruments.Shell;
using NationalInstruments.SourceModel.Persistence;
using NationalInstruments.VI.SourceModel;

namespace NationalInstruments.Composition
{
    public interface ICompositionHost
    {
        T CreateInstance<T>();
    }

    public class CompositionHost : ICompositionHost
    {
        private readonly CompositionContainer container;

        public CompositionHost(ComposablePartCatalog catalog)
        {
            this.container = new CompositionContainer(catalog);
        }

        public T CreateInstance<T>()
        {
            T part = Activator.CreateInstance<T>();
            this.container.SatisfyImportsOnce(part);
            return part;
        }

        public IEnumerable<T> GetExportedValues<T>()
        {
            return this.container.GetExportedValues<T>();
        }

        /// <summary>
        /// Lets each exported command content push what it shows for the selection, as the shell does.
        /// </summary>
        public CommandPresentationContext Present(params IViewModel[] selection)
        {
            var context = new CommandPresentationContext(this, selection);
            foreach (var content in this.GetExportedValues<IPushCommandContent>())
            {
                content.CreateCommandContentForSelection(context);
            }
            return context;
        }

        public NamespaceSchema FindNamespaceSchema(string namespaceName)
        {
            return this.GetExportedValues<NamespaceSchema>().FirstOrDefault(schema => schema.GetType().GetCustomAttribute<ParsableNamespaceSchemaAttribute>().NamespaceName == namespaceName);
        }

        /// <summary>
        /// The refnum classes that the rcx streams of every exported provider define.
        /// </summary>
        public IEnumerable<string> LoadRcxClasses()
        {
            return this.GetExportedValues<IRcxProvider>().SelectMany(provider => provider.LoadRcxStreams())
                .SelectMany(stream => XDocument.Load(stream).Root.Elements("Class")).Select(c => (string)c.Attribute("Name"));
        }
    }
}
