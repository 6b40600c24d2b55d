/*
 * Wraps one tile layer from the Perseus project model and exposes it through the plugin-facing
 * tile layer interface. Most members forward straight to the wrapped layer, and the ToBase /
 * ToRendarioType / ToSalPosition calls convert values between the two type systems on each get and
 * set. The constructor relays the layer's drag, rotation, origin and data-size events with the
 * adapter as sender. Layer_PropertyChanged re-raises the layer's property notifications under the
 * adapter's property names. A read-only copy of the channel list is kept in step through
 * CollectionChanged, a moved grid-masked layer may rebuild its mask behind a waiting dialog, and
 * equality follows the wrapped layer.
 */
using Rendario.Applications.Perseus.Base.Types;
using Rendario.Applications.Perseus.Base.Types.Conversions;
using Rendario.Applications.Perseus.Interfaces;
using Rendario.Applications.Perseus.Project;
using Rendario.Types;
using Maps.Common.Services;
using Maps.Plugins.Interfaces;
using Maps.Plugins.Interfaces.Services;
using Maps.Plugins.Interfaces.Services.DialogFactoryService;
using Maps.Plugins.Interfaces.Services.DialogFactoryService.Dialogs.MessageDialog;
using Maps.Plugins.Interfaces.Services.DialogService;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using ILayer = Rendario.Applications.Perseus.Project.ILayer;

namespace Maps.Plugins.Adapters
{
    /// <summary>
    /// Adapts tile layers from Perseus to IJ
    /// </summary>
    public class TileLayerAdapter : VisibleLayerAdapter, ITileLayer
    {
        #region // private & readonly fields
        /// <summary>
        /// Supplies the project folder to Reset and the project itself to ResetPlane.
        /// </summary>
        private readonly PerseusProject project;
        /// <summary>
        /// Writable list behind readonlyChannelDefinitions; it stays null until the channel list is
        /// first read or first changes.
        /// </summary>
        private ObservableCollection<IChannelDefinition> channelDefinitions;
        /// <summary>
        /// Created once together with channelDefinitions and then handed out as the same instance.
        /// </summary>
        private ReadOnlyObservableCollection<IChannelDefinition> readonlyChannelDefinitions;
        #region // services
        /// <summary>
        /// Each of these services is looked up from MapsServices on every access; none is stored in
        /// a field.
        /// </summary>
        private IHistogramService histogramService => MapsServices.GetService<IHistogramService>();
        private ILayerLockService layerLockService => MapsServices.GetService<ILayerLockService>();
        private IDialogFactoryService dialogFactoryService => MapsServices.GetService<IDialogFactoryService>();
        private IDialogService dialogService => MapsServices.GetService<IDialogService>();
        #endregion // services
        #endregion // private fields
        #region // properties
        /// <summary>
        /// Null when the base layer is not a TileLayer, in which case nearly every member below
        /// throws NullReferenceException.
        /// </summary>
        protected TileLayer TileLayer => Layer as TileLayer;

        #region // ILockableLayer
        /// <summary>
        /// Lock state is looked up by the layer Guid on each read, so it reflects the lock service
        /// at that moment and raises no change notification here.
        /// </summary>
        public bool IsLocked => layerLockService[Guid].IsLocked;
        #endregion // ILockableLayer

        #region // ITileLayer
        public bool AutoHistogramEqualization
        {
            get => TileLayer.AutoCBCorrection;
            set => TileLayer.AutoCBCorrection = value;
        }

        public uint Columns
        {
            get => TileLayer.Columns;
            set => TileLayer.Columns = value;
        }

        public uint Rows
        {
            get => TileLayer.Rows;
            set => TileLayer.Rows = value;
        }

        /// <summary>
        /// Uses the transformed origin in both directions, so a value read here and written back
        /// unchanged goes through the same transform both times.
        /// </summary>
        public Position Origin
        {
            get => TileLayer.GetTransformedOrigin().ToBase();
            set => TileLayer.SetTransformedOrigin(value.ToSalPosition());
        }

        /// <summary>
        /// The relay set up in the constructor invokes whatever delegate this property holds when
        /// the layer's origin changes.
        /// </summary>
        public EventHandler<LocationChangedEventArgs> OriginChanged { get; set; }

