/*
 * Holds the viewer's shared state as a lazily created single instance: the vertical and horizontal
 * WindowedTimeLine, a CommonTrackData built from them, and the collection of track group view
 * models. The constructor must create both timelines before CommonData, because CommonTrackData
 * receives them. TrackGroupCollectionViewModel is not set here and must be assigned before
 * FindAndDeletePoint or the DataLayer walks the groups. The setters store a value only when it
 * differs and raise no notification.
 */
using System.ComponentModel;

using LORVIVIO.TrackViewer.Data;

namespace LORVIVIO.TrackViewer
{
    public class TrackManager
    {
        private LORVIVIO.TrackViewer.ViewModel.TrackGroupCollectionViewModel _TrackGroupCollectionViewModel;
        private WindowedTimeLine _VertTimeline;
        private WindowedTimeLine _HorizTimeline;

        private CommonTrackData _CommonData;

        /// <summary>
        /// Private, so Instance is the only way to obtain the manager.
        /// </summary>
        private TrackManager()
        {
            VertTimeline = new WindowedTimeLine(true, Axis.Y);
            HorizTimeline = new WindowedTimeLine(false, Axis.X);
            CommonData = new CommonTrackData(VertTimeline, HorizTimeline);
        }

        #region Events
        //WPF/MVVM way
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged only when a handler is attached; none of these property setters
        /// call it.
        /// </summary>
        public void Notify(string propName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }
        #endregion Events

        #region Properties
        public LORVIVIO.TrackViewer.ViewModel.TrackGroupCollectionViewModel TrackGroupCollectionViewModel
        {
            get
            {
                return _TrackGroupCollectionViewModel;
            }
            set
            {
                if (value != _TrackGroupCollectionViewModel)
                {
                    _TrackGroupCollectionViewModel = value;
                }
            }
        }

        public WindowedTimeLine VertTimeline
        {
            get
            {
                return _VertTimeline;
            }
            set
            {
                if (value != _VertTimeline)
                {
                    _VertTimeline = value;
                }
            }
        }

        public WindowedTimeLine HorizTimeline
        {
            get
            {
                return _HorizTimeline;
            }
            set
            {
                if (value != _HorizTimeline)
                {
                    _HorizTimeline = value;
                }
            }
        }

        public CommonTrackData CommonData
        {
            get
            {
                return _CommonData;
            }
            // Private set: only the constructor assigns CommonData, so DataLayer's cached
            // reference stays the one in use.
            private set
            {
                if (_CommonData != value)
                {
                    _CommonData = value;
                }
            }
        }
        #endregion Properties

        #region Singleton Pattern
        private static TrackManager _Instance;
        /// <summary>
        /// Created on first access and returned unchanged afterwards.
        /// </summary>
        public static TrackManager Instance
        {
            get
            {
                if (_Instance == null)
                { 
                    _Instance = new TrackManager(); 
                }
                return _Instance;
            }
        }

        /// <summary>
        /// Searches every track regardless of visibility and stops at the first track whose
        /// RemovePoint returns true. Returns false when no track held the point.
        /// </summary>
        public bool FindAndDeletePoint(TrackPoint tp)
        {
            foreach (var grpViewModel in this.TrackGroupCollectionViewModel.TrackGroupViewModels)
            {
                foreach (var tViewModel in grpViewModel.TrackViewModels)
                {
                    if (tViewModel.Track.RemovePoint(tp))
                        return true;
                }
            }
            return false;
        }
        #endregion Singleton Pattern
    }
}
