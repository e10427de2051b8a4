using System.Collections.ObjectModel;
using System.ComponentModel;

using LORVIVIO.TrackViewer.Data;

namespace LORVIVIO.TrackViewer
{
    /// <summary>
    /// The state the viewer's parts share: the selection and the display ranges of the two axes,
    /// which are read from and written to the timelines. PropertyChanged is raised when the
    /// selected point changes and, through Notify, by the viewer after every change of points.
    /// </summary>
    public class CommonTrackData : INotifyPropertyChanged
    {
        private WindowedTimeLine _VertTimeline;
        private WindowedTimeLine _HorizTimeline;
        private TrackPoint _SelectedPoint = new FloatTrackPoint(0, 0);

        public CommonTrackData(WindowedTimeLine vertTimeline, WindowedTimeLine horizTimeline)
        {
            _VertTimeline = vertTimeline;
            _HorizTimeline = horizTimeline;
            SelectedPoints = new ObservableCollection<TrackPoint>();
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public void Notify(string propName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }

        public ObservableCollection<TrackPoint> SelectedPoints { get; private set; }

        /// <summary>
        /// The point the key data panel shows; a detached placeholder until a point is selected, so
        /// it is never null.
        /// </summary>
        public TrackPoint SelectedPoint
        {
            get { return _SelectedPoint; }
            set
            {
                if (value != _SelectedPoint)
                {
                    _SelectedPoint = value;
                    Notify("SelectedPoint");
                }
            }
        }

        public double XMin
        {
            get { return _HorizTimeline.DisplayMin; }
            set { _HorizTimeline.DisplayMin = value; }
        }

        public double XMax
        {
            get { return _HorizTimeline.DisplayMax; }
            set { _HorizTimeline.DisplayMax = value; }
        }

        public double YMin
        {
            get { return _VertTimeline.DisplayMin; }
            set { _VertTimeline.DisplayMin = value; }
        }

        public double YMax
        {
            get { return _VertTimeline.DisplayMax; }
            set { _VertTimeline.DisplayMax = value; }
        }

        public void SetYRange(double min, double max)
        {
            YMin = min;
            YMax = max;
        }
    }
}
