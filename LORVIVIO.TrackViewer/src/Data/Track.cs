using System.Collections.ObjectModel;
using System.Linq;

namespace LORVIVIO.TrackViewer.Data
{
    /// <summary>
    /// A named list of points, kept in time order by SortPoints.
    /// </summary>
    public class Track
    {
        public Track(string name)
        {
            Name = name;
            Points = new ObservableCollection<TrackPoint>();
        }

        public string Name { get; private set; }

        public ObservableCollection<TrackPoint> Points { get; private set; }

        public void AddPoint(TrackPoint tp)
        {
            Points.Add(tp);
        }

        public TrackPoint GetPoint(int index)
        {
            return Points[index];
        }

        public int NumPoints()
        {
            return Points.Count;
        }

        public void RemovePointAt(int index)
        {
            Points.RemoveAt(index);
        }

        public bool RemovePoint(TrackPoint tp)
        {
            return Points.Remove(tp);
        }

        /// <summary>
        /// Orders the points by X; points with equal X keep their order.
        /// </summary>
        public void SortPoints()
        {
            TrackPoint[] sorted = Points.OrderBy(tp => tp.X).ToArray();
            for (int i = 0; i < sorted.Length; ++i)
            {
                if (Points[i] != sorted[i])
                    Points[i] = sorted[i];
            }
        }

        /// <summary>
        /// The track's value at time, for a cursor that indexes the first point not yet passed:
        /// before the first point the first value holds, past the last point the last value holds,
        /// and in between the value is blended from the points either side of the cursor. An empty
        /// track gives 0.
        /// </summary>
        public float GetYValAt(int cursor, float time)
        {
            if (Points.Count == 0)
                return 0.0f;
            if (cursor <= 0)
                return (float)Points[0].Y;
            if (cursor >= Points.Count)
                return (float)Points[Points.Count - 1].Y;

            TrackPoint prev = Points[cursor - 1];
            TrackPoint next = Points[cursor];
            if (next.X == prev.X)
                return (float)next.Y;
            return (float)rage.math.RampValueUnclamped(time, prev.X, next.X, prev.Y, next.Y);
        }
    }
}