        public Angle ScanRotation
        {
            get => TileLayer.LayerRotation.ToBase();
            set => TileLayer.LayerRotation = value.ToRendarioType();
        }

        public double HorizontalOverlap
        {
            get => TileLayer.OverlapHorizontal.ToDouble();

            set
            {
                // Only a converted value whose RawValue is negative infinity gets special
                // treatment; any other value is stored as it is.
                Percentage newValue = value.ToRendarioPercentage();
                // The following special case can only happen if layer is a generated layer
                if (double.IsNegativeInfinity(newValue.RawValue))
                {
                    // Negative infinity is stored as 0 percent, so the getter then returns the
                    // converted 0 rather than infinity.
                    TileLayer.OverlapHorizontal = new Percentage(0.0);
                }
                else
                {
                    TileLayer.OverlapHorizontal = newValue;
                }
            }
        }

        public double VerticalOverlap
        {
            get => TileLayer.OverlapVertical.ToDouble();

            set
            {
                // Same rule as HorizontalOverlap: a negative-infinity raw value becomes 0 percent,
                // any other value is stored unchanged.
                Percentage newValue = value.ToRendarioPercentage();
                // The following special case can only happen if layer is a generated layer
                if (double.IsNegativeInfinity(newValue.RawValue))
                {
                    TileLayer.OverlapVertical = new Percentage(0.0);
                }
                else
                {
                    TileLayer.OverlapVertical = newValue;
                }
            }
        }

        public int TilePixelWidth
        {
            get => TileLayer.ScanResolution.Width;
            set
            {
                // Read-modify-write: only the width changes, and the whole resolution is assigned
                // back so that the layer's ScanResolution setter runs.
                var res = TileLayer.ScanResolution;
                res.Width = value;
                TileLayer.ScanResolution = res;
            }
        }

        public int TilePixelHeight
        {
            get => TileLayer.ScanResolution.Height;
            set
            {
                // Same pattern as TilePixelWidth; the current width is carried over unchanged.
                var res = TileLayer.ScanResolution;
                res.Height = value;
                TileLayer.ScanResolution = res;
            }
        }
        public PixelFormat PixelFormat
        {
            get => TileLayer.PixelFormat;
            set => TileLayer.PixelFormat = value;
        }

        public int ReferenceChannelIndex
        {
            get => TileLayer.ReferenceChannelIndex;
            set => TileLayer.ReferenceChannelIndex = value;
        }

        public Length TileHfw
        {
            get => TileLayer.TileHfw.ToBase();
            set => TileLayer.TileHfw = value.ToRendarioType();
        }

        public Length TotalHfw
        {
            get => TileLayer.TotalHfw.ToBase();
            set => TileLayer.TotalHfw = value.ToRendarioType();
        }
        public Length TotalVfw => TileLayer.TotalVfw.ToBase();

        /// <summary>
        /// Set once in the constructor and kept for the adapter's lifetime; OnDestroyed notifies it
        /// when the layer goes away.
        /// </summary>
        public ITiles Tiles { get; private set; }
        public bool HasAcquiredTiles => TileLayer.HasAcquiredTiles;
        public bool AllTilesAreAcquired => TileLayer.AllTilesAreAcquired;
        public event EventHandler AllTilesAreAcquiredChanged;
        public bool IsGeneratedLayer => TileLayer.IsGeneratedLayer;

        /// <summary>
        /// Returns a bare definition that is not added to the layer and has no histogram bounds
        /// set.
        /// </summary>
        public IChannelDefinition CreateChannel()
        {
            return new ChannelDefinition();
        }

        /// <summary>
        /// The new channel is not added to the layer; the caller must still pass it to AddChannel.
        /// </summary>
        public IChannelDefinition CreateChannel(ushort minPixelIntensity, ushort maxPixelIntensity)
        {
            var channelDefinition = new ChannelDefinition()
            {
                UserMinPixelIntensity = minPixelIntensity,
                UserMaxPixelIntensity = maxPixelIntensity
            };
            // The histogram is keyed by the new channel's Guid, which is why ClearChannels
            // unregisters histograms by the same Guid.
            var histogram = histogramService.GetHistogram(channelDefinition.Guid);
            histogram.MaxPixelIntensity = maxPixelIntensity;
            histogram.MinPixelIntensity = minPixelIntensity;
            return channelDefinition;
        }

