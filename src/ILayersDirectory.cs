/*
 * Declares the two-way lookup between project-side layer and tile objects and their plugin-facing
 * adapters. Most methods are GetAdapter overloads keyed on a project type. GetTileForAdapter and
 * GetLayerForAdapter map an adapter back to its project object.
 */
using Rendario.Applications.Perseus.Project;

using Maps.Plugins.Interfaces;
using ILayer = Maps.Plugins.Interfaces.ILayer;
using ILayerGroup = Maps.Plugins.Interfaces.ILayerGroup;
using IVisibleLayer = Maps.Plugins.Interfaces.IVisibleLayer;

namespace Maps.Plugins.Adapters
{
    public interface ILayersDirectory
    {
        void Initialize();

        ITileLayer GetAdapter(TileLayer tileLayer);

        ITile GetAdapter(TileData tile);

        TileData GetTileForAdapter(ITile tile);

        ILayerGroup GetAdapter(LayerGroup group);

        IAnnotationLayer GetAdapter(AnnotationLayer annotationLayer);

        IMeasurementLayer GetAdapter(MeasurementLayer measurementLayer);

        /// <summary>
        /// Separate from the LayerGroup overload, so it must be chosen by the argument's static
        /// type.
        /// </summary>
        ILayerGroup GetAdapter(Rendario.Applications.Perseus.Project.ILayerGroup group);

        IImageLayer GetAdapter(ImagePyramidLayer pyramidLayer);

        IVisibleLayer GetAdapter(VisibleLayerBase visibleLayer);

        ILayer GetAdapter(Rendario.Applications.Perseus.Project.ILayer layer);

        /// <summary>
        /// Reverse of the ILayer GetAdapter overload.
        /// </summary>
        Rendario.Applications.Perseus.Project.ILayer GetLayerForAdapter(Maps.Plugins.Interfaces.ILayer adapter);

    }
}
