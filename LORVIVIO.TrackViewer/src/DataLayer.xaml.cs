/*
 * Draws the points of the shared TrackManager's tracks and handles selecting and dragging them.
 * Point X and Y live in a 0..1 phase space, and OnRender maps them to pixels through HorizTimeline
 * and VertTimeline, so both must be set before any visible point is drawn. The SetSelected
 * overloads fill CommonData.SelectedPoints and move the PropertyChanged subscription onto the
 * newest SelectedPoint. Edits to that point then re-sort the visible tracks and redraw the layer.
 * UpdatePositionForSelection shifts every selected point by the offset that brings SelectedPoint
 * to the target position.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using LORVIVIO.TrackViewer.Data;

namespace LORVIVIO.TrackViewer
{
    /// <summary>
    /// Interaction logic for DataLayer.xaml
    /// </summary>
    public partial class DataLayer : ContentControl, INotifyPropertyChanged
    {
        #region Constants
        /// <summary>
        /// Equals the length of sColors and is used as a modulus, so colours wrap: the track at
        /// index 12 gets sColors[2], which is Blue.
        /// </summary>
        private const int MAX_COLORS = 10;
        #endregion // Constants

        #region Members
        /// <summary>
        /// Fill of each point box drawn in OnRender; the outline uses the track's colour.
        /// </summary>
        public Brush BackgroundBrush = Brushes.Black;

        /// <summary>
        /// Click tolerance in phase units, applied to each axis separately: a click at (0.5, 0.5)
        /// picks a point at (0.505, 0.509) but not one at (0.52, 0.5).
        /// </summary>
        private double m_minPointGapX = 0.01;
        #endregion Members

        #region Fields
        private TrackManager TM = TrackManager.Instance;
        /// <summary>
        /// Read once when the control is constructed; the first access to Instance creates the
        /// manager, its timelines and this CommonTrackData.
        /// </summary>
        private CommonTrackData CommonData = TrackManager.Instance.CommonData;

        /// <summary>
        /// Palette indexed by a track's position inside its group, not across all groups.
        /// </summary>
        private static Brush[] sColors = { Brushes.Red, Brushes.Green, Brushes.Blue, Brushes.Pink, Brushes.AntiqueWhite, Brushes.Black, Brushes.Brown, Brushes.Cornsilk, Brushes.Orange, Brushes.Olive };
        #endregion // Fields

        #region Constructor
        public DataLayer()
        {
            InitializeComponent();
        }
        #endregion Constructor

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged for the given name only when a handler is attached.
        /// </summary>
        public void Notify(string propName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }

        #region Dependency Properties
        //horiz timeline - manipulates the display/view, but does not affect the following resulting values here
        //Relates to the user - this must remain as timebased for the x axis
        public static readonly DependencyProperty HorizTimelineProperty = DependencyProperty.Register("HorizTimeline", typeof(WindowedTimeLine), typeof(DataLayer), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsArrange));
        /// <summary>
        /// Maps point X (phase) to pixels in OnRender; AffectsArrange makes a new value re-arrange
        /// the control.
        /// </summary>
        public WindowedTimeLine HorizTimeline
        {
            get { return (WindowedTimeLine)GetValue(HorizTimelineProperty); }
            set { SetValue(HorizTimelineProperty, value); }
        }

        //vert timeline - manipulates display/view, but does not affect this by extension
        public static readonly DependencyProperty VertTimelineProperty = DependencyProperty.Register("VertTimeline", typeof(WindowedTimeLine), typeof(DataLayer), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsArrange));
        /// <summary>
        /// Maps point Y (phase) to pixels in OnRender, the same way HorizTimeline maps X.
        /// </summary>
        public WindowedTimeLine VertTimeline
        {
            get { return (WindowedTimeLine)GetValue(VertTimelineProperty); }
            set { SetValue(VertTimelineProperty, value); }
        }
        #endregion Dependency Properties

        #region Selection Methods

        /// <summary>
        /// Takes p in phase coordinates, not pixels. Only the first point within tolerance, in
        /// group, track and point order, is taken; later matches are skipped by the result flag.
        /// With clearSelection false, the point is added to the existing selection.
        /// CommonData.SelectedPoint must be non-null, because its handler is detached before it is
        /// replaced. Returns true when a point matched.
        /// </summary>
        public bool SetSelected(Point p, bool clearSelection)
        {
            if (clearSelection)
                CommonData.SelectedPoints.Clear();
            bool result = false;

            foreach (var gv in TM.TrackGroupCollectionViewModel.TrackGroupViewModels)
            {
                foreach (var tv in gv.TrackViewModels)
                {
                    // A track counts as visible when either the track or its whole group is
                    // visible.
                    if (tv.Visible || gv.Visible)
                    {
                        foreach (var tp in tv.Track.Points)
                        {
                            if (Math.Abs(tp.X - p.X) < m_minPointGapX && Math.Abs(tp.Y - p.Y) < m_minPointGapX && !result)
                            {
                                //add it if it doesn't already exist in selected
                                var foundItem = CommonData.SelectedPoints.FirstOrDefault<TrackPoint>(pt => pt.X == tp.X && pt.Y == tp.Y);

                                // Deduplicates by equal X and Y rather than by reference, so a
                                // coincident point already selected is not added twice.
                                if (foundItem == null)
                                {
                                    CommonData.SelectedPoints.Add(tp);
                                }
                                // Detaching before reassigning keeps exactly one subscription, on
                                // the current SelectedPoint only, so edits to earlier selections
                                // no longer trigger re-sorting.
                                CommonData.SelectedPoint.PropertyChanged -= TrackPoint_PropertyChanged;
                                CommonData.SelectedPoint = tp;
                                CommonData.SelectedPoint.PropertyChanged += TrackPoint_PropertyChanged;
                                result = true;
                            }
                        }
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Replaces the selection with every point of a visible track that lies inside r, in phase
        /// coordinates; Rect.Contains includes the edges. SelectedPoint ends as the last contained
        /// point in iteration order. When nothing is inside, the selection stays empty,
        /// SelectedPoint is unchanged and the result is false.
        /// </summary>
        public bool SetSelected(Rect r)
        {
            CommonData.SelectedPoints.Clear(); //since we're doing an area, clear everything previously selected
            bool result = false;

            foreach (var gv in TM.TrackGroupCollectionViewModel.TrackGroupViewModels)
            {
                foreach (var tv in gv.TrackViewModels)
                {
                    if (tv.Visible || gv.Visible)
                    {
                        foreach (var tp in tv.Track.Points)
                        {
                            if (r.Contains(new Point(tp.X, tp.Y)))
                            {
                                CommonData.SelectedPoints.Add(tp);
                                CommonData.SelectedPoint.PropertyChanged -= TrackPoint_PropertyChanged;
                                CommonData.SelectedPoint = tp;
                                CommonData.SelectedPoint.PropertyChanged += TrackPoint_PropertyChanged;
                                result = true;
                            }
                        }
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Moves all selected points by the offset from SelectedPoint to p. Example: SelectedPoint
        /// at (0.4, 0.5) and p at (0.45, 0.5) give dx = 0.05, so a selected point at (0.6, 0.2)
        /// moves to (0.65, 0.2). If SelectedPoint itself is locked, nothing moves.
        /// </summary>
        public void UpdatePositionForSelection(Point p)
        {
            if (CommonData.SelectedPoint.IsLocked == false)
            {
                // The offset is computed once before the loop, because SelectedPoint may itself be
                // in SelectedPoints and be moved partway through.
                double dx = p.X - CommonData.SelectedPoint.X;
                double dy = p.Y - CommonData.SelectedPoint.Y;
                foreach (var tp in CommonData.SelectedPoints)
                {
                    double nx = tp.X + dx;
                    double ny = tp.Y + dy;

                    if (tp.IsLocked == false)
                    {
                        if (tp.IsLockedX == false)
                        {
                            // A move that leaves the range is dropped, not clamped: X must stay in
                            // (0, 1], so 0 is excluded, while Y may be 0. A point at X 0.98 with
                            // dx 0.05 keeps its X.
                            if (nx <= 1 && nx > 0)
                            {
                                tp.X = nx;
                            }

                            // Compares against SelectedPoint's current X, which may already have
                            // been moved earlier in this loop; when it is exactly 1, this point's
                            // X is set to 1 as well.
                            if (CommonData.SelectedPoint.X == 1)
                            {
                                tp.X = CommonData.SelectedPoint.X;
                            }
                        }

                        // Per-axis locks let a point move on one axis while staying fixed on the
                        // other.
                        if (tp.IsLockedY == false)
                        {
                            if (ny <= 1 && ny >= 0)
                            { tp.Y = ny; }


                            if (CommonData.SelectedPoint.Y == 1)
                            {
                                tp.Y = CommonData.SelectedPoint.Y;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sorts the points of every visible track
        /// </summary>
        public void SortTracks()
        {
            foreach (var gv in TM.TrackGroupCollectionViewModel.TrackGroupViewModels)
            {
                foreach (var tv in gv.TrackViewModels)
                {
                    if (tv.Visible || gv.Visible)
                    {
                        // Re-sorting keeps the list order, which OnRender uses to join consecutive
                        // points with lines, current after points move.
                        tv.Track.SortPoints();
                    }
                }
            }
        }

        /// <summary>
        /// The track data point changed event handler
        /// </summary>
        private void TrackPoint_PropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            // Any property change on SelectedPoint re-sorts the visible tracks; InvalidateVisual
            // then schedules a new OnRender pass.
            SortTracks();
            this.InvalidateVisual();
        }
        #endregion Selection Methods

        /// <summary>
        /// Draws a track only if it is non-null, Enabled, and either it or its group is visible.
        /// Each point is drawn as a box centred on its pixel position: 8x8 when selected, 4x4
        /// otherwise. When the group's RenderLines is set, each point is joined to the previous one
        /// and the last point is extended to the right.
        /// </summary>
        protected override void OnRender(DrawingContext dc)
        {
            Rect ptBounds = new Rect();
            ptBounds.Height = 8;
            ptBounds.Width = 8;

            //track line variables
            Point oldPoint = new Point(0, 0);

            //line drawing variables
            Pen pen1, pen2;

            //draw the points:
            foreach (var tgv in TM.TrackGroupCollectionViewModel.TrackGroupViewModels)
            {
                // Reset per group, so colours repeat from Red at the first track of every group.
                int trackIterator = 0;
                foreach (var track in tgv.TrackViewModels)
                {
                    //draw line from every valid track the context has
                    if (track != null && ((track.Visible && track.Enabled) || (tgv.Visible && track.Enabled)))
                    {
                        // The thinner pen outlines the point boxes; the 1-pixel pen draws the
                        // connecting lines.
                        pen1 = new Pen(sColors[trackIterator % MAX_COLORS], 0.5);
                        pen2 = new Pen(sColors[trackIterator % MAX_COLORS], 1);

                        ptBounds.Width = 4;
                        ptBounds.Height = 4;
                        int ptIterator = 0;

                        foreach (var point in track.Track.Points)
                        {
                            // Points stay in phase space; only this conversion ties them to the
                            // current timeline windows.
                            double xPixelValue = HorizTimeline.PhaseToPixel(point.X);
                            double yPixelValue = VertTimeline.PhaseToPixel(point.Y);

                            // Selected points get a larger box so they stand out.
                            if (TM.CommonData.SelectedPoints.Contains(point))
                                ptBounds.Height = ptBounds.Width = 8;
                            else
                                ptBounds.Height = ptBounds.Width = 4;

                            // Subtracting half the size centres the box on the point; for a point
                            // at pixel (100, 40), a 4x4 box starts at (98, 38).
                            ptBounds.X = xPixelValue - (ptBounds.Height / 2);
                            ptBounds.Y = yPixelValue - (ptBounds.Width / 2);

                            dc.DrawRectangle(BackgroundBrush, pen1, ptBounds);

                            // oldPoint still holds the previous track's last point here, but the
                            // ptIterator check below keeps a track's first point from joining it.
                            if (tgv.RenderLines)
                            {
                                //draw lines
                                if (ptIterator != 0)
                                    dc.DrawLine(pen2, new Point(xPixelValue, yPixelValue), oldPoint);
                                // The last point gets a horizontal line to the pixel of phase 1.
                                // For example, a last point at (300, 40) with phase 1 at pixel 500
                                // draws a line to (500, 40). A single-point track draws only this
                                // extension.
                                if (ptIterator == track.Track.Points.Count - 1)
                                    dc.DrawLine(pen2, new Point(xPixelValue, yPixelValue), new Point(HorizTimeline.PhaseToPixel(1), yPixelValue));
                            }

                            //base point to use on next line creation
                            oldPoint.X = xPixelValue;
                            oldPoint.Y = yPixelValue;

                            ptIterator++;
                        }
                    }
                    // Incremented even for tracks that are skipped, so a track's colour does not
                    // depend on whether other tracks are shown.
                    trackIterator++;
                }
            }
        }
    }
}
