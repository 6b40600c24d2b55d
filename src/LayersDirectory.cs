/*
 * Maps the application's project layers to plugin-facing adapter objects by keeping one record per
 * layer, created on the first adapter request and reused after that. Each record holds its adapter
 * only through a weak reference and builds a new one if the old one has been collected. Initialize
 * subscribes to the project watcher. Removing a layer or group drops its record and tells any live
 * adapter that the layer is gone. Deleting or resetting tiles invalidates only the tile adapters
 * kept inside a tile layer's record. All dictionary access happens under a lock on
 * registeredLayers, and each record also locks its own objects.
 */
using Rendario.Applications.Perseus.Interfaces;
using Rendario.Applications.Perseus.Project;
using Maps.Common.Services;
using Maps.Plugins.Interfaces;
using Maps.Plugins.Interfaces.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using ILayer = Rendario.Applications.Perseus.Project.ILayer;
using ILayerGroup = Rendario.Applications.Perseus.Project.ILayerGroup;
using IVisibleLayer = Maps.Plugins.Interfaces.IVisibleLayer;

namespace Maps.Plugins.Adapters
{
    /// <summary>
    /// Keeps track of all the layers and their adapters 
    /// </summary>
    class LayersDirectory : ILayersDirectory
    {
        #region Private Fields

        /// <summary>
        /// Both services are looked up on every access rather than cached, so each use gets
        /// whatever the service locator returns at that moment.
        /// </summary>
        IProjectWatcher projectWatcher => MapsServices.GetService<IProjectWatcher>();
        IProjectService projectService => MapsServices.GetService<IProjectService>();

        /// <summary>
        /// Dictionary of all known layers and their adapters
        /// </summary>
        Dictionary<ILayer, LayerRecord> registeredLayers = new Dictionary<ILayer, LayerRecord>();


        #endregion Private Fields

        /// <summary>
        /// Until this runs, the directory does not react to project changes, so records for removed
        /// layers would stay in the dictionary and their adapters would never be told.
        /// </summary>
        public void Initialize()
        {
            projectWatcher.LayerRemoved += ProjectWatcher_LayerRemoved;
            projectWatcher.GroupRemoved += ProjectWatcher_GroupRemoved;
            projectWatcher.TileLayerResized += ProjectWatcher_TileLayerResized;
            projectWatcher.TileLayerReset += ProjectWatcher_TileLayerReset;
            projectWatcher.TileDeleted += ProjectWatcher_TileDeleted;
        }

        /// <summary>
        /// Both tile GetAdapter overloads register tile layers with a TileLayerRecord, which is why
        /// the record is read as one here. The layer record stays registered and only the deleted
        /// tile's adapter entry is invalidated.
        /// </summary>
        private void ProjectWatcher_TileDeleted(object sender, Rendario.Applications.Perseus.Project.TileDeletedEventArgs e)
        {
            lock (registeredLayers)
            {
                if (registeredLayers.ContainsKey(e.TileLayer))
                {
                    TileLayerRecord rec = registeredLayers[e.TileLayer] as TileLayerRecord;
                    rec.DisableTile(e.Tile);
                }
            }
        }

        /// <summary>
        /// A reset invalidates every tile adapter of the layer but keeps the layer's record and its
        /// layer adapter, so later tile requests build new tile adapters under the same layer
        /// adapter.
        /// </summary>
        private void ProjectWatcher_TileLayerReset(object sender, Rendario.Applications.Perseus.Project.TileLayerResetEventArgs e)
        {
            lock (registeredLayers)
            {
                if (registeredLayers.ContainsKey(e.TileLayer))
                {
                    TileLayerRecord rec = registeredLayers[e.TileLayer] as TileLayerRecord;
                    rec.DisableTiles();
                }
            }
        }

        /// <summary>
        /// Subscribed to but handled with no action, so existing tile adapters and the layer
        /// adapter survive a resize unchanged.
        /// </summary>
        private void ProjectWatcher_TileLayerResized(object sender, Rendario.Applications.Perseus.Project.TileLayerResizedEventArgs e)
        {
        }

