/*
 * Presents a plugin-side layer as an application project ILayer. Most properties read and write
 * straight through to the wrapped layer. Property changes raised by the wrapped layer are raised
 * again here under the same names, so anything bound to this adapter sees them. A few members are
 * fixed instead of forwarded: ParentVisible is always true, ProjectFileSystemPath is empty and
 * ignores writes, UpdateVisibilityFromParent does nothing and AssignNewGuid is unsupported.
 */
using Rendario.Applications.Common;
using Rendario.Applications.Perseus.Base.Interfaces;
using Rendario.Applications.Perseus.Project;
using System;
using System.ComponentModel;

namespace Maps.Plugins.Adapters
{
    class PluginLayerAdapter : NotifyPropertyChanged, ILayer
    {
        private Maps.Plugins.Interfaces.ILayer Layer { get; set; }

        public PluginLayerAdapter(Maps.Plugins.Interfaces.ILayer layer)
        {
            this.Layer = layer;
            // Subscribes in the constructor, so layer must not be null or this line throws.
            Layer.PropertyChanged += Layer_PropertyChanged;
        }

        private void Layer_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only the listed names are relayed, and each is raised under this adapter's own
            // property name. Any other property change on the wrapped layer is dropped, so adding
            // a forwarded property requires adding its case here.
            switch (e.PropertyName)
            {
                case nameof(DisplayName):
                    OnPropertyChanged(nameof(DisplayName));
                    break;
                case nameof(IsExpanded):
                    OnPropertyChanged(nameof(IsExpanded));
                    break;
                case nameof(IsSelected):
                    OnPropertyChanged(nameof(IsSelected));
                    break;
                case nameof(Opacity):
                    OnPropertyChanged(nameof(Opacity));
                    break;
                case nameof(Visible):
                    OnPropertyChanged(nameof(Visible));
                    break;
                case nameof(HiddenInTreeview):
                    OnPropertyChanged(nameof(HiddenInTreeview));
                    break;
                case nameof(Permissions):
                    OnPropertyChanged(nameof(Permissions));
                    break;
            }
        }

        public void UpdateVisibilityFromParent(bool parentReallyVisible)
        {
        }

        public void AssignNewGuid()
        {
            throw new NotSupportedException();
        }

        #region ILayer Members

        /// <summary>
        /// Stored on this adapter only and not passed to the wrapped layer, and changes to it raise
        /// no notification.
        /// </summary>
        public Guid ParentGuid { get; set; }
        public string DisplayName { get => Layer.DisplayName; set => Layer.DisplayName = value; }

        /// <summary>
        /// Read-only here, because the identity always comes from the wrapped layer.
        /// </summary>
        public Guid Guid { get => Layer.Guid; }

        public bool IsExpanded { get => Layer.IsExpanded; set => Layer.IsExpanded = value; }

        public bool IsSelected { get => Layer.IsSelected; set => Layer.IsSelected = value; }

        public double Opacity { get => Layer.Opacity; set => Layer.Opacity = value; }

        public bool Visible { get => Layer.Visible; set => Layer.Visible = value; }

        /// <summary>
        /// Fixed at true. Together with the empty UpdateVisibilityFromParent, this means parent
        /// visibility never affects this adapter.
        /// </summary>
        public bool ParentVisible => true;

        public bool HiddenInTreeview => Layer.HiddenInTreeview;

        public LayerPermission Permissions { get => Layer.Permissions; set => Layer.Permissions = value; }

        /// <summary>
        /// Always empty. Writes are accepted and discarded.
        /// </summary>
        public string ProjectFileSystemPath { get => string.Empty; set { } }
        #endregion

    }
}
