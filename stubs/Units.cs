// Stand-in for the host application's unit, position and event types and their conversions; the
// host itself is not in this repo.
using System;
using HostAngle = Rendario.Quantities.Angle;
using HostLength = Rendario.Quantities.Length;

namespace Rendario.Quantities
{
    /// <summary>The host's own length, as its project model stores it.</summary>
    public struct Length
    {
        public Length(double meters)
        {
            Meters = meters;
        }

        public double Meters { get; }
    }

    /// <summary>The host's own angle, as its project model stores it.</summary>
    public struct Angle
    {
        public Angle(double radians)
        {
            Radians = radians;
        }

        public double Radians { get; }
    }
}

namespace Rendario.Types
{
    public struct Percentage
    {
        public Percentage(double rawValue)
        {
            RawValue = rawValue;
        }

        public double RawValue { get; }
    }
}

namespace Rendario.Applications.SAL
{
    /// <summary>A stage position in metres and radians.</summary>
    public class Position
    {
        public Position(double x, double y, double z, double rotation, double at)
        {
            X = x;
            Y = y;
            Z = z;
            Rotation = rotation;
            AT = at;
        }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public double Rotation { get; }
        public double AT { get; }
    }

    public struct ScanResolution
    {
        public ScanResolution(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; set; }
        public int Height { get; set; }
    }
}

namespace Rendario.Applications.SAL.ExtensionMethods
{
    public static class PositionExtensions
    {
        public static HostAngle GetRotation(this Position position) => new HostAngle(position.Rotation);
    }
}

namespace Rendario.Applications.Perseus.Base.Types
{
    public struct Length : IEquatable<Length>
    {
        public static readonly Length Empty = new Length(0.0);

        public Length(double meters)
        {
            Meters = meters;
        }

        public double Meters { get; }

        public bool Equals(Length other) => Meters.Equals(other.Meters);
        public override bool Equals(object obj) => obj is Length other && Equals(other);
        public override int GetHashCode() => Meters.GetHashCode();
        public static bool operator ==(Length x, Length y) => x.Equals(y);
        public static bool operator !=(Length x, Length y) => !x.Equals(y);
    }

    public struct Angle : IEquatable<Angle>
    {
        public static readonly Angle Empty = new Angle(0.0);

        public Angle(double radians)
        {
            Radians = radians;
        }

        public double Radians { get; }

        public bool Equals(Angle other) => Radians.Equals(other.Radians);
        public override bool Equals(object obj) => obj is Angle other && Equals(other);
        public override int GetHashCode() => Radians.GetHashCode();
        public static bool operator ==(Angle x, Angle y) => x.Equals(y);
        public static bool operator !=(Angle x, Angle y) => !x.Equals(y);
    }

    public class Position
    {
        public Position(Length? x, Length? y, Length? z, Angle? r, Angle? at, Angle? bt)
        {
            X = x;
            Y = y;
            Z = z;
            R = r;
            AT = at;
            BT = bt;
        }

        public Length? X { get; }
        public Length? Y { get; }
        public Length? Z { get; }
        public Angle? R { get; }
        public Angle? AT { get; }
        public Angle? BT { get; }
    }

    public class FovRectangle
    {
        public FovRectangle(Length width, Length height)
        {
            Width = width;
            Height = height;
        }

        public Length Width { get; }
        public Length Height { get; }
    }

    /// <summary>Named by the library only in a using alias.</summary>
    public struct Size
    {
    }

    public class EventArgs<T> : EventArgs
    {
        public EventArgs(T value)
        {
            Value = value;
        }

        public T Value { get; }
    }

    public class LocationChangedEventArgs : EventArgs
    {
    }

    public class RotatedEventArgs : EventArgs
    {
    }

    public class PreviewLayerDraggingEventArgs : EventArgs
    {
    }

    public class LayerDraggingEventArgs : EventArgs
    {
    }

    public class LayerDraggedEventArgs : EventArgs
    {
        public LayerDraggedEventArgs(Length xDelta, Length yDelta, Angle rDelta)
        {
            XDelta = xDelta;
            YDelta = yDelta;
            RDelta = rDelta;
        }

        public Length XDelta { get; }
        public Length YDelta { get; }
        public Angle RDelta { get; }
    }
}

namespace Rendario.Applications.Perseus.Base.Types.Conversions
{
    using Rendario.Types;

    public static class TypeConversions
    {
        public static Position ToBase(this SAL.Position position)
            => new Position(new Length(position.X), new Length(position.Y), new Length(position.Z),
                new Angle(position.Rotation), new Angle(position.AT), null);

        public static SAL.Position ToSalPosition(this Position position)
            => new SAL.Position(position.X?.Meters ?? 0.0, position.Y?.Meters ?? 0.0, position.Z?.Meters ?? 0.0,
                position.R?.Radians ?? 0.0, position.AT?.Radians ?? 0.0);

        public static Length ToBase(this HostLength length) => new Length(length.Meters);

        public static Angle ToBase(this HostAngle angle) => new Angle(angle.Radians);

        public static HostLength ToRendarioType(this Length length) => new HostLength(length.Meters);

        public static HostAngle ToRendarioType(this Angle angle) => new HostAngle(angle.Radians);

        public static double ToDouble(this Percentage percentage) => percentage.RawValue;

        public static Percentage ToRendarioPercentage(this double value) => new Percentage(value);
    }
}

namespace Rendario.Applications.Perseus.Base.Types.Extension
{
    public static class QuantityExtensions
    {
        /// <summary>The angle as the SAL stores it, in radians.</summary>
        public static double ToQuantity(this HostAngle angle) => angle.Radians;
    }
}
