// Stand-in for the host application's plugin interfaces, which the host hands to plugins; the host
// itself is not in this repo. Each declares what its adapter in src/ implements for plugins.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Media;
using Rendario.Applications.Perseus.Base.Interfaces;
using Rendario.Applications.Perseus.Base.Types;
using MaskShape = Rendario.Applications.Perseus.Project.MaskShape;

namespace Maps.Plugins.Interfaces
{
    public interface ILayer : INotifyPropertyChanged
    {
        string DisplayName { get; set; }
        Guid Guid { get; }
        bool IsExpanded { get; set; }
        bool IsSelected { get; set; }
        double Opacity { get; set; }
        bool Visible { get; set; }
        bool HiddenInTreeview { get; }
        bool IsDestroyed { get; }
        event EventHandler Destroyed;
        LayerPermission Permissions { get; set; }
    }

    public interface ILayerGroup : ILayer
    {
        Guid PluginGuid { get; set; }
        string MetaDataLocation { get; }
        string ProjectFileSystemPath { get; }
        ReadOnlyObservableCollection<ILayer> Layers { get; }
    }

    public interface IVisibleLayer : ILayerGroup
    {
        List<Tuple<string, Color>> Legend { get; }
        Position StagePosition { get; }
        Angle LayerRotation { get; }
        Length Width { get; }
        Length Height { get; }
        Matrix AggregatedTransform { get; }
        void ApplyTransform(Matrix transform, string description);
        double? AdditiveOpacity { get; set; }
        FovRectangle GetVisibleBounds();
    }

    public interface IAnnotationLayer : IVisibleLayer
    {
        System.Drawing.Color Color { get; set; }
        new Length Width { get; set; }
        new Length Height { get; set; }
        Position Origin { get; set; }
        Angle Rotation { get; set; }
        Angle StageRotation { get; set; }
        double FillOpacity { get; set; }
        string Notes { get; set; }
        bool IsArea { get; }
        bool IsEllipse { get; set; }
        Matrix Transform { get; }
        Position GetTransformedOrigin();
        void SetTransformedOrigin(Position pos);
        IAnnotationLayerMicroscopeData MicroscopeData { get; }
        EventHandler DragStarted { get; set; }
        EventHandler<PreviewLayerDraggingEventArgs> PreviewDragging { get; set; }
        EventHandler<LayerDraggingEventArgs> Dragging { get; set; }
        EventHandler<LayerDraggedEventArgs> DragFinished { get; set; }
    }

    public interface IAnnotationLayerMicroscopeData
    {
        Guid PluginGuid { get; set; }
        string ComputerName { get; set; }
        string MicroscopeModel { get; set; }
        Version MicroscopeVersion { get; set; }
        Version ApplicationVersion { get; set; }
        Length? Focus { get; set; }
    }

    public interface IImageLayer : IVisibleLayer
    {
        ReadOnlyObservableCollection<IChannelDefinition> ChannelDefinitions { get; }
        int HeightInPixels { get; }
        int WidthInPixels { get; }
        int NumPlanes { get; }
        int NumTimeFrames { get; }
        string OriginalFilename { get; }
        int CurrentPlane { get; set; }
        int CurrentTimeFrame { get; set; }
    }

    public interface IMeasurementLayer : IVisibleLayer
    {
    }

    public interface IChannelDefinition
    {
        Guid Guid { get; }
        ushort UserMinPixelIntensity { get; set; }
        ushort UserMaxPixelIntensity { get; set; }
    }

    public interface IPlaneInfo
    {
        string Label { get; }
        Length? Depth { get; }
    }

    public interface IHolderInfo
    {
    }

    public interface IFiducialInfo
    {
    }

    public interface ITile
    {
        int Column { get; }
        int Row { get; }
        bool Queued { get; set; }
        bool IsDestroyed { get; }
        event EventHandler Destroyed;
    }

    public interface ITiles : IEnumerable<ITile>
    {
        ITile this[int column, int row] { get; }
    }

    public interface ITileLayer : IVisibleLayer, IEquatable<ITileLayer>
    {
        bool IsLocked { get; }
        bool AutoHistogramEqualization { get; set; }
        uint Columns { get; set; }
        uint Rows { get; set; }
        Position Origin { get; set; }
        Angle ScanRotation { get; set; }
        double HorizontalOverlap { get; set; }
        double VerticalOverlap { get; set; }
        int TilePixelWidth { get; set; }
        int TilePixelHeight { get; set; }
        void SetScanResolution(int width, int height);
        void GetScanResolution(out int width, out int height);
        PixelFormat PixelFormat { get; set; }
        int ReferenceChannelIndex { get; set; }
        Length TileHfw { get; set; }
        Length TileVfw { get; }
        Length TotalHfw { get; set; }
        Length TotalVfw { get; }
        ITiles Tiles { get; }
        bool HasAcquiredTiles { get; }
        bool AllTilesAreAcquired { get; }
        event EventHandler AllTilesAreAcquiredChanged;
        bool IsGeneratedLayer { get; }
        IChannelDefinition CreateChannel();
        IChannelDefinition CreateChannel(ushort minPixelIntensity, ushort maxPixelIntensity);
        void AddChannel(IChannelDefinition channelDefinition);
        ReadOnlyObservableCollection<IChannelDefinition> ChannelDefinitions { get; }
        void ClearChannels();
        void Resize(uint newColumns, uint newRows);
        void ResizeWithMask(uint newColumns, uint newRows);
        MaskShape MaskShape { get; set; }
        void UpdateQueuedState();
        void TryRefreshGridMask();
        void ApplyPolygonMask();
        void ApplyEllipseMask();
        bool SuspendTileUpdates { get; set; }
        int CountTilesToAcquire();
        int CountAcquiredTiles();
        int CountTiles();
        uint Planes { get; set; }
        Length PlaneSpacing { get; set; }
        Length FirstPlaneDistance { get; set; }
        int ReferencePlaneIndex { get; set; }
        int DisplayPlaneIndex { get; set; }
        int FirstPlaneIndex { get; set; }
        IDictionary<int, IPlaneInfo> PlaneInfos { get; }
        bool PlanesUnaligned { get; set; }
        uint TimeFrames { get; set; }
        void SetPlaneInfo(int planeIndex, string label, Length? depth = null);
        IPlaneInfo GetPlaneInfo(int planeIndex);
        bool IsSparse { get; }
        void Reset();
        void ResetPlane(int planeIndex);
        double? AcquisitionProgress { get; set; }
        event EventHandler<EventArgs<double>> AcquisitionProgressChanged;
        EventHandler<LocationChangedEventArgs> OriginChanged { get; set; }
        EventHandler DragStarted { get; set; }
        EventHandler<PreviewLayerDraggingEventArgs> PreviewDragging { get; set; }
        EventHandler<LayerDraggingEventArgs> Dragging { get; set; }
        EventHandler<LayerDraggedEventArgs> DragFinished { get; set; }
        EventHandler<RotatedEventArgs> ScanRotationChanged { get; set; }
        EventHandler<PropertyChangedEventArgs> AcquistionParameterChanged { get; set; }
        EventHandler<string> DataSizeParameterChanged { get; set; }
    }
}

namespace Maps.Plugins.Interfaces.Services
{
    public interface IProject
    {
        string DisplayName { get; }
        Guid Guid { get; }
        string Description { get; }
        string FileSystemLocation { get; }
        void AssignUniqueLayerName(ILayerGroup targetGroup, ILayer newLayer);
    }
}

namespace Maps.Plugins.Interfaces.Templates
{
    public interface ITileSetTemplate
    {
    }
}
