using Rendario.Applications.Perseus.Project;
using Maps.Plugins.Interfaces.Templates;

namespace Maps.Plugins.Adapters
{
    /// <summary>
    /// Plugin view of a tile-set template; TemplatesDirectory hands out one per template.
    /// </summary>
    class TileSetTemplateAdapter : ITileSetTemplate
    {
        public TileSetTemplateAdapter(TileSetTemplate template)
        {
            Template = template;
        }

        public TileSetTemplate Template { get; }
    }
}