        public void AddChannel(IChannelDefinition channelDefinition)
        {
            // Only the concrete ChannelDefinition type is accepted; another IChannelDefinition
            // implementation, or null, makes the cast yield null and throws ArgumentException.
            var cd = channelDefinition as ChannelDefinition;
            if (cd is null)
            {
                throw new ArgumentException(
                    "Given argument is not a valid channel definition.");
            }
            // The add raises the layer's CollectionChanged, and the constructor's handler then
            // rebuilds the read-only copy returned by ChannelDefinitions.
            TileLayer.ChannelDefinitions.Add(cd);
        }

        public ReadOnlyObservableCollection<IChannelDefinition> ChannelDefinitions
        {
            get
            {
                // Built lazily on first access, then refilled on every change to the layer's
                // collection. The same instances are kept, so a caller holding an earlier
                // reference sees later changes and their notifications.
                if (channelDefinitions == null)
                {
                    RefreshChannelDefinitions();
                }
                return readonlyChannelDefinitions;
            }
        }

        public void ClearChannels()
        {
            // Each histogram is unregistered while its channel is still at index 0, because its
            // Guid is read from there. Every RemoveAt also raises CollectionChanged, which
            // refills the read-only copy once per removed channel. An empty list does nothing.
            while (TileLayer.ChannelDefinitions.Count > 0)
            {
                histogramService.UnregisterHistogram(TileLayer.ChannelDefinitions[0].Guid);
                TileLayer.ChannelDefinitions.RemoveAt(0);
            }
        }

        public void Resize(uint newColumns, uint newRows)
        {
            TileLayer.Resize(newColumns, newRows);
        }
        public MaskShape MaskShape
        {
            get => TileLayer.MaskShape;
            set => TileLayer.MaskShape = value;
        }

        /// <summary>
        /// Pushes each adapter tile's Queued flag onto the layer tile at the same column and row.
        /// </summary>
        public void UpdateQueuedState()
        {
            foreach (var tile in Tiles)
            {
                // The lookup relies on the adapter tiles and the layer tiles sharing column and
                // row coordinates.
                var perseusTile = TileLayer.Tiles[tile.Column, tile.Row];
                perseusTile.Queued = tile.Queued;
            }
        }

        public void ResizeWithMask(uint newColumns, uint newRows)
        {
            TileLayer.ResizeWithMask(newColumns, newRows);
        }

        /// <summary>
        /// Event handler for if the layer has been dragged. Refreshes the grid mask when necessary 
        /// and forwards the event to perseus main application.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnDragFinished(object sender, LayerDraggedEventArgs args)
        {
            // A drag that leaves position and rotation unchanged (all three deltas Empty) skips
            // the mask check.
            if (args.XDelta != Length.Empty || args.YDelta != Length.Empty || args.RDelta != Angle.Empty)
            {
                TryRefreshGridMask();
            }
            // Forwarded on every drag finish, whether or not a refresh was attempted; because the
            // refresh runs on a background task, listeners may get this before the mask update
            // ends.
            DragFinished?.Invoke(this, args);
        }

        public void TryRefreshGridMask()
        {
            // A mask is rebuilt only for grid masks and only while no tile has been acquired yet.
            if (TileLayer.MaskShape == MaskShape.Grid && !TileLayer.HasAcquiredTiles)
            {
                // Short-circuit order matters: the dialog is shown only when AskToRefreshGridMask
                // is set, and it overwrites RefreshGridMaskDefault before the second operand reads
                // it. For example, if the user answers No, the first operand is false and the
                // stored default is now false, so nothing runs. If the user answers Yes and ticks
                // the "not again" box, asking is turned off and the default stays true, so later
                // drags refresh with no dialog.
                var shouldTryRefresh =
                    (TileLayer.AskToRefreshGridMask && AskForTileLayerMaskRefresh()) ||
                    TileLayer.RefreshGridMaskDefault;

                if (shouldTryRefresh)
                {
                    // Started with Task.Run and not awaited, so TryRefreshGridMask returns before
                    // the mask is rebuilt.
                    Task.Run(() => RefreshGridMaskWithWaitingDialog());
                }
            }
        }

