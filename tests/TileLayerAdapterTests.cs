/*
 * Tests for the tile-layer adapter. Settings written on the adapter land on the TileLayer, and
 * channels are registered with histograms. A drag that moves a grid mask asks whether to refresh
 * it, and on refresh every tile is queued in the background. Tile adapters are cached, mapped back
 * to host tiles, and destroyed on tile deletion or layer reset. xUnit creates a new instance for
 * every test, so each test starts from a fresh layer and adapter.
 */
using System;
using System.Linq;
using System.Threading;
using Maps.Plugins.Interfaces;
using Maps.Plugins.Interfaces.Services.DialogFactoryService.Dialogs.MessageDialog;
using Rendario.Applications.Perseus.Base.Types;
using Rendario.Applications.Perseus.Project;
using Xunit;
using HostAngle = Rendario.Quantities.Angle;

namespace Maps.Plugins.Adapters.Tests
{
    public class TileLayerAdapterTests : TestHost
    {
        /// <summary>
        /// Question and Waiting are the dialog texts, checked in the order Dialogs.Shown records
        /// them.
        /// </summary>
        private const string Question = "Grid mask data obsolete";
        private const string Waiting = "Updating mask";
        /// <summary>
        /// Three columns by two rows gives six tiles, the count the refresh tests wait for.
        /// </summary>
        private readonly TileLayer layer = new TileLayer("Tiles", 3, 2);
        private readonly ITileLayer adapter;

        public TileLayerAdapterTests()
        {
            adapter = Adapters.CreateAdapter(layer);
        }

        [Fact]
        public void SettingsReachTheLayer()
        {
            adapter.SetScanResolution(100, 50);
            adapter.Columns = 4;
            adapter.HorizontalOverlap = 0.1;
            // This replaces the width set by SetScanResolution, so the layer ends at (200, 50);
            // four columns by two rows gives eight tiles.
            adapter.TilePixelWidth = 200;
            adapter.Planes = 3;
            adapter.Reset();
            // IsLocked is read from the lock entry for the layer's Guid when it is queried, so a
            // lock set after the other calls still shows.
            Locks[layer.Guid].IsLocked = true;

            Assert.Equal((4u, 8), (layer.Columns, layer.CountTiles()));
            Assert.Equal(0.1, layer.OverlapHorizontal.RawValue);
            Assert.Equal((200, 50), (layer.ScanResolution.Width, layer.ScanResolution.Height));
            Assert.Equal(3, layer.Planes);
            Assert.Equal("/data/project", layer.ResetLocation);
            Assert.True(adapter.IsLocked);
        }

        [Fact]
        public void OverlapOfMinusInfinityStoresZero()
        {
            // Minus infinity is stored as an overlap of zero.
            adapter.VerticalOverlap = double.NegativeInfinity;

            Assert.Equal(0.0, layer.OverlapVertical.RawValue);
        }

        [Fact]
        public void ChannelsCarryTheirHistogramBoundsAndClearingUnregistersThem()
        {
            // CreateChannel registers a histogram under the channel's Guid with the given bounds
            // as minimum and maximum intensity.
            var channel = adapter.CreateChannel(10, 200);
            var histogram = Histograms.GetHistogram(channel.Guid);
            Assert.Equal((10, 200), (histogram.MinPixelIntensity, histogram.MaxPixelIntensity));

            var channels = adapter.ChannelDefinitions;
            adapter.AddChannel(channel);
            Assert.Same(channel, layer.ChannelDefinitions.Single());
            Assert.Same(channel, channels.Single());

            // Clearing empties both the host list and the live adapter list. It also drops the
            // registration, so a later lookup yields a different histogram.
            adapter.ClearChannels();
            Assert.Empty(layer.ChannelDefinitions);
            Assert.Empty(channels);
            Assert.NotSame(histogram, Histograms.GetHistogram(channel.Guid));
        }

        [Fact]
        public void AddChannelRejectsNullAndForeignDefinitions()
        {
            Assert.Throws<ArgumentException>(() => adapter.AddChannel(null));
            // Null and any IChannelDefinition that is not the host's own type are refused with
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => adapter.AddChannel(new ForeignChannel()));
        }

        [Fact]
        public void MovedGridMaskIsRefreshedOnYesBehindTheWaitingDialog()
        {
            object sender = null;
            adapter.DragFinished = (s, args) => sender = s;
            Dialogs.Answer = Result.Yes;

            // A 1 m drag of an unacquired grid asks Question. Yes then shows Waiting and queues
            // all six tiles off the calling thread, hence the wait of up to 5000 ms.
            layer.Drag(new Length(1.0), Length.Empty, Angle.Empty);

            Assert.Same(adapter, sender);
            Assert.True(SpinWait.SpinUntil(() => layer.CountTilesToAcquire() == 6, 5000));
            Assert.Equal(new[] { Question, Waiting }, Dialogs.Shown);
        }

        [Fact]
        public void NoIsRememberedAsTheDefault()
        {
            Dialogs.Answer = Result.No;

            layer.Drag(new Length(1.0), Length.Empty, Angle.Empty);

            // No skips the Waiting dialog and queues nothing. The answer becomes the stored
            // default, while asking stays on.
            Assert.Equal(new[] { Question }, Dialogs.Shown);
            Assert.True(layer.AskToRefreshGridMask);
            Assert.False(layer.RefreshGridMaskDefault);
            Assert.Equal(0, layer.CountTilesToAcquire());
        }

