using System;
using System.Collections.Generic;
using System.ComponentModel;
using Host.StandIn;
using Maps.Common.Services;
using Maps.Plugins.Adapters;
using Maps.Plugins.Interfaces.Services;
using Maps.Plugins.Interfaces.Services.DialogFactoryService;
using Maps.Plugins.Interfaces.Services.DialogService;
using Rendario.Applications.Perseus.Base.Interfaces;
using Rendario.Applications.Perseus.Interfaces;
using Rendario.Applications.Perseus.Project;
using Xunit;

// The library's entry points and the service registry are static.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Maps.Plugins.Adapters.Tests
{
    /// <summary>Wires the library to the stand-in services the way the example host does.</summary>
    public abstract class TestHost
    {
        protected readonly ProjectWatcher Watcher = new ProjectWatcher();
        protected readonly DialogService Dialogs = new DialogService();
        protected readonly HistogramService Histograms = new HistogramService();
        protected readonly LayerLockService Locks = new LayerLockService();
        protected readonly ImagePyramidProvider Pyramids = new ImagePyramidProvider();
        protected readonly PerseusProject Project = new PerseusProject { DisplayName = "Project", Description = "About", FileSystemLocation = "/data/project" };

        /// <summary>
        /// Initialize runs only after every service is registered, the same order the example host
        /// follows.
        /// </summary>
        protected TestHost()
        {
            MapsServices.Register<IProjectWatcher>(Watcher);
            MapsServices.Register<IProjectService>(new ProjectService { CurrentProject = Project });
            MapsServices.Register<ILayersManagerService>(new LayersManagerService());
            MapsServices.Register<IHistogramService>(Histograms);
            MapsServices.Register<ILayerLockService>(Locks);
            MapsServices.Register<IDialogFactoryService>(new DialogFactoryService());
            MapsServices.Register<IDialogService>(Dialogs);
            MapsServices.Register<IImagePyramidProvider>(Pyramids);
            new Adapters().Initialize();
        }

        /// <summary>
        /// The list fills as events arrive and keeps their order and duplicates, so a test can
        /// assert the exact sequence of names.
        /// </summary>
        protected static List<string> Changes(INotifyPropertyChanged source)
        {
            var names = new List<string>();
            source.PropertyChanged += (sender, args) => names.Add(args.PropertyName);
            return names;
        }
    }

    /// <summary>A visible layer of none of the host's own kinds.</summary>
    public class OtherVisibleLayer : VisibleLayerBase
    {
        public OtherVisibleLayer() : base("Other")
        {
        }
    }

    /// <summary>A layer that a plugin makes itself.</summary>
    public class PluginLayer : Maps.Plugins.Interfaces.ILayer
    {
        private string displayName = "Plugin";

        public string DisplayName
        {
            get => displayName;
            set
            {
                displayName = value;
                // Only DisplayName raises PropertyChanged. The other setters change their value
                // silently.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DisplayName)));
            }
        }

        public Guid Guid { get; } = Guid.NewGuid();
        public bool IsExpanded { get; set; }
        public bool IsSelected { get; set; }
        public double Opacity { get; set; }
        public bool Visible { get; set; }
        public bool HiddenInTreeview => false;
        public bool IsDestroyed => false;
        public LayerPermission Permissions { get; set; }
        /// <summary>
        /// Handlers are dropped, so Destroyed never fires, and IsDestroyed is always false.
        /// </summary>
        public event EventHandler Destroyed { add { } remove { } }
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