        private async void RefreshGridMaskWithWaitingDialog()
        {
            // Disposing the dialog handle at the end of the using block closes the waiting dialog
            // once UpdateGridMask finishes, whether it completes or throws.
            using (dialogService.ShowWaitingDialog(
                "Updating mask",
                "Updating tile layer mask. Please wait..."))
            {
                // Refresh, as it can be precalculated
                await TileLayer.UpdateGridMask();
            }
        }

        private bool AskForTileLayerMaskRefresh()
        {
            // Yes/No question with a "not again" checkbox; the answer is stored on the layer so
            // TryRefreshGridMask can reuse it later.
            var dialog = dialogFactoryService.CreateSimpleMessageBoxDialog(
                "Grid mask data obsolete",
                "Grid mask is no more correlated with the grid, do you want to update it ?",
                ButtonPreset.YesNo,
                DialogIcon.Question);
            dialog.IsNotAgainVisible = true;
            dialogService.ShowCustomDialog(dialog);
            // A ticked "not again" box turns off AskToRefreshGridMask, so later drags go straight
            // to RefreshGridMaskDefault.
            TileLayer.AskToRefreshGridMask = !dialog.IsNotAgainChecked;
            // Any result other than Yes, including closing the dialog, stores false as the
            // default.
            TileLayer.RefreshGridMaskDefault = dialog.Result == Result.Yes;
            return TileLayer.RefreshGridMaskDefault;
        }

        /// <summary>
        /// Being async void, this returns to the caller before the mask is applied, and the caller
        /// cannot await completion; ApplyEllipseMask below works the same way.
        /// </summary>
        public async void ApplyPolygonMask()
        {
            await TileLayer.ApplyPolygonMask();
        }

        public async void ApplyEllipseMask()
        {
            await TileLayer.ApplyEllipseMask();
        }

        public bool SuspendTileUpdates
        {
            get => TileLayer.SuspendTileUpdates;
            set => TileLayer.SuspendTileUpdates = value;
        }

        public int CountTilesToAcquire()
        {
            return TileLayer.CountTilesToAcquire();
        }

        public int CountAcquiredTiles()
        {
            return TileLayer.CountAcquiredTiles();
        }

        public int CountTiles()
        {
            return TileLayer.CountTiles();
        }

        public uint Planes
        {
            // The uint/int casts here and in TimeFrames are unchecked by default in C#, so values
            // outside the target range are reinterpreted rather than rejected.
            get => (uint)TileLayer.Planes;
            set => TileLayer.Planes = (int)value;
        }

        public Length PlaneSpacing
        {
            get => TileLayer.PlaneSpacing.ToBase();
            set => TileLayer.PlaneSpacing = value.ToRendarioType();
        }

        public Length FirstPlaneDistance
        {
            get => TileLayer.FirstPlaneDistance.ToBase();
            set => TileLayer.FirstPlaneDistance = value.ToRendarioType();
        }

        public int ReferencePlaneIndex
        {
            get => TileLayer.ReferencePlane;
            set => TileLayer.ReferencePlane = value;
        }

        public int DisplayPlaneIndex
        {
            get => TileLayer.DisplayPlane;
            set => TileLayer.DisplayPlane = value;
        }

        public int FirstPlaneIndex
        {
            get => TileLayer.FirstPlaneIndex;
            set => TileLayer.FirstPlaneIndex = value;
        }

        public System.Collections.Generic.IDictionary<int, IPlaneInfo> PlaneInfos
        {
            // Returns the layer's dictionary itself, not a copy, so the caller sees the layer's
            // own entries.
            get => TileLayer.PlaneInfos;
        }

        public bool PlanesUnaligned
        {
            get => TileLayer.PlanesUnaligned;
            set => TileLayer.PlanesUnaligned = value;
        }
        public uint TimeFrames
        {
            get => (uint)TileLayer.TimeFrames;
            set => TileLayer.TimeFrames = (int)value;
        }

        public Length TileVfw => TileLayer.TileVfw.ToBase();

        public void SetPlaneInfo(int planeIndex, string label, Length? depth = null)
        {
            TileLayer.SetPlaneInfo(planeIndex, label, depth);
        }

