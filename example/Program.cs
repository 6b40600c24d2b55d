// A short host program: it does the host's part with the stand-in of stubs/ (registers the services,
// builds a small project) and prints what a plugin sees through the adapters.
using System;
using System.Drawing;
using System.Linq;
using Host.StandIn;
using Maps.Common.Pyramid;
using Maps.Common.Services;
using Maps.Plugins.Adapters;
using Maps.Plugins.Interfaces.Services;
using Maps.Plugins.Interfaces.Services.DialogFactoryService;
using Maps.Plugins.Interfaces.Services.DialogService;
using Rendario.Applications.Perseus.Interfaces;
using Rendario.Applications.Perseus.Project;

static class Program
{
    static void Main()
    {
        var pyramids = new ImagePyramidProvider();
        var project = new PerseusProject { DisplayName = "Example project", FileSystemLocation = "/tmp/example-project" };
        MapsServices.Register<IProjectWatcher>(new ProjectWatcher());
        MapsServices.Register<IProjectService>(new ProjectService { CurrentProject = project });
        MapsServices.Register<ILayersManagerService>(new LayersManagerService());
        MapsServices.Register<IHistogramService>(new HistogramService());
        MapsServices.Register<ILayerLockService>(new LayerLockService());
        MapsServices.Register<IDialogFactoryService>(new DialogFactoryService());
        MapsServices.Register<IDialogService>(new DialogService());
        MapsServices.Register<IImagePyramidProvider>(pyramids);

        var group = new LayerGroup("Sample");
        var tileLayer = new TileLayer("Tiles", 3, 2);
        var image = new ImagePyramidLayer("Image");
        pyramids.Add(image.Guid, new ImagePyramid(new Size(2048, 1536)));
        ILayer[] layers = { tileLayer, new AnnotationLayer("Annotation"), image, new MeasurementLayer("Measurement"), new HolderLayer("Holder") };
        foreach (var layer in layers)
        {
            group.Layers.Add(layer);
        }

        new Adapters().Initialize();

        Console.WriteLine($"Project: {Adapters.CreateAdapter(project).DisplayName}");
        var groupAdapter = Adapters.CreateAdapter((ILayerGroup)group);
        Console.WriteLine($"{groupAdapter.GetType().Name} '{groupAdapter.DisplayName}': {groupAdapter.Layers.Count} layers");
        foreach (var layer in layers)
        {
            var adapter = Adapters.CreateAdapter(layer);
            Console.WriteLine($"  {adapter.GetType().Name} '{adapter.DisplayName}'");
        }
        Console.WriteLine($"Tiles: {Adapters.CreateAdapter(tileLayer).Tiles.Count()}");
        var imageAdapter = Adapters.CreateAdapter(image);
        Console.WriteLine($"Image pixels: {imageAdapter.WidthInPixels} x {imageAdapter.HeightInPixels}");
    }
}
