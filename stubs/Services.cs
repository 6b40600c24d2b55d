// Stand-in for the host application's services and their registry, with plain working
// implementations (namespace Host.StandIn); the host itself is not in this repo.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using Maps.Common.Pyramid;
using Maps.Plugins.Interfaces.Services;
using Maps.Plugins.Interfaces.Services.DialogFactoryService;
using Maps.Plugins.Interfaces.Services.DialogFactoryService.Dialogs.MessageDialog;
using Maps.Plugins.Interfaces.Services.DialogService;
using Rendario.Applications.Perseus.Interfaces;
using Rendario.Applications.Perseus.Project;

namespace Maps.Common.Services
{
    public static class MapsServices
    {
        private static readonly ConcurrentDictionary<Type, object> services = new ConcurrentDictionary<Type, object>();

        /// <summary>The host's part: makes service the one handed out for T.</summary>
        public static void Register<T>(T service)
        {
            services[typeof(T)] = service;
        }

        /// <summary>The service registered for T, or null when none is.</summary>
        public static T GetService<T>()
        {
            return services.TryGetValue(typeof(T), out var service) ? (T)service : default(T);
        }
    }
}

namespace Maps.Common.Pyramid
{
    public class ImagePyramid
    {
        public ImagePyramid(Size imageSize)
        {
            ImageSize = imageSize;
        }

        public Size ImageSize { get; }
    }
}

namespace Rendario.Applications.Perseus.Interfaces
{
    public interface IProjectWatcher
    {
        event EventHandler<LayerRemovedEventArgs> LayerRemoved;
        event EventHandler<GroupRemovedEventArgs> GroupRemoved;
        event EventHandler<TileLayerResizedEventArgs> TileLayerResized;
        event EventHandler<TileLayerResetEventArgs> TileLayerReset;
        event EventHandler<TileDeletedEventArgs> TileDeleted;
    }

    public interface IProjectService
    {
        PerseusProject CurrentProject { get; }
    }

    public interface IImagePyramidProvider
    {
        ImagePyramid Get(Guid layerGuid);
    }

    public class Histogram
    {
        public ushort MinPixelIntensity { get; set; }
        public ushort MaxPixelIntensity { get; set; }
    }

    public interface IHistogramService
    {
        Histogram GetHistogram(Guid channelGuid);
        void UnregisterHistogram(Guid channelGuid);
    }

    public class LayerLock
    {
        public bool IsLocked { get; set; }
    }

    public interface ILayerLockService
    {
        LayerLock this[Guid layerGuid] { get; }
    }
}

namespace Maps.Plugins.Interfaces.Services
{
    public interface ILayersManagerService
    {
        /// <summary>The display name to store when a plugin gives the layer displayName.</summary>
        string VerifyLayerDisplayName(Maps.Plugins.Interfaces.ILayer layer, string displayName);
    }
}

namespace Maps.Plugins.Interfaces.Services.DialogFactoryService.Dialogs.MessageDialog
{
    public enum ButtonPreset
    {
        Ok,
        OkCancel,
        YesNo
    }

    public enum DialogIcon
    {
        None,
        Information,
        Question,
        Warning
    }

    public enum Result
    {
        None,
        Ok,
        Cancel,
        Yes,
        No
    }

    public interface IMessageBoxDialog
    {
        bool IsNotAgainVisible { get; set; }
        bool IsNotAgainChecked { get; }
        Result Result { get; }
    }
}

namespace Maps.Plugins.Interfaces.Services.DialogFactoryService
{
    public interface IDialogFactoryService
    {
        IMessageBoxDialog CreateSimpleMessageBoxDialog(string title, string message, ButtonPreset buttons, DialogIcon icon);
    }
}

namespace Maps.Plugins.Interfaces.Services.DialogService
{
    public interface IDialogService
    {
        void ShowCustomDialog(IMessageBoxDialog dialog);
        IDisposable ShowWaitingDialog(string title, string message);
    }
}

namespace Host.StandIn
{
    public class ProjectWatcher : IProjectWatcher
    {
        public event EventHandler<LayerRemovedEventArgs> LayerRemoved;
        public event EventHandler<GroupRemovedEventArgs> GroupRemoved;
        public event EventHandler<TileLayerResizedEventArgs> TileLayerResized;
        public event EventHandler<TileLayerResetEventArgs> TileLayerReset;
        public event EventHandler<TileDeletedEventArgs> TileDeleted;

