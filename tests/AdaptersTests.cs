using System;
using System.Collections.Generic;
using Maps.Plugins.Interfaces;
using Maps.Plugins.Interfaces.Templates;
using Rendario.Applications.Perseus.Project;
using Xunit;
using ILayer = Rendario.Applications.Perseus.Project.ILayer;
using ILayerGroup = Rendario.Applications.Perseus.Project.ILayerGroup;

namespace Maps.Plugins.Adapters.Tests
{
    /// <summary>
    /// xUnit builds a new instance for every test, so each one starts with freshly registered
    /// services and a freshly initialized Adapters.
    /// </summary>
    public class AdaptersTests : TestHost
    {
        [Fact]
        public void ProjectAdapterReadsTheProjectAndRenamesAClashingLayer()
        {
            var project = Adapters.CreateAdapter(Project);
            Assert.Equal(("Project", Project.Guid, "About", "/data/project"),
                (project.DisplayName, project.Guid, project.Description, project.FileSystemLocation));

            // The group holds two layers named "Layer". The one passed as new gets the suffix,
            // giving "Layer (2)".
            var group = new LayerGroup("Group");
            ILayer newLayer = new HolderLayer("Layer");
            group.Layers.Add(new HolderLayer("Layer"));
            group.Layers.Add(newLayer);
            project.AssignUniqueLayerName(Adapters.CreateAdapter((ILayerGroup)group), Adapters.CreateAdapter(newLayer));

            Assert.Equal("Layer (2)", newLayer.DisplayName);
        }

        /// <summary>
        /// Each row pairs a layer with the type name of the adapter it must get. OtherVisibleLayer
        /// is of none of the host's own kinds and ends on the general visible adapter, while a
        /// holder typed as ILayer gets the plain LayerAdapter.
        /// </summary>
        public static IEnumerable<object[]> LayerKinds() => new[]
        {
            new object[] { new LayerGroup("Group"), nameof(GroupLayerAdapter) },
            new object[] { new TileLayer("Tiles", 2, 2), nameof(TileLayerAdapter) },
            new object[] { new MeasurementLayer("Measurement"), nameof(MeasurementLayerAdapter) },
            new object[] { new AnnotationLayer("Annotation"), nameof(AnnotationLayerAdapter) },
            new object[] { new ImagePyramidLayer("Image"), "ImageLayerAdapter" },
            new object[] { new OtherVisibleLayer(), nameof(VisibleLayerAdapter) },
            new object[] { new HolderLayer("Holder"), nameof(LayerAdapter) },
        };

        [Theory]
        [MemberData(nameof(LayerKinds))]
        public void EachLayerKindGetsItsOwnAdapterOnceAndMapsBack(ILayer layer, string adapterType)
        {
            var adapter = Adapters.CreateAdapter(layer);

            Assert.Equal(adapterType, adapter.GetType().Name);
            // A second request for the same layer must return the cached adapter, not an equal new
            // one.
            Assert.Same(adapter, Adapters.CreateAdapter(layer));
            Assert.Same(layer, Adapters.GetLayerForAdapter(adapter));
            // For every row but the tile layer, both sides are null, so this also checks that an
            // adapter that is not an ITileLayer gives null.
            Assert.Same(layer as TileLayer, Adapters.GetTileLayerForAdapter(adapter as ITileLayer));
        }

        [Fact]
        public void PluginLayerBecomesAProjectLayerAndAKnownAdapterGivesItsLayerBack()
        {
            var pluginLayer = new PluginLayer();
            var projectLayer = Adapters.CreateAdapter(pluginLayer);
            var changes = Changes(projectLayer);

            // The change is made on the plugin's object and must show through the project-side
            // wrapper, raised once under the same name.
            pluginLayer.DisplayName = "Renamed";

            Assert.Equal("Renamed", projectLayer.DisplayName);
            Assert.Equal(new[] { "DisplayName" }, changes);
            ILayer holder = new HolderLayer("Holder");
            // The inner call wraps the holder in a LayerAdapter. Passing that adapter back must
            // give the wrapped layer itself, not a second wrapper.
            Assert.Same(holder, Adapters.CreateAdapter(Adapters.CreateAdapter(holder)));
        }

