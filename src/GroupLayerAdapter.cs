/*
 * Presents a project layer group to plugins as an ILayerGroup whose Layers collection holds the
 * adapters of the group's children. Any change in the project collection rebuilds the whole
 * adapter list, and OnDestroyed removes that subscription.
 */
using Rendario.Applications.Common;
using Rendario.Applications.Perseus.Project;
using Maps.Plugins.Interfaces;
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Maps.Plugins.Adapters
{
    public class GroupLayerAdapter : LayerAdapter, Maps.Plugins.Interfaces.ILayerGroup
    {
        /// <summary>
        /// The same instance that Layers returns; it wraps layers, so plugins see every rebuild but
        /// cannot change the list.
        /// </summary>
        public ReadOnlyObservableCollection<Maps.Plugins.Interfaces.ILayer> readOnlyLayers;
        private ObservableCollection<Maps.Plugins.Interfaces.ILayer> layers;

        public GroupLayerAdapter(Rendario.Applications.Perseus.Project.ILayer layer) : base(layer)
        {
            layers = new ObservableCollection<Maps.Plugins.Interfaces.ILayer>();
            readOnlyLayers = new ReadOnlyObservableCollection<Maps.Plugins.Interfaces.ILayer>(layers);
            LayerGroup.Layers.CollectionChanged += LayerGroup_Layers_CollectionChanged;
            RefreshLayers();
        }

        protected override void Layer_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.Layer_PropertyChanged(sender, e);
            switch (e.PropertyName)
            {
                case "PluginGuid":
                    OnPropertyChanged("PluginGuid");
                    break;
                case "MetaDataLocation":
                    OnPropertyChanged("MetaDataLocation");
                    break;
                default:
                    break;
            }
        }

        private Rendario.Applications.Perseus.Project.ILayerGroup LayerGroup => Layer as Rendario.Applications.Perseus.Project.ILayerGroup;

        /// <summary>
        /// The group must also implement IPluginOwned, or the cast throws InvalidCastException.
        /// </summary>
        public System.Guid PluginGuid { get => ((IPluginOwned)LayerGroup).PluginGuid; set => ((IPluginOwned)LayerGroup).PluginGuid = value; }

        public string MetaDataLocation { get => LayerGroup.MetaDataLocation; }
        public string ProjectFileSystemPath { get => Layer.ProjectFileSystemPath; }

        public ReadOnlyObservableCollection<Maps.Plugins.Interfaces.ILayer> Layers { get => readOnlyLayers; }


        /// <summary>
        /// The list is rebuilt rather than patched, so subscribers see a Reset followed by one Add
        /// per child.
        /// </summary>
        private void LayerGroup_Layers_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RefreshLayers();
        }
        protected override void OnDestroyed()
        {
            // Unsubscribes first; the base then removes the PropertyChanged handler and raises
            // Destroyed.
            LayerGroup.Layers.CollectionChanged -= LayerGroup_Layers_CollectionChanged;
            base.OnDestroyed();
        }

        private void RefreshLayers()
        {
            layers.Clear();
            foreach (var l in LayerGroup.Layers)
            {
                // Each child is converted through Adapters.CreateAdapter, so the list holds
                // whatever object the factory returns for that child.
                layers.Add(Adapters.CreateAdapter(l));
            }
        }
    }
}