        public void OnLayerRemoved(ILayer layer) => LayerRemoved?.Invoke(this, new LayerRemovedEventArgs(layer));
        public void OnGroupRemoved(ILayerGroup group) => GroupRemoved?.Invoke(this, new GroupRemovedEventArgs(group));
        public void OnTileLayerResized() => TileLayerResized?.Invoke(this, new TileLayerResizedEventArgs());
        public void OnTileLayerReset(TileLayer tileLayer) => TileLayerReset?.Invoke(this, new TileLayerResetEventArgs(tileLayer));
        public void OnTileDeleted(TileLayer tileLayer, TileData tile) => TileDeleted?.Invoke(this, new TileDeletedEventArgs(tileLayer, tile));
    }

    public class ProjectService : IProjectService
    {
        public PerseusProject CurrentProject { get; set; }
    }

    /// <summary>Holds the pyramids by layer Guid.</summary>
    public class ImagePyramidProvider : IImagePyramidProvider
    {
        private readonly ConcurrentDictionary<Guid, ImagePyramid> pyramids = new ConcurrentDictionary<Guid, ImagePyramid>();

        public void Add(Guid layerGuid, ImagePyramid pyramid) => pyramids[layerGuid] = pyramid;

        public ImagePyramid Get(Guid layerGuid) => pyramids.TryGetValue(layerGuid, out var pyramid) ? pyramid : null;
    }

    /// <summary>A blank name keeps the layer's current one; any other name is stored as given.</summary>
    public class LayersManagerService : ILayersManagerService
    {
        public string VerifyLayerDisplayName(Maps.Plugins.Interfaces.ILayer layer, string displayName)
            => string.IsNullOrWhiteSpace(displayName) ? layer.DisplayName : displayName;
    }

    /// <summary>Histograms by channel Guid, made on first request.</summary>
    public class HistogramService : IHistogramService
    {
        private readonly ConcurrentDictionary<Guid, Histogram> histograms = new ConcurrentDictionary<Guid, Histogram>();

        public Histogram GetHistogram(Guid channelGuid) => histograms.GetOrAdd(channelGuid, guid => new Histogram());

        public void UnregisterHistogram(Guid channelGuid) => histograms.TryRemove(channelGuid, out _);
    }

    /// <summary>Lock entries by layer Guid, made unlocked on first request.</summary>
    public class LayerLockService : ILayerLockService
    {
        private readonly ConcurrentDictionary<Guid, LayerLock> locks = new ConcurrentDictionary<Guid, LayerLock>();

        public LayerLock this[Guid layerGuid] => locks.GetOrAdd(layerGuid, guid => new LayerLock());
    }

    public class MessageBoxDialog : IMessageBoxDialog
    {
        public MessageBoxDialog(string title, string message, ButtonPreset buttons, DialogIcon icon)
        {
            Title = title;
        }

        public string Title { get; }
        public bool IsNotAgainVisible { get; set; }
        public bool IsNotAgainChecked { get; set; }
        public Result Result { get; set; }
    }

    public class DialogFactoryService : IDialogFactoryService
    {
        public IMessageBoxDialog CreateSimpleMessageBoxDialog(string title, string message, ButtonPreset buttons, DialogIcon icon)
            => new MessageBoxDialog(title, message, buttons, icon);
    }

    /// <summary>
    /// No person answers here: a dialog gets the answer its caller set beforehand, and the title of
    /// every dialog shown is recorded.
    /// </summary>
    public class DialogService : IDialogService
    {
        private readonly List<string> shown = new List<string>();

        public Result Answer { get; set; }
        public bool AnswerNotAgain { get; set; }

        public IReadOnlyList<string> Shown
        {
            get { lock (shown) return shown.ToArray(); }
        }

        public void ShowCustomDialog(IMessageBoxDialog dialog)
        {
            var messageBox = (MessageBoxDialog)dialog;
            Record(messageBox.Title);
            messageBox.Result = Answer;
            messageBox.IsNotAgainChecked = messageBox.IsNotAgainVisible && AnswerNotAgain;
        }

        public IDisposable ShowWaitingDialog(string title, string message)
        {
            Record(title);
            return new WaitingDialog();
        }

        private void Record(string title)
        {
            lock (shown) shown.Add(title);
        }

        private class WaitingDialog : IDisposable
        {
            public void Dispose()
            {
            }
        }
    }
}