        public IPlaneInfo GetPlaneInfo(int planeIndex)
        {
            return TileLayer.GetPlaneInfo(planeIndex);
        }

        public bool IsSparse => TileLayer.IsSparse;

        public void Reset()
        {
            // Reset needs the project's file system location, which is why the adapter holds the
            // project.
            TileLayer.Reset(project.FileSystemLocation);
        }

        public void ResetPlane(int planeIndex)
        {
            // Unlike Reset, this passes the whole project plus a fixed true argument to the layer.
            TileLayer.ResetPlane(planeIndex, true, project);
        }
        #endregion

        #region // event handlers
        private void ChannelDefinitions_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            RefreshChannelDefinitions();
        }

        /// <summary>
        /// CollectionChanged can call this before ChannelDefinitions is ever read, so the lazy
        /// creation happens on whichever comes first; in both cases the same two instances are then
        /// reused.
        /// </summary>
        private void RefreshChannelDefinitions()
        {
            // A copy of the layer's list, so plugins see the current items through a
            // read-only wrapper and cannot add or remove through it.
            if (channelDefinitions == null)
            {
                channelDefinitions = new ObservableCollection<IChannelDefinition>();
                readonlyChannelDefinitions = new ReadOnlyObservableCollection<IChannelDefinition>(channelDefinitions);
            }
            // Rebuilt in full on each change instead of applying the change event's details:
            // subscribers see a Reset followed by one Add per channel.
            channelDefinitions.Clear();
            foreach (var channelDefinition in TileLayer.ChannelDefinitions)
            {
                channelDefinitions.Add(channelDefinition);
            }
        }

        #endregion // event handlers
        #endregion // properties

        #region // constructors & destructors
        /// <summary>
        /// The base constructor runs first and sets Layer, so TileLayer is usable from the first
        /// line here on.
        /// </summary>
        public TileLayerAdapter(ILayer layer, PerseusProject project)
            : base(layer)
        {
            this.project = project;
            // Tiles wraps the same layer; it is made before any handler is attached.
            Tiles = new Tiles(TileLayer);
            // This named handler is the only subscription that OnDestroyed removes.
            TileLayer.ChannelDefinitions.CollectionChanged
                += ChannelDefinitions_CollectionChanged;
            // These relays re-raise the layer's events with the adapter as sender, so subscribers
            // never see the wrapped layer object.
            TileLayer.DragStarted += (sender, args) =>
            {
                DragStarted?.Invoke(this, args);
            };
            TileLayer.PreviewDragging += (sender, args) =>
            {
                PreviewDragging?.Invoke(this, args);
            };
            TileLayer.Dragging += (sender, args) =>
            {
                Dragging?.Invoke(this, args);
            };
            // Uses a named handler rather than a relay, because a finished drag may also trigger a
            // grid mask refresh.
            TileLayer.DragFinished += OnDragFinished;

            TileLayer.LayerRotationChanged += (sender, args) =>
            {
                ScanRotationChanged?.Invoke(this, args);
            };
            TileLayer.OriginChanged += (sender, args) =>
            {
                OriginChanged?.Invoke(this, args);
            };
            TileLayer.DataSizeParameterChanged += (sender, args) =>
            {
                DataSizeParameterChanged?.Invoke(this, args);
            };
        }

        public void SetScanResolution(int width, int height)
        {
            // Sets width and height in a single assignment, whereas TilePixelWidth and
            // TilePixelHeight each assign the resolution once.
            TileLayer.ScanResolution = new Rendario.Applications.SAL.ScanResolution(width, height);
        }

        public void GetScanResolution(out int width, out int height)
        {
            // Both values come from separate reads of ScanResolution.
            width = TileLayer.ScanResolution.Width;
            height = TileLayer.ScanResolution.Height;
        }

        protected override void OnDestroyed()
        {
            // Detached before base cleanup so that no channel-list change can reach this adapter
            // afterwards; the Tiles wrapper is told about the destroyed layer last.
            TileLayer.ChannelDefinitions.CollectionChanged
                -= ChannelDefinitions_CollectionChanged;
            base.OnDestroyed();
            (Tiles as Tiles).LayerDestroyed();
        }

