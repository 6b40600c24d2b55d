using System;
using Rendario.Applications.Perseus.Project;
using Maps.Plugins.Interfaces;

namespace Maps.Plugins.Adapters
{
    /// <summary>
    /// Plugin view of a single tile. Queued is the adapter's own value, starting from the tile's;
    /// TileLayerAdapter.UpdateQueuedState copies it back to the layer's tiles.
    /// </summary>
    public class TileAdapter : ITile
    {
        private bool tileDestroyed;

        public TileAdapter(TileData tile)
        {
            tileDestroyed = false;
            TileData = tile;
            Queued = tile.Queued;
        }

        public TileData TileData { get; }

        public int Column => TileData.Column;

        public int Row => TileData.Row;

        public bool Queued { get; set; }

        public bool IsDestroyed => tileDestroyed;

        public event EventHandler Destroyed;

        /// <summary>
        /// Called when the tile is deleted or its layer is reset; marks the adapter and raises
        /// Destroyed.
        /// </summary>
        public void TileDestroyed()
        {
            tileDestroyed = true;
            Destroyed?.Invoke(this, EventArgs.Empty);
        }
    }
}