        /// <summary>
        /// The record is taken out of the dictionary before Disable runs, so a later GetAdapter for
        /// the same group builds a new record and a new adapter instead of returning the disabled
        /// one. Groups that were never registered are ignored.
        /// </summary>
        private void ProjectWatcher_GroupRemoved(object sender, GroupRemovedEventArgs e)
        {
            lock (registeredLayers)
            {
                if (registeredLayers.ContainsKey(e.LayerGroup))
                {
                    LayerRecord rec = registeredLayers[e.LayerGroup];
                    registeredLayers.Remove(e.LayerGroup);
                    rec.Disable();
                }
            }
        }

        /// <summary>
        /// Same order as for groups: unregister first, then notify the live adapter, if any. A
        /// layer removed before any adapter was requested has no entry, and nothing happens.
        /// </summary>
        private void ProjectWatcher_LayerRemoved(object sender, LayerRemovedEventArgs e)
        {
            lock (registeredLayers)
            {
                if (registeredLayers.ContainsKey(e.Layer))
                {
                    LayerRecord rec = registeredLayers[e.Layer];
                    registeredLayers.Remove(e.Layer);
                    rec.Disable();
                }
            }
        }


        /// <summary>
        /// Lazily registers the layer. The record captures the project that is current at creation
        /// time, and the tile layer adapter is built with that project, so a later project change
        /// does not affect an existing record.
        /// </summary>
        public ITileLayer GetAdapter(TileLayer tileLayer)
        {
            lock (registeredLayers)
            {
                TileLayerRecord rec;
                if (!registeredLayers.ContainsKey(tileLayer))
                {
                    rec = new TileLayerRecord(projectService.CurrentProject);
                    rec.TileLayer = tileLayer;
                    registeredLayers.Add(tileLayer, rec);
                }
                else
                {
                    rec = (registeredLayers[tileLayer] as TileLayerRecord);
                }
                // LayerAdapter returns the cached adapter while something still references it and
                // otherwise creates a new one. Callers that need a stable adapter identity must
                // keep their own reference.
                return rec.LayerAdapter as ITileLayer;
            }
        }

        /// <summary>
        /// Registers the tile's owning layer if needed, exactly as the tile-layer overload does,
        /// and then hands the request to that record's per-tile weak cache.
        /// </summary>
        public ITile GetAdapter(TileData tile)
        {

            lock (registeredLayers)
            {
                TileLayer tileLayer = tile.TileLayer;
                TileLayerRecord rec;
                if (!registeredLayers.ContainsKey(tileLayer))
                {
                    rec = new TileLayerRecord(projectService.CurrentProject);
                    rec.TileLayer = tileLayer;
                    registeredLayers.Add(tileLayer, rec);
                }
                else
                {
                    rec = (registeredLayers[tileLayer] as TileLayerRecord);
                }
                return rec.GetTileAdapter(tile);
            }
        }

        /// <summary>
        /// Involves no dictionary lookup and takes no lock. It reads the tile straight from the
        /// adapter, so it works only for ITile instances that are TileAdapter objects produced
        /// here.
        /// </summary>
        public TileData GetTileForAdapter(ITile tile)
        {
            return (tile as TileAdapter).TileData;
        }

      


        /// <summary>
        /// Same get-or-create pattern as the other overloads, keyed by the group itself, with a
        /// LayerGroupRecord producing a group adapter.
        /// </summary>
        public Maps.Plugins.Interfaces.ILayerGroup GetAdapter(LayerGroup group)
        {
            lock (registeredLayers)
            {
                LayerGroupRecord rec;
                if (!registeredLayers.ContainsKey(group))
                {
                    rec = new LayerGroupRecord();
                    rec.LayerGroup = group;
                    registeredLayers.Add(group, rec);
                }
                else
                {
                    rec = (registeredLayers[group] as LayerGroupRecord);
                }
                return rec.LayerAdapter as Maps.Plugins.Interfaces.ILayerGroup;
            }
        }

        /// <summary>
        /// Get-or-create for annotation layers. The returned adapter comes from
        /// AnnotationLayerRecord.CreateAdapter.
        /// </summary>
        public IAnnotationLayer GetAdapter(AnnotationLayer annotationLayer)
        {
            lock (registeredLayers)
            {
                AnnotationLayerRecord rec;
                if (!registeredLayers.ContainsKey(annotationLayer))
                {
                    rec = new AnnotationLayerRecord();
                    rec.AnnotationLayer = annotationLayer;
                    registeredLayers.Add(annotationLayer, rec);
                }
                else
                {
                    rec = (registeredLayers[annotationLayer] as AnnotationLayerRecord);
                }
                return rec.LayerAdapter as IAnnotationLayer;
            }
        }

