/*
 * Exposes a project visible layer to plugins through IVisibleLayer, reusing GroupLayerAdapter for
 * the layer reference. Position and rotation go through ToBase conversions. Width and Height are
 * read from GetVisibleBounds on each access. Transforms are kept as a history of entries, each
 * with a description, and are folded into one matrix when read.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

using Rendario.Applications.Perseus.Base.Types;
using Rendario.Applications.Perseus.Base.Types.Conversions;
using Rendario.Applications.Perseus.Project;

using Maps.Plugins.Interfaces;
using ILayer = Rendario.Applications.Perseus.Project.ILayer;
using IVisibleLayer = Maps.Plugins.Interfaces.IVisibleLayer;
using Position = Rendario.Applications.Perseus.Base.Types.Position;
using Size = Rendario.Applications.Perseus.Base.Types.Size;

namespace Maps.Plugins.Adapters
{
    public class VisibleLayerAdapter : GroupLayerAdapter, IVisibleLayer
    {
        protected VisibleLayerBase VisibleLayer
        {
            // Uses an "as" cast, so this is null when the wrapped layer is not a VisibleLayerBase.
            // Every member below then dereferences null.
            get { return Layer as VisibleLayerBase; }
        }

        public VisibleLayerAdapter(ILayer layer)
            : base(layer)
        {
        }

        public List<System.Tuple<string, System.Windows.Media.Color>> Legend
        {
            get { return VisibleLayer.Legend; }
        }

        public Position StagePosition
        {
            get { return VisibleLayer.StagePosition.ToBase(); }
        }

        public Angle LayerRotation
        {
            get { return VisibleLayer.LayerRotation.ToBase(); }
        }

        /// <summary>
        /// Recomputes the bounds on every read; Height does the same, so reading both costs two
        /// GetVisibleBounds calls.
        /// </summary>
        public Length Width
        {
            get { return VisibleLayer.GetVisibleBounds().Width; }
        }

        public Length Height
        {
            get { return VisibleLayer.GetVisibleBounds().Height; }
        }

        public Matrix AggregatedTransform
        {
            // Combines every entry in the transform history rather than returning only the latest
            // one.
            get { return VisibleLayer.TransformHistory.Aggregate(); }
        }

        public void ApplyTransform(Matrix transform, string description)
        {
            // Appends to the history instead of replacing it, so AggregatedTransform includes this
            // transform together with all earlier ones.
            VisibleLayer.TransformHistory.Add(new TransformData(transform, description));
        }

        /// <summary>
        /// Nullable value passed straight through in both directions.
        /// </summary>
        public double? AdditiveOpacity
        {
            get { return VisibleLayer.AdditiveOpacity; }
            set { VisibleLayer.AdditiveOpacity = value; }
        }

        public Rendario.Applications.Perseus.Base.Types.FovRectangle GetVisibleBounds()
        {
            return VisibleLayer.GetVisibleBounds();
        }
    }
}
