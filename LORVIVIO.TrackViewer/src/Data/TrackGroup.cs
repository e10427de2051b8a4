using System.Collections.ObjectModel;

namespace LORVIVIO.TrackViewer.Data
{
    /// <summary>
    /// A named set of tracks shown together, such as the channels of one keyframe.
    /// </summary>
    public class TrackGroup
    {
        public TrackGroup(string name)
        {
            Name = name;
            Tracks = new ObservableCollection<Track>();
        }

        public string Name { get; private set; }

        public ObservableCollection<Track> Tracks { get; private set; }

        public void Add(Track t)
        {
            Tracks.Add(t);
        }
    }

    public class TrackGroupCollection : ObservableCollection<TrackGroup>
    {
    }
}