        /// <summary>
        /// Get-or-create for measurement layers. The returned adapter comes from
        /// MeasurementLayerRecord.CreateAdapter.
        /// </summary>
        public IMeasurementLayer GetAdapter(MeasurementLayer measurementLayer)
        {
            lock (registeredLayers)
            {
                MeasurementLayerRecord rec;
                if (!registeredLayers.ContainsKey(measurementLayer))
                {
                    rec = new MeasurementLayerRecord();
                    rec.MeasurementLayer = measurementLayer;
                    registeredLayers.Add(measurementLayer, rec);
                }
                else
                {
                    rec = (registeredLayers[measurementLayer] as MeasurementLayerRecord);
                }
                return rec.LayerAdapter as IMeasurementLayer;
            }
        }

        /// <summary>
        /// Routes through the ILayer dispatcher, so a concrete LayerGroup reaches the typed
        /// overload, while any other ILayerGroup implementation goes through the generic group
        /// branch there.
        /// </summary>
        public Maps.Plugins.Interfaces.ILayerGroup GetAdapter(ILayerGroup group)
        {
            return GetAdapter(group as ILayer) as Maps.Plugins.Interfaces.ILayerGroup;
        }

        /// <summary>
        /// Get-or-create for image pyramid layers. Its record builds the adapter with the pyramid
        /// provider and layers manager services.
        /// </summary>
        public IImageLayer GetAdapter(ImagePyramidLayer pyramidLayer)
        {
            lock (registeredLayers)
            {
                ImagePyramidLayerRecord rec;
                if (!registeredLayers.ContainsKey(pyramidLayer))
                {
                    rec = new ImagePyramidLayerRecord();
                    rec.PyramidLayer = pyramidLayer;
                    registeredLayers.Add(pyramidLayer, rec);
                }
                else
                {
                    rec = (registeredLayers[pyramidLayer] as ImagePyramidLayerRecord);
                }
                return rec.LayerAdapter as IImageLayer;
            }
        }

        /// <summary>
        /// Catch-all typed overload for visible layers that are none of the more specific kinds
        /// checked earlier in the ILayer dispatcher.
        /// </summary>
        public IVisibleLayer GetAdapter(VisibleLayerBase visibleLayer)
        {
            lock (registeredLayers)
            {
                VisibleLayerRecord rec;
                if (!registeredLayers.ContainsKey(visibleLayer))
                {
                    rec = new VisibleLayerRecord();
                    rec.VisibleLayer = visibleLayer;
                    registeredLayers.Add(visibleLayer, rec);
                }
                else
                {
                    rec = (registeredLayers[visibleLayer] as VisibleLayerRecord);
                }
                return rec.LayerAdapter as IVisibleLayer;
            }
        }

        /// <summary>
        /// Tests concrete types in a fixed order and returns on the first match, with
        /// VisibleLayerBase last. For example, a TileLayer goes to GetAdapter(TileLayer) and gets a
        /// TileLayerRecord, which keeps its record type consistent with what the tile event
        /// handlers expect.
        /// </summary>
        public Maps.Plugins.Interfaces.ILayer GetAdapter(ILayer layer)
        {
            {
                if (layer is LayerGroup group)
                    return GetAdapter(group);
                else if (layer is TileLayer tiles)
                    return GetAdapter(tiles);
                else if (layer is MeasurementLayer measurement)
                    return GetAdapter(measurement);
                else if (layer is AnnotationLayer annotation)
                    return GetAdapter(annotation);
                else if (layer is ImagePyramidLayer pyramid)
                    return GetAdapter(pyramid);
                else if (layer is VisibleLayerBase visible)
                    return GetAdapter(visible);
            }
            // Reached only for layers of none of the types above: other ILayerGroup
            // implementations get a LayerGroupRecord, and anything else gets a plain LayerRecord
            // with the base LayerAdapter.
            lock (registeredLayers)
            {
                if (layer is ILayerGroup group)
                {
                    LayerGroupRecord rec;
                    if (!registeredLayers.ContainsKey(group))
                    {
                        rec = new LayerGroupRecord();
                        rec.LayerGroup = group;
                        registeredLayers.Add(group, rec);
                    }
                    else
                    {
                        rec = (registeredLayers[group] as LayerGroupRecord);
                    }
                    return rec.LayerAdapter as Maps.Plugins.Interfaces.ILayerGroup;
                }
                else
                {
                    LayerRecord rec;
                    if (!registeredLayers.ContainsKey(layer))
                    {
                        rec = new LayerRecord();
                        rec.Layer = layer;
                        registeredLayers.Add(layer, rec);
                    }
                    else
                    {
                        rec = registeredLayers[layer];
                    }
                    return rec.LayerAdapter;
                }
            }
        }

