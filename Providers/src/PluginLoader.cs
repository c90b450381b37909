/*
 * Finds ISQPlugin implementations by building a MEF catalog over the assemblies in a directory and
 * composing them into the ServerPlugins property, which is then returned.
 */
using System.Collections.Generic;
using System.IO;
using System.Collections;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition;
using SQPlugin;

namespace Providers
{
    internal class PluginLoader
    {
        [ImportMany(AllowRecomposition = true)]
        public IEnumerable<ISQPlugin> ServerPlugins { get; set; }

        public IEnumerable<ISQPlugin> LoadServerPlugins(string path)
        {
            if ( Directory.Exists(path) )
            {
                var catalog = new DirectoryCatalog(path);

                var container = new CompositionContainer(catalog);
                container.GetExports<ISQPlugin>();

                AttributedModelServices.ComposeParts(container, this);
            }
            
            // When the directory does not exist nothing is composed, so this returns whatever
            // ServerPlugins already holds, null on a fresh loader.
            return ServerPlugins;         
        }
    }
}
