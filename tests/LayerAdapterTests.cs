/*
 * Tests for the adapters that wrap host project layers for plugins. Each test builds a host layer,
 * wraps it with Adapters.CreateAdapter, acts on one side and checks the other. Writes on the
 * adapter must land on the host layer. Host changes must come back as notifications under the
 * plugin's property names. Positions and sizes must pass through the adapter's aggregated
 * transform.
 */
using System;
using System.Linq;
using System.Windows.Media;
using Maps.Common.Pyramid;
using Maps.Plugins.Interfaces;
using Rendario.Applications.Perseus.Base.Interfaces;
using Rendario.Applications.Perseus.Base.Types;
using Rendario.Applications.Perseus.Project;
using Xunit;
using HostAngle = Rendario.Quantities.Angle;
using HostLength = Rendario.Quantities.Length;
using ILayerGroup = Rendario.Applications.Perseus.Project.ILayerGroup;
using SalPosition = Rendario.Applications.SAL.Position;

namespace Maps.Plugins.Adapters.Tests
{
    public class LayerAdapterTests : TestHost
    {
        [Fact]
        public void LayerAdapterPassesValuesThroughAndReRaisesLayerChanges()
        {
            var layer = new HolderLayer("Holder");
            var adapter = Adapters.CreateAdapter((Rendario.Applications.Perseus.Project.ILayer)layer);
            // Changes(adapter) yields, in order, the property names the adapter raises; the list
            // is checked against the expected sequence at the end of the test.
            var changes = Changes(adapter);

            adapter.DisplayName = "Named";
            // A whitespace-only name is not stored: DisplayName stays "Named" and no second
            // DisplayName change is raised, so six writes give five names.
            adapter.DisplayName = "  ";
            adapter.Opacity = 0.25;
            adapter.Visible = false;
            adapter.Permissions = LayerPermission.Read;
            // This is written on the host layer, not the adapter, so its entry in the list shows
            // that host changes are re-raised.
            layer.HiddenInTreeview = true;

            Assert.Equal(("Named", 0.25, false, LayerPermission.Read), (layer.DisplayName, layer.Opacity, layer.Visible, layer.Permissions));
            Assert.Equal(new[] { "DisplayName", "Opacity", "Visible", "Permissions", "HiddenInTreeview" }, changes);
        }

        [Fact]
        public void GroupAdapterLayersFollowTheGroup()
        {
            var group = new LayerGroup("Group");
            Rendario.Applications.Perseus.Project.ILayer child = new HolderLayer("Child");
            var adapter = Adapters.CreateAdapter((ILayerGroup)group);

            group.Layers.Add(child);
            // Assert.Same shows CreateAdapter hands back one cached adapter per host object, and
            // that instance is what the group adapter's Layers contains.
            Assert.Same(Adapters.CreateAdapter(child), adapter.Layers.Single());
            group.Layers.Remove(child);
            Assert.Empty(adapter.Layers);
        }

        [Fact]
        public void VisibleAdapterSizesComeFromTheBoundsAndTransformsJoinTheAggregate()
        {
            // Width and Height come from TotalHfw and TotalVfw in meters, untouched by the
            // transforms applied below.
            var layer = new OtherVisibleLayer { TotalHfw = new HostLength(4.0), TotalVfw = new HostLength(3.0) };
            var adapter = Adapters.CreateAdapter(layer);
            var scale = new Matrix(2, 0, 0, 2, 0, 0);
            var shift = new Matrix(1, 0, 0, 1, 5, 0);

            adapter.ApplyTransform(scale, "scale");
            adapter.ApplyTransform(shift, "shift");

            Assert.Equal((4.0, 3.0), (adapter.Width.Meters, adapter.Height.Meters));
            // Transforms compose in the order applied: Multiply(scale, shift) scales first, so
            // point (1, 0) becomes (2, 0) and then (7, 0).
            Assert.Equal(Matrix.Multiply(scale, shift), adapter.AggregatedTransform);
        }

