/*
 * Converts project objects to plugin-facing interfaces and back, through static CreateAdapter
 * overloads and Get...ForAdapter lookups. A null argument yields null. Otherwise most overloads
 * hand off to a shared layers directory or a templates directory, which produce or find the
 * matching object. The layers directory is reached through a replaceable factory, so
 * SetLayersDirectory and ResetLayerDirectory change what every later static call uses. The
 * templates directory is static but is only assigned by the constructor, so an Adapters instance
 * must exist, and Initialize must run, before template conversions work.
 */
using System;
using Rendario.Applications.Perseus.Project;
using Rendario.SharedProject.Common.ExtensionMethods;
using Maps.Common.Services;
using Maps.Plugins.Interfaces;
using Maps.Plugins.Interfaces.Services;
using Maps.Plugins.Interfaces.Templates;

namespace Maps.Plugins.Adapters
{
    public class Adapters
    {
        /// <summary>
        /// Created once when the type is initialised and shared by all callers; ResetLayerDirectory
        /// falls back to it.
        /// </summary>
        private static readonly ILayersDirectory defaultLayersDirectory = new LayersDirectory();
        /// <summary>
        /// Called on every access of layersDirectory, so a factory that builds a new directory each
        /// time gives each call its own directory.
        /// </summary>
        private static Func<ILayersDirectory> layersDirectoryCreation = () => defaultLayersDirectory;
        private static TemplatesDirectory templatesDirectory;

        private static ILayersDirectory layersDirectory => layersDirectoryCreation();

        public static void SetLayersDirectory(Func<ILayersDirectory> newLayersDirectoryCreation)
        {
            layersDirectoryCreation = newLayersDirectoryCreation;
        }

        public Adapters()
        {
            // A static field set from an instance constructor: the newest Adapters instance
            // decides which templates directory every static template call uses.
            templatesDirectory = new TemplatesDirectory();
        }

        public void Initialize()
        {
            // The directory is taken from the factory at this moment, so a factory installed later
            // is not initialised by this call.
            layersDirectory.Initialize();
            templatesDirectory.Initialize();
        }

        /// <summary>
        /// No adapter object is built; the argument itself is returned typed as the interface.
        /// </summary>
        public static IHolderInfo CreateAdapter(HolderLayer holder)
        {
            return holder;
        }

        public static IFiducialInfo CreateAdapter(FiducialInfo fiducial)
        {
            return fiducial;
        }

        public static IProject CreateAdapter(PerseusProject perseusProject)
        {
            if (perseusProject == null)
            {
                return null;
            }
            // A new ProjectAdapter is built on every call, so two calls for the same project yield
            // two distinct wrapper objects.
            return new ProjectAdapter(perseusProject);
        }

        /// <summary>
        /// Maps a plugin layer back to the project side; when the directory cannot resolve it, a
        /// new PluginLayerAdapter is built on every call.
        /// </summary>
        public static Rendario.Applications.Perseus.Project.ILayer CreateAdapter(Maps.Plugins.Interfaces.ILayer layer)
        {
            if (layer == null)
            {
                return null;
            }
            // If the underlying layer is one of the project layers, return that instead of the plugin wrapper
            var projlayer = layersDirectory.GetLayerForAdapter(layer);
            if (projlayer != null)
            {
                return projlayer;
            }
            // Otherwise assume this is a plugin layer.
            return new PluginLayerAdapter(layer);
        }

        public static ITile CreateAdapter(TileData tile)
        {
            if (tile == null)
            {
                return null;
            }
            return layersDirectory.GetAdapter(tile);
        }

        public static TileData CreateAdapter(ITile tile)
        {
            if (tile == null)
            {
                return null;
            }
            return layersDirectory.GetTileForAdapter(tile);
        }

        public static ITileLayer CreateAdapter(TileLayer tileLayer)
        {
            if (tileLayer == null)
            {
                return null;
            }
            return layersDirectory.GetAdapter(tileLayer);
        }

        public static Maps.Plugins.Interfaces.ILayerGroup CreateAdapter(Rendario.Applications.Perseus.Project.ILayerGroup layerGroup)
        {
            if (layerGroup == null)
            {
                return null;
            }
            return layersDirectory.GetAdapter(layerGroup);
        }

        public static IImageLayer CreateAdapter(ImagePyramidLayer layer)
        {
            if (layer == null)
            {
                return null;
            }
            return layersDirectory.GetAdapter(layer);
        }

        public static Maps.Plugins.Interfaces.ILayer CreateAdapter(Rendario.Applications.Perseus.Project.ILayer layer)
        {
            if (layer == null)
            {
                return null;
            }
            return layersDirectory.GetAdapter(layer);
        }

        public static Maps.Plugins.Interfaces.IVisibleLayer CreateAdapter(Rendario.Applications.Perseus.Project.IVisibleLayer layer)
        {
            if (layer == null)
            {
                return null;
            }
            // The cast throws InvalidCastException for an IVisibleLayer that does not derive from
            // VisibleLayerBase.
            return layersDirectory.GetAdapter((VisibleLayerBase)layer);
        }

        public static IAnnotationLayer CreateAdapter(AnnotationLayer layer)
        {
            if (layer == null)
            {
                return null;
            }
            return layersDirectory.GetAdapter(layer);
        }

        public static IMeasurementLayer CreateAdapter(MeasurementLayer layer)
        {
            if (layer == null)
            {
                return null;
            }
            return layersDirectory.GetAdapter(layer);
        }

        public static ITileSetTemplate CreateAdapter(TileSetTemplate template)
        {
            if (template == null)
            {
                return null;
            }
            // Needs a constructed Adapters instance; before one exists, templatesDirectory is null
            // and this call throws NullReferenceException.
            return templatesDirectory.GetAdapter(template);
        }

        public static void ResetLayerDirectory()
        {
            // Undoes any SetLayersDirectory call; the default directory keeps whatever state it
            // already had.
            SetLayersDirectory(() => defaultLayersDirectory);
        }

        public static TileLayer GetTileLayerForAdapter(ITileLayer tileLayerAdapter)
        {
            if(tileLayerAdapter == null)
            {
                return null;
            }
            // The as cast also gives null when the directory maps the adapter to a layer that is
            // not a TileLayer.
            return layersDirectory.GetLayerForAdapter(tileLayerAdapter) as TileLayer;
        }
        public static Rendario.Applications.Perseus.Project.ILayer GetLayerForAdapter(Maps.Plugins.Interfaces.ILayer layer)
        {
            if (layer == null)
            {
                return null;
            }
            return layersDirectory.GetLayerForAdapter(layer);
        }

        public static TileSetTemplate GetTemplateForAdapter(ITileSetTemplate templateAdapter)
        {
            if (templateAdapter == null)
            {
                return null;
            }
            return templatesDirectory.GetTemplateForAdapter(templateAdapter);
        }
    }
}
