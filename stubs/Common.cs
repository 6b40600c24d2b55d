// Stand-in for the host application's common types; the host itself is not in this repo.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Rendario.Applications.Common
{
    public abstract class NotifyPropertyChanged : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Stores the value and raises PropertyChanged when it differs; true when it changed.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }
    }

    public interface IPluginOwned
    {
        Guid PluginGuid { get; set; }
    }
}

namespace Rendario.Applications.Perseus.Base.Interfaces
{
    public enum LayerPermission
    {
        None,
        Read,
        ReadWrite
    }
}

namespace Rendario.SharedProject.Common.ExtensionMethods
{
    /// <summary>Imported by the library but unused; holds nothing.</summary>
    public static class Placeholder
    {
    }
}

namespace Maps.Plugins.Services
{
    /// <summary>Imported by the library but unused; holds nothing.</summary>
    public static class Placeholder
    {
    }
}
