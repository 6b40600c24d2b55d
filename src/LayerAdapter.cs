/*
 * Base adapter that presents a project layer to plugins, passing the shared layer properties
 * through to it and re-raising its property changes under the same names. It holds the project
 * layer only through a weak reference, while the layer's PropertyChanged subscription holds the
 * adapter. LayerDestroyed marks the adapter destroyed and runs OnDestroyed. Derived adapters
 * extend OnDestroyed to drop their own subscriptions before the base removes its handler and
 * raises Destroyed. Equality follows the wrapped layer, so two adapter objects over one layer
 * compare equal.
 */
using System;
using System.ComponentModel;
using Rendario.Applications.Perseus.Project;
using Maps.Plugins.Interfaces;
using Maps.Plugins.Interfaces.Services;
using Maps.Common.Services;
using Rendario.Applications.Common;
using Rendario.Applications.Perseus.Base.Interfaces;

namespace Maps.Plugins.Adapters
{
    public class LayerAdapter : NotifyPropertyChanged, Maps.Plugins.Interfaces.ILayer, INotifyPropertyChanged, IEquatable<Rendario.Applications.Perseus.Project.ILayer>, IEquatable<Maps.Plugins.Interfaces.ILayer>
    {
        private bool layerDestroyed;
        /// <summary>
        /// Weak, so the adapter does not keep the project layer alive. Once the layer is collected,
        /// Layer returns null and the pass-through members throw NullReferenceException.
        /// </summary>
        private WeakReference layerRef;

        /// <summary>
        /// Resolved from MapsServices on every access, not cached.
        /// </summary>
        protected Maps.Plugins.Interfaces.Services.ILayersManagerService layersManagerService
        {
            get
            {
                return MapsServices.GetService<ILayersManagerService>();
            }
        }
        public LayerAdapter(Rendario.Applications.Perseus.Project.ILayer layer)
        {
            layerDestroyed = false;
            layerRef = new WeakReference(layer);

            layer.PropertyChanged += Layer_PropertyChanged;
        }

        /// <summary>
        /// Derived adapters override this method, call the base first, then map their own property
        /// names.
        /// </summary>
        protected virtual void Layer_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "DisplayName":
                    base.OnPropertyChanged("DisplayName");
                    break;
                case "IsExpanded":
                    OnPropertyChanged("IsExpanded");
                    break;
                case "IsSelected":
                    OnPropertyChanged("IsSelected");
                    break;
                case "Opacity":
                    OnPropertyChanged("Opacity");
                    break;
                case "Visible":
                    OnPropertyChanged("Visible");
                    break;
                case "HiddenInTreeview":
                    OnPropertyChanged("HiddenInTreeview");
                    break;
                case "Permissions":
                    OnPropertyChanged("Permissions");
                    break;
                default:
                    break;
            }
        }

        public void LayerDestroyed()
        {
            // Set before OnDestroyed runs, so IsDestroyed is already true inside the overrides and
            // in Destroyed handlers.
            layerDestroyed = true;
            OnDestroyed();
        }

        protected virtual void OnDestroyed()
        {
            if (Layer != null)
            {
                Layer.PropertyChanged -= Layer_PropertyChanged;
            }
            Destroyed?.Invoke(this, EventArgs.Empty);
        }

        public Rendario.Applications.Perseus.Project.ILayer Layer => layerRef.Target as Rendario.Applications.Perseus.Project.ILayer;

        public string DisplayName
        {
            get { return Layer.DisplayName; }

            set
            {
                // The service may return a name other than the one passed in; the returned name is
                // what gets stored.
                Layer.DisplayName = layersManagerService.VerifyLayerDisplayName(this, value);
            }
        }

        public Guid Guid => Layer.Guid;

        public bool IsExpanded
        {
            get { return Layer.IsExpanded; }
            set { Layer.IsExpanded = value; }
        }

        public bool IsSelected
        {
            get { return Layer.IsSelected; }
            set { Layer.IsSelected = value; }
        }

        public double Opacity
        {
            get { return Layer.Opacity; }
            set { Layer.Opacity = value; }
        }

        public bool Visible
        {
            get { return Layer.Visible; }
            set { Layer.Visible = value; }
        }

        public bool HiddenInTreeview => Layer.HiddenInTreeview;

        public bool IsDestroyed => layerDestroyed;

        public event EventHandler Destroyed;

        public LayerPermission Permissions
        {
            get { return Layer.Permissions; }
            set { Layer.Permissions = value; }
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            var objAsLayer = obj as LayerAdapter;
            // Uses the operator below with a null right side, which is true only when objAsLayer
            // is null.
            if (objAsLayer == null)
                return false;
            else
                return objAsLayer.Layer == this.Layer;
        }

        public bool Equals(Maps.Plugins.Interfaces.ILayer other) 
        {
            if (other == null)
                return false;
            if(ReferenceEquals(this, other))
            {
                return true;
            }

            var objAsLayer = other as LayerAdapter;
            if (objAsLayer == null)
                return false;
            else
                return objAsLayer.Layer == this.Layer;
        }

        public bool Equals(Rendario.Applications.Perseus.Project.ILayer other)
        {
            if (other == null)
                return false;

            // An adapter also equals the bare project layer it wraps.
            return this.Layer == other;
        }

        public override int GetHashCode()
        {
            // Based on the wrapped layer, so adapters that are equal under Equals share a hash
            // code.
            return Layer.GetHashCode();
        }

        public static bool operator ==(LayerAdapter x, Maps.Plugins.Interfaces.ILayer y)
        {
            if(ReferenceEquals(x, y))
            {
                return true;
            }
            // The cast to object keeps this null check from recursing into this operator; the
            // earlier ReferenceEquals has already made two nulls equal.
            if (((object)x) == null)
                return false;
            else
                return x.Equals(y);
        }

        public static bool operator !=(LayerAdapter x, Maps.Plugins.Interfaces.ILayer y)
        {
            return !(x == y);
        }
    }
}
