/*
 * Exposes an image pyramid layer to plugins as IImageLayer. Channel definitions are mirrored into
 * an observable collection that follows the layer's own collection through a CollectionChanged
 * subscription, which OnDestroyed removes. Pixel sizes come from the pyramid that the provider
 * returns for the layer's Guid, and this lookup runs on each read. Plane and time-frame values
 * pass straight through to the project layer.
 */
using Rendario.Applications.Common;
using Rendario.Applications.Perseus.Interfaces;
using Rendario.Applications.Perseus.Project;
using Maps.Common.Pyramid;
using Maps.Common.Services;
using Maps.Plugins.Interfaces;
using Maps.Plugins.Interfaces.Services;
using Maps.Plugins.Services;
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Drawing;

namespace Maps.Plugins.Adapters
{
    class ImageLayerAdapter : VisibleLayerAdapter, IImageLayer
    {
        private IImagePyramidProvider pyramidProvider;
        private ObservableCollection<IChannelDefinition> channelDefinitions;
        private ReadOnlyObservableCollection<IChannelDefinition> readonlyChannelDefinitions;

        public ImageLayerAdapter(ImagePyramidLayer layer, IImagePyramidProvider pyramidProvider, ILayersManagerService layersManagerService) : base(layer)
        {
            this.pyramidProvider = pyramidProvider;
            ImagePyramidLayer.ChannelDefinitions.CollectionChanged += ChannelDefinitions_CollectionChanged;
            RefreshChannelDefinitions();
        }

        private void ChannelDefinitions_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RefreshChannelDefinitions();
        }

        /// <summary>
        /// Creates the collections once, then clears and refills them, so a
        /// ReadOnlyObservableCollection taken earlier follows the layer and raises its changes.
        /// </summary>
        private void RefreshChannelDefinitions()
        {
            if (channelDefinitions == null)
            {
                channelDefinitions = new ObservableCollection<IChannelDefinition>();
                readonlyChannelDefinitions = new ReadOnlyObservableCollection<IChannelDefinition>(channelDefinitions);
            }
            channelDefinitions.Clear();
            foreach (var channelDef in ImagePyramidLayer.ChannelDefinitions)
            {
                // The project's channel definitions are added as they are, without wrapping.
                channelDefinitions.Add(channelDef);
            }
        }

        protected override void OnDestroyed()
        {
            ImagePyramidLayer.ChannelDefinitions.CollectionChanged -= ChannelDefinitions_CollectionChanged;
            base.OnDestroyed();
        }

        private Size GetPyramidImageSize()
        {
            // The provider is queried on every call, so WidthInPixels and HeightInPixels each do
            // their own lookup.
            ImagePyramid pyramid = pyramidProvider.Get(Guid);

            if (pyramid == null)
            {
                // Size.Empty is 0 by 0, so both pixel properties return 0 when the provider has no
                // pyramid for this layer.
                return Size.Empty;
            }
            return pyramid.ImageSize;
        }

        protected ImagePyramidLayer ImagePyramidLayer => Layer as ImagePyramidLayer;

        #region IImageLayer Members

        public ReadOnlyObservableCollection<IChannelDefinition> ChannelDefinitions
        {
            get
            {
                if (channelDefinitions == null)
                {
                    RefreshChannelDefinitions();
                }
                return readonlyChannelDefinitions;
            }
        }

        public int HeightInPixels { get { return this.GetPyramidImageSize().Height; } }
        
        public int WidthInPixels { get { return this.GetPyramidImageSize().Width; } }

        public int NumPlanes { get { return this.ImagePyramidLayer.NumPlanes; } }

        public int NumTimeFrames { get { return this.ImagePyramidLayer.NumTimeFrames; } }

        public string OriginalFilename { get { return ImagePyramidLayer.OriginalFilename; } }

        public int CurrentPlane { get { return ImagePyramidLayer.CurrentPlane; } set { ImagePyramidLayer.CurrentPlane = value; } }

        public int CurrentTimeFrame { get { return ImagePyramidLayer.CurrentTimeFrame; } set { ImagePyramidLayer.CurrentTimeFrame = value; } }
        #endregion
    }
}