        [Fact]
        public void RemovedLayerDestroysItsAdapterAndTheNextRequestGetsANewOne()
        {
            ILayer layer = new HolderLayer("Holder");
            var adapter = Adapters.CreateAdapter(layer);
            var destroyed = 0;
            adapter.Destroyed += (sender, args) => destroyed++;

            // Removal through the watcher must destroy the adapter, raise Destroyed exactly once,
            // drop the adapter-to-layer link and empty the cache entry.
            Watcher.OnLayerRemoved(layer);

            Assert.True(adapter.IsDestroyed);
            Assert.Equal(1, destroyed);
            Assert.Null(Adapters.GetLayerForAdapter(adapter));
            Assert.NotSame(adapter, Adapters.CreateAdapter(layer));
        }

        [Fact]
        public void RemovedGroupDestroysItsAdapterWhichStopsFollowingTheGroup()
        {
            var group = new LayerGroup("Group");
            var adapter = Adapters.CreateAdapter((ILayerGroup)group);

            Watcher.OnGroupRemoved(group);
            // This layer is added after removal to prove the destroyed adapter no longer follows
            // the group's collection.
            group.Layers.Add(new HolderLayer("Late"));

            Assert.True(adapter.IsDestroyed);
            Assert.Empty(adapter.Layers);
            Assert.NotSame(adapter, Adapters.CreateAdapter((ILayerGroup)group));
        }

        [Fact]
        public void TemplatesRoundTripAndUnknownAdaptersGiveNull()
        {
            var first = new TileSetTemplate();
            var second = new TileSetTemplate();
            var firstAdapter = Adapters.CreateAdapter(first);
            var secondAdapter = Adapters.CreateAdapter(second);

            // Templates are cached per instance, not per type, so two templates of one class get
            // two adapters.
            Assert.Same(firstAdapter, Adapters.CreateAdapter(first));
            Assert.NotSame(firstAdapter, secondAdapter);
            Assert.Same(first, Adapters.GetTemplateForAdapter(firstAdapter));
            Assert.Same(second, Adapters.GetTemplateForAdapter(secondAdapter));
            // A template that did not come from Adapters maps back to null.
            Assert.Null(Adapters.GetTemplateForAdapter(new ForeignTemplate()));
        }

        [Fact]
        public void HolderAndFiducialInfoReachPluginsAsThemselves()
        {
            var holder = new HolderLayer("Holder");
            var fiducial = new FiducialInfo();

            // Typed as HolderLayer rather than ILayer, the call picks another overload than the
            // LayerKinds row, and the object itself comes back.
            Assert.Same(holder, Adapters.CreateAdapter(holder));
            Assert.Same(fiducial, Adapters.CreateAdapter(fiducial));
        }

        [Fact]
        public void AnotherLayersDirectoryServesAdaptersUntilReset()
        {
            ILayer layer = new HolderLayer("Holder");
            var other = new FixedLayersDirectory();
            // FixedLayersDirectory throws from Initialize and from every other member. This test
            // therefore passes only while setting the directory and creating a layer adapter call
            // nothing on it but GetAdapter(ILayer).
            Adapters.SetLayersDirectory(() => other);
            try
            {
                Assert.Same(other.Adapter, Adapters.CreateAdapter(layer));
            }
            finally
            {
                // The reset sits in finally so a failed assertion still restores the default
                // directory, which the last assertion relies on.
                Adapters.ResetLayerDirectory();
            }
            Assert.IsType<LayerAdapter>(Adapters.CreateAdapter(layer));
        }

