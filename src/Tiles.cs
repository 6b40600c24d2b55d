/*
 * Wraps a tile layer's grid so plugins see ITile adapters instead of TileData. Each indexer read
 * and enumeration step passes the underlying TileData through Adapters.CreateAdapter.
 */
using System.Collections.Generic;

using Maps.Plugins.Interfaces;

using Rendario.Applications.Perseus.Interfaces;
using Rendario.Applications.Perseus.Project;

// ReSharper disable once CheckNamespace
namespace Maps.Plugins.Adapters
{
    class Tiles : ITiles
    {
        private TileLayer TileLayer { get; set; }

        public Tiles(TileLayer tileLayer)
        {
            TileLayer = tileLayer;
        }

        /// <summary>
        /// Drops the layer reference. The indexer and both enumerators read TileLayer.Tiles, so
        /// none of them may be used after this call.
        /// </summary>
        public void LayerDestroyed()
        {
            TileLayer = null;
        }

        public ITile this[int column, int row]
        {
            get { return Adapters.CreateAdapter(TileLayer.Tiles[column, row]); }
        }

        /// <summary>
        /// Runs lazily, so TileLayer is read on the first MoveNext rather than here.
        /// </summary>
        public IEnumerator<ITile> GetEnumerator()
        {
            foreach (TileData t in TileLayer.Tiles)
            {
                yield return Adapters.CreateAdapter(t);
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            foreach (TileData t in TileLayer.Tiles)
            {
                yield return Adapters.CreateAdapter(t);
            }
        }
    }
}
