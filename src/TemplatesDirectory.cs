using System.Collections.Generic;
using System.Linq;
using Rendario.Applications.Perseus.Project;
using Maps.Plugins.Interfaces.Templates;

namespace Maps.Plugins.Adapters
{
    /// <summary>
    /// Keeps track of the tile-set templates and their adapters
    /// </summary>
    class TemplatesDirectory
    {
        /// <summary>
        /// Dictionary of all known templates and their adapters
        /// </summary>
        Dictionary<TileSetTemplate, TileSetTemplateAdapter> registeredTemplates = new Dictionary<TileSetTemplate, TileSetTemplateAdapter>();

        /// <summary>
        /// Starts the directory with no template registered.
        /// </summary>
        public void Initialize()
        {
            lock (registeredTemplates)
            {
                registeredTemplates.Clear();
            }
        }

        /// <summary>
        /// One adapter per template: every request for the same template gets the same instance.
        /// </summary>
        public ITileSetTemplate GetAdapter(TileSetTemplate template)
        {
            lock (registeredTemplates)
            {
                TileSetTemplateAdapter adapter;
                if (!registeredTemplates.ContainsKey(template))
                {
                    adapter = new TileSetTemplateAdapter(template);
                    registeredTemplates.Add(template, adapter);
                }
                else
                {
                    adapter = registeredTemplates[template];
                }
                return adapter;
            }
        }

        public TileSetTemplate GetTemplateForAdapter(ITileSetTemplate adapter)
        {
            lock (registeredTemplates)
            {
                // Null for adapters that this directory did not hand out.
                TileSetTemplateAdapter known = registeredTemplates.Values.FirstOrDefault(a => a == adapter);
                return known?.Template;
            }
        }
    }
}