        [Fact]
        public void NullGivesNull()
        {
            // Each cast selects a different overload, and every one must turn null into null
            // rather than throw.
            Assert.Null(Adapters.CreateAdapter((PerseusProject)null));
            Assert.Null(Adapters.CreateAdapter((Maps.Plugins.Interfaces.ILayer)null));
            Assert.Null(Adapters.CreateAdapter((TileData)null));
            Assert.Null(Adapters.CreateAdapter((ITile)null));
            Assert.Null(Adapters.CreateAdapter((TileLayer)null));
            Assert.Null(Adapters.CreateAdapter((ILayerGroup)null));
            Assert.Null(Adapters.CreateAdapter((ImagePyramidLayer)null));
            Assert.Null(Adapters.CreateAdapter((ILayer)null));
            Assert.Null(Adapters.CreateAdapter((Rendario.Applications.Perseus.Project.IVisibleLayer)null));
            Assert.Null(Adapters.CreateAdapter((AnnotationLayer)null));
            Assert.Null(Adapters.CreateAdapter((MeasurementLayer)null));
            Assert.Null(Adapters.CreateAdapter((TileSetTemplate)null));
            Assert.Null(Adapters.GetTileLayerForAdapter(null));
            Assert.Null(Adapters.GetLayerForAdapter(null));
            Assert.Null(Adapters.GetTemplateForAdapter(null));
        }

        [Fact]
        public void AdaptersAreEqualWhenTheyWrapTheSameLayer()
        {
            ILayer layer = new HolderLayer("Holder");
            var tileLayer = new TileLayer("Tiles", 1, 1);
            var tileAdapter = (TileLayerAdapter)Adapters.CreateAdapter(tileLayer);

            // Adapters compare by the layer they wrap. A new LayerAdapter equals the cached one,
            // and a holder with the same name but another identity does not.
            Assert.Equal<Maps.Plugins.Interfaces.ILayer>(new LayerAdapter(layer), Adapters.CreateAdapter(layer));
            Assert.NotEqual<Maps.Plugins.Interfaces.ILayer>(new LayerAdapter(new HolderLayer("Holder")), Adapters.CreateAdapter(layer));
            Assert.True(tileAdapter == new TileLayerAdapter(tileLayer, Project));
            // A tile adapter also counts as equal to its raw layer.
            Assert.True(tileAdapter.Equals(tileLayer));
        }

        private class ForeignTemplate : ITileSetTemplate
        {
        }

        private class FixedLayersDirectory : ILayersDirectory
        {
            public readonly Maps.Plugins.Interfaces.ILayer Adapter = new PluginLayer();

            public Maps.Plugins.Interfaces.ILayer GetAdapter(ILayer layer) => Adapter;
            public void Initialize() => throw new NotSupportedException();
            public ITileLayer GetAdapter(TileLayer tileLayer) => throw new NotSupportedException();
            public ITile GetAdapter(TileData tile) => throw new NotSupportedException();
            public TileData GetTileForAdapter(ITile tile) => throw new NotSupportedException();
            public Maps.Plugins.Interfaces.ILayerGroup GetAdapter(LayerGroup group) => throw new NotSupportedException();
            public IAnnotationLayer GetAdapter(AnnotationLayer annotationLayer) => throw new NotSupportedException();
            public IMeasurementLayer GetAdapter(MeasurementLayer measurementLayer) => throw new NotSupportedException();
            public Maps.Plugins.Interfaces.ILayerGroup GetAdapter(ILayerGroup group) => throw new NotSupportedException();
            public IImageLayer GetAdapter(ImagePyramidLayer pyramidLayer) => throw new NotSupportedException();
            public Maps.Plugins.Interfaces.IVisibleLayer GetAdapter(VisibleLayerBase visibleLayer) => throw new NotSupportedException();
            public ILayer GetLayerForAdapter(Maps.Plugins.Interfaces.ILayer adapter) => throw new NotSupportedException();
        }
    }
}
