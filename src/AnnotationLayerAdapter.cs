/*
 * Exposes a project annotation layer to plugins as IAnnotationLayer, converting lengths, angles
 * and positions between SAL types and plugin base types on each get and set. Project property
 * changes pass through Layer_PropertyChanged and are renamed to the adapter's property names. The
 * layer's drag events are re-raised with the adapter as sender. Origin can be read or written in
 * the layer's own frame, or through the matrix built from TransformHistory and its inverse.
 * Microscope metadata is wrapped lazily in a pass-through adapter, which is dropped when the
 * project reports new microscope data.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Maps.Plugins.Interfaces;
using Rendario.Applications.Perseus.Project;
using Rendario.Applications.Perseus.Base.Types;
using Maps.Plugins.Interfaces.Services;
using Maps.Common.Services;
using Rendario.Applications.Perseus.Base.Interfaces;
using Rendario.Applications.Perseus.Base.Types.Conversions;
using Rendario.Applications.SAL;
using Rendario.Applications.SAL.ExtensionMethods;
using Rendario.Applications.Perseus.Base.Types.Extension;
using System.Windows;

namespace Maps.Plugins.Adapters
{
    public class AnnotationLayerAdapter : VisibleLayerAdapter, IAnnotationLayer, INotifyPropertyChanged
    {
        private AnnotationLayerMicroscopeDataAdapter microscopeDataAdapter;

        public AnnotationLayerAdapter(Rendario.Applications.Perseus.Project.ILayer layer) : base(layer)
        {
            // Each lambda reads the delegate property when the event fires, so handlers assigned
            // after construction still run. The layer must be an AnnotationLayer; otherwise
            // AnnotationLayer is null here and the constructor throws.
            AnnotationLayer.DragStarted += (sender, args) => DragStarted?.Invoke(this, args);
            AnnotationLayer.PreviewDragging += (sender, args) => PreviewDragging?.Invoke(this, args);
            AnnotationLayer.Dragging += (sender, args) => Dragging?.Invoke(this, args);
            AnnotationLayer.DragFinished += (sender, args) => DragFinished?.Invoke(this, args);
        }

        protected override void Layer_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.Layer_PropertyChanged(sender, e);
            // Project names differ from plugin names: for example, TotalHfw is raised as Width,
            // TotalVfw as Height and LayerRotation as Rotation.
            switch (e.PropertyName)
            {
                case "Color":
                    OnPropertyChanged("Color");
                    break;
                case "TotalHfw":
                    OnPropertyChanged("Width");
                    break;
                case "TotalVfw":
                    OnPropertyChanged("Height");
                    break;
                // StageRotation is read from StagePosition, so a position change must notify both
                // properties.
                case "StagePosition":
                    OnPropertyChanged("Origin");
                    OnPropertyChanged("StageRotation");
                    break;
                case "LayerRotation":
                    OnPropertyChanged("Rotation");
                    break;
                case "FillOpacity":
                    OnPropertyChanged("FillOpacity");
                    break;
                case "MicroscopeData":
                    // Clearing the cache makes the next MicroscopeData read wrap the new project
                    // object instead of returning the old adapter.
                    this.microscopeDataAdapter = null;
                    this.OnPropertyChanged("MicroscopeData");
                    break;
                default:
                    break;
            }
        }

        protected AnnotationLayer AnnotationLayer => Layer as AnnotationLayer;

        #region IAnnotationLayer Members
        public System.Drawing.Color Color
        {
            get { return AnnotationLayer.Color; }
            set { AnnotationLayer.Color = value; }
        }

        public Length Width
        {
            get { return AnnotationLayer.TotalHfw.ToBase(); }
            set { AnnotationLayer.TotalHfw = value.ToRendarioType(); }
        }

        public Length Height
        {
            get { return AnnotationLayer.TotalVfw.ToBase(); }
            set { AnnotationLayer.TotalVfw = value.ToRendarioType(); }
        }

        public Rendario.Applications.Perseus.Base.Types.Position Origin
        {
            get { return AnnotationLayer.StagePosition.ToBase(); }
            set { AnnotationLayer.StagePosition = value.ToSalPosition(); }
        }

        public Angle Rotation
        {
            get { return AnnotationLayer.LayerRotation.ToBase(); }
            set { AnnotationLayer.LayerRotation = value.ToRendarioType(); }
        }

        public Angle StageRotation
        {
            get { return AnnotationLayer.StagePosition.GetRotation().ToBase(); }
            // Builds a new SAL position that keeps X, Y, Z and AT from the current one and takes
            // the new angle as its rotation.
            set
            {
                AnnotationLayer.StagePosition = new Rendario.Applications.SAL.Position(
                    AnnotationLayer.StagePosition.X,
                    AnnotationLayer.StagePosition.Y,
                    AnnotationLayer.StagePosition.Z,
                    value.ToRendarioType().ToQuantity(),
                    AnnotationLayer.StagePosition.AT);
            }
        }

        public double FillOpacity
        {
            get { return AnnotationLayer.FillOpacity; }
            set { AnnotationLayer.FillOpacity = value; }
        }

        public string Notes
        {
            get { return AnnotationLayer.Notes; }
            set { AnnotationLayer.Notes = value; }
        }

        public bool IsArea { get { return AnnotationLayer.IsArea; } }

        public System.Windows.Media.Matrix Transform
        {
            get
            {
                // The history is folded into one matrix again on every read.
                return AnnotationLayer.TransformHistory.Aggregate();
            }
        }

        /// <summary>
        /// Only X and Y go through the matrix; Z, R, AT and BT are copied unchanged. X and Y are
        /// read in meters and must have values, since .Value throws on a null. Example: with a
        /// translation of (1, 2) and an origin at (3, 4), the result has X 4 and Y 6.
        /// </summary>
        public Rendario.Applications.Perseus.Base.Types.Position GetTransformedOrigin()
        {
            Point[] points = new Point[] { new Point(Origin.X.Value.Meters, Origin.Y.Value.Meters) };
            this.Transform.Transform(points);
            return new Rendario.Applications.Perseus.Base.Types.Position(new Length(points[0].X), new Length(points[0].Y), this.Origin.Z, this.Origin.R, this.Origin.AT, this.Origin.BT);
        }

        public void SetTransformedOrigin(Rendario.Applications.Perseus.Base.Types.Position pos)
        {
            Point[] points = new Point[] { new Point(pos.X.Value.Meters, pos.Y.Value.Meters) };
            // Matrix is a struct, so inverting this copy leaves the layer's transform untouched;
            // Invert throws InvalidOperationException when the matrix is singular.
            System.Windows.Media.Matrix inverse = this.Transform;
            inverse.Invert();
            inverse.Transform(points);
            // Going through the inverse makes GetTransformedOrigin return pos's X and Y again, up
            // to rounding. With the translation (1, 2), a target of (4, 6) stores an origin of (3,
            // 4).
            this.Origin = new Rendario.Applications.Perseus.Base.Types.Position(new Length(points[0].X), new Length(points[0].Y), this.Origin.Z, this.Origin.R, this.Origin.AT, this.Origin.BT);
        }

        public IAnnotationLayerMicroscopeData MicroscopeData
        {
            get
            {
                // Returns null while the project layer has no microscope data. Otherwise one
                // adapter is created and reused until a MicroscopeData change clears it.
                if (microscopeDataAdapter == null && AnnotationLayer.MicroscopeData != null)
                {
                    microscopeDataAdapter = new AnnotationLayerMicroscopeDataAdapter(this.AnnotationLayer.MicroscopeData);
                }
                return microscopeDataAdapter;
            }
        }
        #endregion

        /// <summary>
        /// These are delegate properties, not events: assigning one replaces the handler set before
        /// it.
        /// </summary>
        public EventHandler DragStarted { get; set; }

        public EventHandler<PreviewLayerDraggingEventArgs> PreviewDragging { get; set; }

        public EventHandler<LayerDraggingEventArgs> Dragging { get; set; }

        public EventHandler<LayerDraggedEventArgs> DragFinished { get; set; }

        public bool IsEllipse { get { return AnnotationLayer.IsEllipse; } set { AnnotationLayer.IsEllipse = value; } }
    }

    /// <summary>
    /// Holds the project object itself, so every set writes straight into it and every get reads
    /// its current value.
    /// </summary>
    public class AnnotationLayerMicroscopeDataAdapter : IAnnotationLayerMicroscopeData
    {
        private AnnotationLayerMicroscopeData projectData;

        public AnnotationLayerMicroscopeDataAdapter(AnnotationLayerMicroscopeData projectData)
        {
            this.projectData = projectData;
        }

        public System.Guid PluginGuid { get => projectData.PluginGuid; set => projectData.PluginGuid = value; }

        public string ComputerName { get => projectData.ComputerName; set => projectData.ComputerName = value; }

        public string MicroscopeModel { get => projectData.MicroscopeModel; set => projectData.MicroscopeModel = value; }

        public Version MicroscopeVersion { get => projectData.MicroscopeVersion; set => projectData.MicroscopeVersion = value; }

        public Version ApplicationVersion { get => projectData.ApplicationVersion; set => projectData.ApplicationVersion = value; }

        public Length? Focus { get => projectData.Focus; set => projectData.Focus = value; }
    }
}
