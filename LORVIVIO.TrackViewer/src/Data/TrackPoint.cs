using System.ComponentModel;

namespace LORVIVIO.TrackViewer.Data
{
    /// <summary>
    /// One key of a track, in phase units (0-1 on both axes). The locks stop the viewer from moving
    /// it.
    /// </summary>
    public abstract class TrackPoint : INotifyPropertyChanged
    {
        private double _X;
        private double _Y;

        public event PropertyChangedEventHandler PropertyChanged;
        public void Notify(string propName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }

        public double X
        {
            get { return _X; }
            set
            {
                if (value != _X)
                {
                    _X = value;
                    Notify("X");
                }
            }
        }

        public double Y
        {
            get { return _Y; }
            set
            {
                if (value != _Y)
                {
                    _Y = value;
                    Notify("Y");
                }
            }
        }

        public bool IsLocked { get; set; }
        public bool IsLockedX { get; set; }
        public bool IsLockedY { get; set; }
    }

    public class FloatTrackPoint : TrackPoint
    {
        public FloatTrackPoint(double x, double y)
        {
            X = x;
            Y = y;
        }

        /// <summary>
        /// Copies the position and the locks of another point.
        /// </summary>
        public FloatTrackPoint(TrackPoint other)
            : this(other.X, other.Y)
        {
            IsLocked = other.IsLocked;
            IsLockedX = other.IsLockedX;
            IsLockedY = other.IsLockedY;
        }
    }
}