        /// <summary>
        /// Maps the layer's property names to the adapter's, calling base first so base-level
        /// properties are still handled.
        /// </summary>
        protected override void Layer_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.Layer_PropertyChanged(sender, e);
            switch (e.PropertyName)
            {
                case nameof(TileLayer.AutoCBCorrection):
                    OnPropertyChanged(nameof(AutoHistogramEqualization));
                    break;

                case nameof(TileLayer.Columns):
                    OnPropertyChanged(nameof(Columns));
                    break;

                case nameof(TileLayer.Rows):
                    OnPropertyChanged(nameof(Rows));
                    break;

                case nameof(TileLayer.Origin):
                    OnPropertyChanged(nameof(Origin));
                    break;

                case nameof(TileLayer.LayerRotation):
                    OnPropertyChanged(nameof(ScanRotation));
                    break;

                case nameof(TileLayer.OverlapHorizontal):
                    OnPropertyChanged(nameof(HorizontalOverlap));
                    break;

                case nameof(TileLayer.OverlapVertical):
                    OnPropertyChanged(nameof(VerticalOverlap));
                    break;

                // A single resolution change raises notifications for both pixel dimensions.
                case nameof(TileLayer.ScanResolution):
                    OnPropertyChanged(nameof(TilePixelWidth));
                    OnPropertyChanged(nameof(TilePixelHeight));
                    break;

                case nameof(TileLayer.PixelFormat):
                    OnPropertyChanged(nameof(PixelFormat));
                    break;

                case nameof(TileLayer.ReferenceChannelIndex):
                    OnPropertyChanged(nameof(ReferenceChannelIndex));
                    break;

                case nameof(TileLayer.TileHfw):
                    OnPropertyChanged(nameof(TileHfw));
                    break;

                case nameof(TileLayer.TileVfw):
                    OnPropertyChanged(nameof(TileVfw));
                    break;

                case nameof(TileLayer.TotalHfw):
                    OnPropertyChanged(nameof(TotalHfw));
                    break;

                case nameof(TileLayer.TotalVfw):
                    OnPropertyChanged(nameof(TotalVfw));
                    break;

                case nameof(TileLayer.HasAcquiredTiles):
                    OnPropertyChanged(nameof(HasAcquiredTiles));
                    break;

                // Raises the property notification and then the dedicated event, in that order.
                case nameof(TileLayer.AllTilesAreAcquired):
                    OnPropertyChanged(nameof(AllTilesAreAcquired));
                    AllTilesAreAcquiredChanged?.Invoke(this, EventArgs.Empty);
                    break;

                case nameof(TileLayer.IsGeneratedLayer):
                    OnPropertyChanged(nameof(IsGeneratedLayer));
                    break;

                case nameof(TileLayer.MaskShape):
                    OnPropertyChanged(nameof(MaskShape));
                    break;

                case nameof(TileLayer.SuspendTileUpdates):
                    OnPropertyChanged(nameof(SuspendTileUpdates));
                    break;

                case nameof(TileLayer.Planes):
                    OnPropertyChanged(nameof(Planes));
                    break;

                case nameof(TileLayer.PlaneSpacing):
                    OnPropertyChanged(nameof(PlaneSpacing));
                    break;

                case nameof(TileLayer.FirstPlaneDistance):
                    OnPropertyChanged(nameof(FirstPlaneDistance));
                    break;

                case nameof(TileLayer.ReferencePlane):
                    OnPropertyChanged(nameof(ReferencePlaneIndex));
                    break;

                case nameof(TileLayer.DisplayPlane):
                    OnPropertyChanged(nameof(DisplayPlaneIndex));
                    break;

                case nameof(TileLayer.PlaneInfos):
                    OnPropertyChanged(nameof(PlaneInfos));
                    break;

                case nameof(TileLayer.IsSparse):
                    OnPropertyChanged(nameof(IsSparse));
                    break;

                case nameof(TileLayer.PlanesUnaligned):
                    OnPropertyChanged(nameof(PlanesUnaligned));
                    break;

                case nameof(TileLayer.TimeFrames):
                    OnPropertyChanged(nameof(TimeFrames));
                    break;

                // The event carries the layer's current progress, read again at this point.
                case nameof(TileLayer.AcquisitionProgress):
                    OnPropertyChanged(nameof(AcquisitionProgress));
                    AcquisitionProgressChanged?.Invoke(sender, new Rendario.Applications.Perseus.Base.Types.EventArgs<double>(TileLayer.AcquisitionProgress));
                    break;

                // A change in transform history is reported as a change of AggregatedTransform.
                case nameof(TileLayer.TransformHistory):
                    OnPropertyChanged(nameof(AggregatedTransform));
                    break;

                // Channel changes are already handled through CollectionChanged, so they and all
                // unlisted names are ignored here.
                case nameof(TileLayer.ChannelDefinitions):
                default:
                    // do nothing
                    break;
            }
        }

        #endregion // constructors & destructors

        #region // operators
        /// <summary>
        /// Converting a null adapter throws NullReferenceException, because the property is read on
        /// a null reference.
        /// </summary>
        public static implicit operator TileLayer(TileLayerAdapter tlAdapter)
        {
            return tlAdapter.TileLayer;
        }

        #endregion // operators

        #region // IAcquireTile implementation

        /// <summary>
        /// Get/sets the progress value for this tile layer (value range from 0 to 100).
        /// </summary>
        public double? AcquisitionProgress
        {
            // Reads the property directly but writes through SetAcquisitionProgress; null stands
            // for having no progress value.
            get => TileLayer.AcquisitionProgress;
            set => TileLayer.SetAcquisitionProgress(value);
        }

        /// <summary>
        /// Raised only from Layer_PropertyChanged when the layer reports AcquisitionProgress.
        /// </summary>
        public event EventHandler<Rendario.Applications.Perseus.Base.Types.EventArgs<double>> AcquisitionProgressChanged;
        /// <summary>
        /// These are settable delegate properties, not events, so assigning one replaces every
        /// handler instead of adding another; the constructor relays invoke whatever they hold.
        /// </summary>
        public EventHandler DragStarted { get; set; }
        public EventHandler<PreviewLayerDraggingEventArgs> PreviewDragging { get; set; }
        public EventHandler<LayerDraggingEventArgs> Dragging { get; set; }
        public EventHandler<LayerDraggedEventArgs> DragFinished { get; set; }
        public EventHandler<RotatedEventArgs> ScanRotationChanged { get; set; }
        public EventHandler<PropertyChangedEventArgs> AcquistionParameterChanged { get; set; }
        public EventHandler<string> DataSizeParameterChanged { get; set; }
        #endregion // IAcquireTile implementation

        #region // equality
        /// <summary>
        /// Two adapters are equal when they wrap the same TileLayer, compared with TileLayer's ==
        /// operator, even if the adapters are different objects.
        /// </summary>
        public override bool Equals(Object obj)
        {
            if (ReferenceEquals(obj, null))
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            // Anything other than a TileLayerAdapter, including other ITileLayer implementations,
            // is never equal.
            if (!(obj is TileLayerAdapter))
            {
                return false;
            }
            var castObj = obj as TileLayerAdapter;
            return TileLayer == castObj.TileLayer;
        }

        public bool Equals(ITileLayer other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            if (!(other is TileLayerAdapter))
            {
                return false;
            }
            var castObj = other as TileLayerAdapter;
            return TileLayer == castObj.TileLayer;
        }

        /// <summary>
        /// Lets an adapter be compared directly against a bare TileLayer.
        /// </summary>
        public bool Equals(TileLayer other)
        {
            if (other is null)
            {
                return false;
            }
            return TileLayer == other;
        }

        /// <summary>
        /// Hashes the wrapped layer, which keeps it consistent with Equals for adapters that share
        /// a layer.
        /// </summary>
        public override int GetHashCode()
            => TileLayer.GetHashCode();

        public static bool operator ==(
            TileLayerAdapter x, ITileLayer y)
        {
            // Covers two nulls and the same instance; after that a null x gives false, and a null
            // y reaches Equals, which returns false.
            if (ReferenceEquals(x, y))
            {
                return true;
            }
            if (x is null)
            {
                return false;
            }
            return x.Equals(y);
        }

        public static bool operator !=(
            TileLayerAdapter x, ITileLayer y)
        {
            return !(x == y);
        }
        #endregion // equality
    }
}