        /// <summary>
        /// Reverse lookup by a linear scan over all records using reference equality. It returns
        /// null for an adapter that this directory did not hand out or whose layer has since been
        /// removed.
        /// </summary>
        public ILayer GetLayerForAdapter(Maps.Plugins.Interfaces.ILayer adapter)
        {
            lock (registeredLayers)
            {
                LayerRecord rec = registeredLayers.Values.FirstOrDefault<LayerRecord>(r => r.LayerAdapter == adapter);
                if (rec != null)
                    return rec.Layer;
                return null;
            }
        }

        #region Interior Classes

        /// <summary>
        /// Base class for the classes that will keep track of the relationship between a single layer and
        /// its adapter
        /// </summary>
        class LayerRecord
        {
            #region Protected Properties

            /// <summary>
            /// Looked up on each access. Derived records read it when they build adapters.
            /// </summary>
            protected ILayersManagerService layersManagerService => MapsServices.GetService<ILayersManagerService>();

            #endregion Protected Properties

            #region Protected Fields

            /// <summary>
            /// Guards the layer and the weak adapter reference. TileLayerRecord.Disable also takes
            /// it before taking the tile dictionary lock, giving the order syncObject then
            /// tileAdapterRefs.
            /// </summary>
            protected object syncObject = new object();

            #endregion Protected Fields

            #region Private Fields

            /// <summary>
            /// The layer that we are keeping track of.
            /// </summary>
            ILayer layer;

            /// <summary>
            /// Weak reference to the layer adapter so that if nobody is using it then it will
            /// get garbage collected.
            /// </summary>
            WeakReference layerAdapterRef = new WeakReference(null, false);

            #endregion Private Fields

            #region Public Properties

            /// <summary>
            /// The layer that we are keeping track of
            /// </summary>
            public ILayer Layer
            {
                // Read without taking syncObject, unlike the setter and LayerAdapter.
                get => layer;

                // Assigning a different layer builds its adapter immediately through the virtual
                // CreateAdapter. Assigning the same layer again keeps the existing adapter.
                set
                {
                    lock (syncObject)
                    {
                        if (layer != value)
                        {
                            layer = value;
                            // The new adapter is held only weakly, so it may be collected before
                            // anyone reads LayerAdapter, in which case the getter simply creates
                            // another one.
                            layerAdapterRef.Target = CreateAdapter(layer);
                        }
                    }
                }
            }

            /// <summary>
            /// Get the adapter for the layer we are keeping track of
            /// </summary>
            public Maps.Plugins.Interfaces.ILayer LayerAdapter
            {
                // Returns null while no layer is set. Otherwise it returns the live adapter, or
                // builds and caches a new one when the previous one was collected.
                get
                {
                    lock (syncObject)
                    {
                        if (layer == null)
                            return null;

                        Maps.Plugins.Interfaces.ILayer adapter = layerAdapterRef.Target as Maps.Plugins.Interfaces.ILayer;
                        if (adapter == null)
                        {
                            adapter = CreateAdapter(layer);
                            layerAdapterRef.Target = adapter;
                        }
                        return adapter;
                    }
                }
            }

            #endregion Public Properties

            #region Public Methods

            /// <summary>
            /// Notify the layer adapter that its associated Layer has been removed from the project
            /// </summary>
            public virtual void Disable()
            {
                // Only an adapter that is still alive is notified. A collected adapter has no
                // observers left to inform, so nothing is done for it.
                lock (syncObject)
                {
                    Maps.Plugins.Interfaces.ILayer adapter = layerAdapterRef.Target as Maps.Plugins.Interfaces.ILayer;
                    if (adapter != null)
                    {
                        (adapter as LayerAdapter).LayerDestroyed();
                    }
                }
            }

            #endregion Public Methods

            #region Protected Methods