        [Fact]
        public void NotAskingAgainLetsTheDefaultDecide()
        {
            Dialogs.Answer = Result.Yes;
            // Choosing not to be asked again turns asking off, so later drags follow the stored
            // default without a question.
            Dialogs.AnswerNotAgain = true;
            layer.Drag(new Length(1.0), Length.Empty, Angle.Empty);
            Assert.False(layer.AskToRefreshGridMask);
            // Waiting for the second dialog makes sure the first refresh is done before the tiles
            // are unqueued.
            Assert.True(SpinWait.SpinUntil(() => Dialogs.Shown.Count == 2, 5000));

            foreach (var tile in layer.Tiles)
            {
                // Unqueuing every tile means a count of six afterwards can only come from the
                // second refresh.
                tile.Queued = false;
            }
            // A rotation-only drag counts as movement and triggers a refresh.
            layer.Drag(Length.Empty, Length.Empty, new Angle(0.1));

            Assert.True(SpinWait.SpinUntil(() => layer.CountTilesToAcquire() == 6, 5000));
            Assert.Equal(new[] { Question, Waiting, Waiting }, Dialogs.Shown);
        }

        [Fact]
        public void NoQuestionForAcquiredTilesOtherMasksOrDragsThatMovedNothing()
        {
            // A drag that moves nothing, a non-grid mask, or any tile already acquired each
            // suppress the question.
            layer.Drag(Length.Empty, Length.Empty, Angle.Empty);
            layer.MaskShape = MaskShape.Ellipse;
            layer.Drag(new Length(1.0), Length.Empty, Angle.Empty);
            layer.MaskShape = MaskShape.Grid;
            layer.Tiles[0, 0].Acquired = true;
            layer.Drag(new Length(1.0), Length.Empty, Angle.Empty);

            Assert.Empty(Dialogs.Shown);
        }

        [Fact]
        public void TilesReachPluginsAsAdaptersAndQueuedStateGoesBack()
        {
            // Tiles are indexed [column, row], and repeat lookups return the cached adapter.
            var tile = adapter.Tiles[1, 0];
            var other = adapter.Tiles[2, 1];

            Assert.Equal((1, 0), (tile.Column, tile.Row));
            Assert.Same(tile, adapter.Tiles[1, 0]);
            // CreateAdapter on a tile adapter maps back to the host TileData.
            Assert.Same(layer.Tiles[1, 0], Adapters.CreateAdapter(tile));
            Assert.Equal(6, adapter.Tiles.Count());

            tile.Queued = true;
            other.Queued = true;
            // Queued flags set on tile adapters reach the host tiles only through this call.
            adapter.UpdateQueuedState();

            Assert.Equal(new[] { layer.Tiles[1, 0], layer.Tiles[2, 1] }, layer.Tiles.Cast<TileData>().Where(t => t.Queued));
        }

        [Fact]
        public void ResetDestroysEveryTileAdapterAndDeletionOnlyItsOwn()
        {
            var first = adapter.Tiles[0, 0];
            var second = adapter.Tiles[1, 1];
            var destroyed = 0;
            first.Destroyed += (sender, args) => destroyed++;

            // Deleting one tile destroys only its adapter and raises Destroyed once.
            Watcher.OnTileDeleted(layer, layer.Tiles[0, 0]);
            Assert.Equal((true, false, 1), (first.IsDestroyed, second.IsDestroyed, destroyed));

            Watcher.OnTileLayerReset(layer);
            Assert.True(second.IsDestroyed);
            // After a reset every old adapter is destroyed, and the next lookup builds a new one.
            Assert.NotSame(second, adapter.Tiles[1, 1]);
        }

        [Fact]
        public void LayerChangesAreReRaisedUnderThePluginNamesAndEvents()
        {
            var changes = Changes(adapter);
            var allAcquired = 0;
            double? progress = null;
            adapter.AllTilesAreAcquiredChanged += (sender, args) => allAcquired++;
            adapter.AcquisitionProgressChanged += (sender, args) => progress = args.Value;

            // LayerRotation comes back as ScanRotation. Acquiring the only acquired tile raises
            // both HasAcquiredTiles and AllTilesAreAcquired, and the AllTilesAreAcquiredChanged
            // event fires once.
            layer.LayerRotation = new HostAngle(1.0);
            layer.Tiles[0, 0].Acquired = true;
            layer.SetAcquisitionProgress(40.0);

            Assert.Equal(new[] { "ScanRotation", "HasAcquiredTiles", "AllTilesAreAcquired", "AcquisitionProgress" }, changes);
            Assert.Equal(1, allAcquired);
            Assert.Equal(40.0, progress);
        }

        /// <summary>
        /// ForeignChannel implements the plugin interface but is not the host's ChannelDefinition
        /// type, so AddChannel refuses it.
        /// </summary>
        private class ForeignChannel : IChannelDefinition
        {
            public Guid Guid { get; } = Guid.NewGuid();
            public ushort UserMinPixelIntensity { get; set; }
            public ushort UserMaxPixelIntensity { get; set; }
        }
    }
}
