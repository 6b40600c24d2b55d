/*
 * Exposes a measurement layer to plugins as IMeasurementLayer. All behaviour comes from
 * VisibleLayerAdapter, and this class only adds a typed view of the wrapped layer.
 */
using Rendario.Applications.Perseus.Project;
using Maps.Plugins.Interfaces;
using ILayer = Rendario.Applications.Perseus.Project.ILayer;

namespace Maps.Plugins.Adapters
{
    public class MeasurementLayerAdapter : VisibleLayerAdapter, IMeasurementLayer
    {
        #region Protected Properties

        /// <summary>
        /// Null when the wrapped layer is not a MeasurementLayer, since the cast uses as.
        /// </summary>
        protected MeasurementLayer MeasurementLayer => Layer as MeasurementLayer;

        #endregion Protected Properties

        #region Construction

        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="layer">The layer that we are creating the adapter for</param>
        public MeasurementLayerAdapter(ILayer layer) : base(layer)
        {
        }

        #endregion Construction

    }
}