            /// <summary>
            /// Create a layer adapter for the specified layer
            /// </summary>
            /// <param name="layer"></param>
            /// <returns></returns>
            protected virtual Maps.Plugins.Interfaces.ILayer CreateAdapter(ILayer layer)
            {
                // Fallback used by every derived record when the layer is not of the type that
                // record expects.
                return new LayerAdapter(layer);
            }

            #endregion Protected Methods
        }


        /// <summary>
        /// Produces GroupLayerAdapter for groups. Its LayerGroup property is a typed view over
        /// Layer.
        /// </summary>
        class LayerGroupRecord : LayerRecord
        {
            #region Protected Methods

            /// <summary>
            /// A non-group layer assigned through the inherited Layer setter still gets an adapter,
            /// from the base class.
            /// </summary>
            protected override Maps.Plugins.Interfaces.ILayer CreateAdapter(ILayer layer)
            {
                if (layer is ILayerGroup group)
                    return new GroupLayerAdapter(group);
                return base.CreateAdapter(layer);
            }

            #endregion Protected Methods

            #region Public Properties

            public ILayerGroup LayerGroup
            {
                get { return Layer as ILayerGroup; }
                set { Layer = value; }
            }

            #endregion Public Properties
        }


        /// <summary>
        /// A class to keep track of the relationship between the TileData objects and
        /// weak references to their TileAdapters
        /// </summary>
        class TileLayerRecord : VisibleLayerRecord
        {
            #region Private Properties

            private IHistogramService histogramManager => MapsServices.GetService<IHistogramService>();
            private ILayerLockService layerLockService => MapsServices.GetService<ILayerLockService>();


            #endregion Private Properties

            #region Private Fields

            /// <summary>
            /// Dictionary associating the Perseus TileData objects with weak references to the
            /// corresponding plugin tile adapter objects
            /// </summary>
            Dictionary<TileData, WeakReference> tileAdapterRefs = new Dictionary<TileData, WeakReference>();
            /// <summary>
            /// Set in the constructor, before TileLayer is assigned, because assigning the layer
            /// immediately calls CreateAdapter, which needs the project.
            /// </summary>
            PerseusProject project;

            #endregion Private Fields

            public TileLayerRecord(PerseusProject project) : base()
            {
                this.project = project;
            }

            /// <summary>
            /// Builds the tile layer adapter with the project captured at construction, and falls
            /// back to the visible-layer and plain adapters for other layer types.
            /// </summary>
            protected override Maps.Plugins.Interfaces.ILayer CreateAdapter(ILayer layer)
            {
                if (layer is TileLayer tileLayer)
                    return new TileLayerAdapter(tileLayer, project);
                return base.CreateAdapter(layer);
            }

            #region Public Properties

            public TileLayer TileLayer
            {
                get { return Layer as TileLayer; }
                set { Layer = value; }
            }

            #endregion Public Properties

            #region Public Methods

            /// <summary>
            /// Uses its own lock on the tile dictionary, separate from syncObject. When a cached
            /// adapter has been collected, the existing weak reference entry is reused and pointed
            /// at a new adapter instead of adding a second entry.
            /// </summary>
            public ITile GetTileAdapter(TileData tile)
            {
                lock (tileAdapterRefs)
                {
                    TileAdapter adapter;
                    if (tileAdapterRefs.ContainsKey(tile))
                    {
                        WeakReference weakRef = tileAdapterRefs[tile];
                        adapter = weakRef.Target as TileAdapter;
                        if (adapter == null)
                        {
                            adapter = new TileAdapter(tile);
                            weakRef.Target = adapter;
                        }
                    }
                    else
                    {
                        adapter = new TileAdapter(tile);
                        tileAdapterRefs.Add(tile, new WeakReference(adapter));
                    }
                    return adapter;
                }
            }

            /// <summary>
            /// Does no lookup in the tile dictionary. It requires a TileAdapter instance.
            /// </summary>
            public TileData GetTileForAdapter(ITile tileAdapter)
            {
                return (tileAdapter as TileAdapter).TileData;
            }

            /// <summary>
            /// Invalidate all the TileAdapters associated with this layer
            /// </summary>
            public void DisableTiles()
            {
                // Notifies every live tile adapter first and then clears all entries, so the next
                // GetTileAdapter call for any tile creates a fresh adapter.
                lock (tileAdapterRefs)
                {
                    foreach (WeakReference weakRef in tileAdapterRefs.Values)
                    {
                        TileAdapter adapter = weakRef.Target as TileAdapter;
                        if (adapter != null)
                        {
                            adapter.TileDestroyed();
                        }
                    }
                    tileAdapterRefs.Clear();
                }
            }