        [Fact]
        public void AnnotationOriginGoesThroughTheTransformBothWays()
        {
            // The SalPosition arguments are X, Y, Z, Rotation and AT, the same order the
            // StageRotation test asserts.
            var layer = new AnnotationLayer("Annotation") { StagePosition = new SalPosition(1.0, 3.0, 0.5, 0.0, 0.0) };
            var adapter = Adapters.CreateAdapter(layer);
            adapter.ApplyTransform(new Matrix(2, 0, 0, 2, 0, 0), "scale");

            var transformed = adapter.GetTransformedOrigin();
            // The 2x scale maps (1, 3) to (2, 6), while Z passes through unchanged as 0.5.
            Assert.Equal((2.0, 6.0, 0.5), (transformed.X.Value.Meters, transformed.Y.Value.Meters, transformed.Z.Value.Meters));

            // Setting goes through the inverse transform, so (8, 4) is halved to (4, 2) on the
            // host; the null components are left out of the check.
            adapter.SetTransformedOrigin(new Position(new Length(8.0), new Length(4.0), null, null, null, null));
            Assert.Equal((4.0, 2.0), (layer.StagePosition.X, layer.StagePosition.Y));
        }

        [Fact]
        public void AnnotationMicroscopeDataAndDragsReachThePlugin()
        {
            var layer = new AnnotationLayer("Annotation");
            var adapter = Adapters.CreateAdapter(layer);
            object sender = null;
            adapter.DragFinished = (s, args) => sender = s;
            // MicroscopeData reads through to the host layer, which has none yet.
            Assert.Null(adapter.MicroscopeData);

            layer.MicroscopeData = new AnnotationLayerMicroscopeData { MicroscopeModel = "Model" };
            layer.Drag(new Length(1.0), Length.Empty, Angle.Empty);

            Assert.Equal("Model", adapter.MicroscopeData.MicroscopeModel);
            // The host drag reaches the plugin callback with the adapter as sender, not the host
            // layer.
            Assert.Same(adapter, sender);
        }

        [Fact]
        public void AnnotationChangesAreReRaisedUnderThePluginNames()
        {
            var layer = new AnnotationLayer("Annotation");
            var changes = Changes(Adapters.CreateAdapter(layer));

            layer.TotalHfw = new HostLength(1.0);
            layer.TotalVfw = new HostLength(1.0);
            layer.LayerRotation = new HostAngle(1.0);
            layer.StagePosition = new SalPosition(1.0, 0.0, 0.0, 0.0, 0.0);

            // Four host writes give five names because a StagePosition change raises both Origin
            // and StageRotation.
            Assert.Equal(new[] { "Width", "Height", "Rotation", "Origin", "StageRotation" }, changes);
        }

        [Fact]
        public void StageRotationKeepsTheRestOfThePosition()
        {
            var layer = new AnnotationLayer("Annotation") { StagePosition = new SalPosition(1.0, 2.0, 3.0, 0.0, 0.5) };
            var adapter = Adapters.CreateAdapter(layer);

            // Only the Rotation part of StagePosition is replaced; X, Y, Z and AT keep their
            // values.
            adapter.StageRotation = new Angle(0.25);

            Assert.Equal((1.0, 2.0, 3.0, 0.25, 0.5), (layer.StagePosition.X, layer.StagePosition.Y, layer.StagePosition.Z, layer.StagePosition.Rotation, layer.StagePosition.AT));
            Assert.Equal(0.25, adapter.StageRotation.Radians);
        }

        [Fact]
        public void ImageAdapterFollowsChannelsAndReadsPixelsFromThePyramid()
        {
            var layer = new ImagePyramidLayer("Image");
            var channel = new ChannelDefinition();
            // Pixel sizes come from the pyramid registered under the layer's Guid.
            Pyramids.Add(layer.Guid, new ImagePyramid(new System.Drawing.Size(640, 480)));
            var adapter = Adapters.CreateAdapter(layer);
            var channels = adapter.ChannelDefinitions;

            layer.ChannelDefinitions.Add(channel);

            Assert.Same(channel, channels.Single());
            Assert.Same(channels, adapter.ChannelDefinitions);
            Assert.Equal((640, 480), (adapter.WidthInPixels, adapter.HeightInPixels));
        }

        [Fact]
        public void ImageWithoutPyramidHasNoPixels()
        {
            var adapter = Adapters.CreateAdapter(new ImagePyramidLayer("Image"));

            // With no pyramid registered for the layer's Guid, both pixel sizes are 0.
            Assert.Equal((0, 0), (adapter.WidthInPixels, adapter.HeightInPixels));
        }
    }
}
