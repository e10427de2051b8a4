/*
 * Wraps the track data for the group list. Each track and group gets a view model holding its
 * display flags, and a collection view model mirrors a TrackGroupCollection. Both mirrors follow
 * changes by rebuilding: any change of the group collection or of a group's tracks clears the view
 * model list and makes fresh view models, so flags set on the old ones are not carried over.
 * Visible raises PropertyChanged for bindings; Enabled and RenderLines do not.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

using LORVIVIO.TrackViewer.Data;

namespace LORVIVIO.TrackViewer.ViewModel
{
    public class TrackViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Tracks start visible, so a new track shows even inside a hidden group.
        /// </summary>
        private bool _Visible = true;

        public TrackViewModel(Track track)
        {
            Track = track;
            // Enabled is a plain property with no notification. The viewer reads it when picking
            // the track that receives a double-click point.
            Enabled = true;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public Track Track { get; private set; }

        public string Name { get { return Track.Name; } }

        public bool Enabled { get; set; }

        public bool Visible
        {
            get { return _Visible; }
            set
            {
                // Raises Visible only on a real change, so setting the same value fires nothing.
                if (value != _Visible)
                {
                    _Visible = value;
                    if (PropertyChanged != null)
                        PropertyChanged(this, new PropertyChangedEventArgs("Visible"));
                }
            }
        }
    }

    /// <summary>
    /// A visible group shows all its enabled tracks; a hidden one shows only its visible tracks.
    /// Follows tracks added to or removed from the group.
    /// </summary>
    public class TrackGroupViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Groups start hidden, so a group shows only its individually visible tracks until it is
        /// turned on.
        /// </summary>
        private bool _Visible = false;

        public TrackGroupViewModel(TrackGroup group)
        {
            TrackGroup = group;
            RenderLines = true;
            // One view model per track, in the group's order.
            TrackViewModels = new ObservableCollection<TrackViewModel>(group.Tracks.Select(t => new TrackViewModel(t)));
            // This subscription keeps TrackViewModels in step with later additions and removals.
            group.Tracks.CollectionChanged += Tracks_CollectionChanged;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public TrackGroup TrackGroup { get; private set; }

        public string Name { get { return TrackGroup.Name; } }

        public ObservableCollection<TrackViewModel> TrackViewModels { get; private set; }

        public bool RenderLines { get; set; }

        public bool Visible
        {
            get { return _Visible; }
            set
            {
                if (value != _Visible)
                {
                    _Visible = value;
                    if (PropertyChanged != null)
                        PropertyChanged(this, new PropertyChangedEventArgs("Visible"));
                }
            }
        }

        private void Tracks_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Rebuilds from scratch for any kind of change, so every track's view model returns to
            // Visible and Enabled true.
            TrackViewModels.Clear();
            foreach (Track t in TrackGroup.Tracks)
                TrackViewModels.Add(new TrackViewModel(t));
        }
    }

    /// <summary>
    /// Holds a view model for each group of the collection it is given, following groups added or
    /// removed afterwards.
    /// </summary>
    public class TrackGroupCollectionViewModel
    {
        private TrackGroupCollection _Collection;

        public TrackGroupCollectionViewModel()
        {
            TrackGroupViewModels = new ObservableCollection<TrackGroupViewModel>();
        }

        public ObservableCollection<TrackGroupViewModel> TrackGroupViewModels { get; private set; }

        public void SetTrackGroupCollection(TrackGroupCollection collection)
        {
            // Drops the handler on the previous collection so its changes stop rebuilding this
            // list.
            if (_Collection != null)
                _Collection.CollectionChanged -= Collection_CollectionChanged;

            _Collection = collection;
            _Collection.CollectionChanged += Collection_CollectionChanged;
            // Runs the rebuild at once with null arguments, which the handler ignores, to fill the
            // list for the current groups.
            Collection_CollectionChanged(null, null);
        }

        private void Collection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The new group view models start hidden again after every change of the collection.
            TrackGroupViewModels.Clear();
            foreach (TrackGroup g in _Collection)
                TrackGroupViewModels.Add(new TrackGroupViewModel(g));
        }
    }
}