            /// <summary>
            /// Notify the adapter of the specified tile, if it is still alive, that the tile has been deleted.
            /// </summary>
            public void DisableTile(TileData tile)
            {
                lock (tileAdapterRefs)
                {
                    // The entry is removed after notifying, as DisableTiles clears all of them.
                    if (tileAdapterRefs.ContainsKey(tile))
                    {
                        WeakReference weakRef = tileAdapterRefs[tile];
                        TileAdapter adapter = weakRef.Target as TileAdapter;
                        if (adapter != null)
                        {
                            adapter.TileDestroyed();
                        }
                        tileAdapterRefs.Remove(tile);
                    }
                }
            }

            /// <summary>
            /// Invalidates the tiles before the layer adapter, holding syncObject around both. The
            /// base Disable takes syncObject again, which is allowed because C# locks are reentrant
            /// on the same thread.
            /// </summary>
            public override void Disable()
            {
                lock (syncObject)
                {
                    DisableTiles();
                    base.Disable();
                }
            }

            #endregion Public Methods
        }

        /// <summary>
        /// Part of the chain AnnotationLayerRecord → VisibleLayerRecord → LayerRecord: a visible
        /// layer that is not an AnnotationLayer gets a VisibleLayerAdapter, and any other layer
        /// gets a LayerAdapter.
        /// </summary>
        class AnnotationLayerRecord : VisibleLayerRecord
        {
            protected override Maps.Plugins.Interfaces.ILayer CreateAdapter(ILayer layer)
            {
                if (layer is AnnotationLayer annotation)
                    return new AnnotationLayerAdapter(annotation);
                return base.CreateAdapter(layer);
            }

            public AnnotationLayer AnnotationLayer
            {
                get { return Layer as AnnotationLayer; }
                set { Layer = value; }
            }
        }

        /// <summary>
        /// Follows the same fallback chain as the annotation record, with MeasurementLayerAdapter
        /// for measurement layers.
        /// </summary>
        class MeasurementLayerRecord : VisibleLayerRecord
        {
            protected override Maps.Plugins.Interfaces.ILayer CreateAdapter(ILayer layer)
            {
                if (layer is MeasurementLayer measurement)
                    return new MeasurementLayerAdapter(measurement);
                return base.CreateAdapter(layer);
            }

            public MeasurementLayer MeasurementLayer
            {
                get { return Layer as MeasurementLayer; }
                set { Layer = value; }
            }
        }


        /// <summary>
        /// Follows the same fallback chain, with ImageLayerAdapter for pyramid layers.
        /// </summary>
        class ImagePyramidLayerRecord : VisibleLayerRecord
        {
            /// <summary>
            /// Resolved each time an adapter is created and passed into it together with the layers
            /// manager service.
            /// </summary>
            private IImagePyramidProvider pyramidProvider => MapsServices.GetService<IImagePyramidProvider>();


            protected override Maps.Plugins.Interfaces.ILayer CreateAdapter(ILayer layer)
            {
                if (layer is ImagePyramidLayer pyramid)
                    return new ImageLayerAdapter(pyramid, pyramidProvider, layersManagerService);
                return base.CreateAdapter(layer);
            }

            public ImagePyramidLayer PyramidLayer
            {
                get { return Layer as ImagePyramidLayer; }
                set { Layer = value; }
            }


        }

        /// <summary>
        /// Base for all visible-layer records. Its CreateAdapter is the middle step of the fallback
        /// chain used by the annotation, measurement, pyramid and tile records.
        /// </summary>
        class VisibleLayerRecord : LayerRecord
        {
            protected override Maps.Plugins.Interfaces.ILayer CreateAdapter(ILayer layer)
            {
                if (layer is VisibleLayerBase visible)
                    return new VisibleLayerAdapter(visible);
                return base.CreateAdapter(layer);
            }

            /// <summary>
            /// Null when the assigned layer is not a VisibleLayerBase, because the cast uses as.
            /// </summary>
            public VisibleLayerBase VisibleLayer
            {
                get { return Layer as VisibleLayerBase; }
                set { Layer = value; }
            }
        }



        #endregion Interior Classes
    }
}
