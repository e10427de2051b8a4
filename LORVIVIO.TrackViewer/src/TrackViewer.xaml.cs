/*
 * Hosts the interactive curve editor. The constructor points the grid, the data layer and both
 * time strips at the shared TrackManager timelines, then routes mouse and key events on the chart
 * to editing steps. Mouse handling works as a small state machine: a press sets _Drag to Move or
 * Select and captures the mouse, moves update either the selected points or the rubber-band
 * rectangle, and release commits the rectangle selection or announces the move before resetting to
 * None. View changes call Redraw on all four visuals. Point changes call PointsChanged, which
 * repaints only the data layer and raises the shared notification.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

using LORVIVIO.TrackViewer.Data;
using LORVIVIO.TrackViewer.ViewModel;

namespace LORVIVIO.TrackViewer
{
    /// <summary>
    /// The track viewer: the group list, the two time strips, the grid with the data layer above it
    /// and the key data panel, all on the shared TrackManager. Click selects a point, dragging an
    /// empty area selects a rectangle, dragging a selection moves it, Delete removes it, the wheel
    /// zooms the time axis and double-click adds a point to the first visible track. Every change
    /// of points is announced through CommonData.PropertyChanged.
    /// </summary>
    public partial class TrackViewer : UserControl
    {
        /// <summary>
        /// None between drags, Move while dragging selected points, Select while stretching a
        /// selection rectangle.
        /// </summary>
        private enum DragMode { None, Move, Select }

        private DragMode _Drag = DragMode.None;
        /// <summary>
        /// Set by the first MouseMove of a Move drag, so a press and release without motion does
        /// not announce a change of points.
        /// </summary>
        private bool _Moved = false;

        public TrackViewer()
        {
            InitializeComponent();

            // TrackManager.Instance is shared, so every viewer edits the same groups and
            // timelines. The collection view model is made only when none exists yet, which keeps
            // one list for all viewers.
            TM = TrackManager.Instance;
            if (TM.TrackGroupCollectionViewModel == null)
                TM.TrackGroupCollectionViewModel = new TrackGroupCollectionViewModel();

            _Grid.HorizTimeline = TM.HorizTimeline;
            _Grid.VertTimeline = TM.VertTimeline;
            _DataLayer.HorizTimeline = TM.HorizTimeline;
            _DataLayer.VertTimeline = TM.VertTimeline;
            _HorizTimespan.WinTimeline = TM.HorizTimeline;
            _VertTimespan.WinTimeline = TM.VertTimeline;
            // The horizontal strip keeps its default axis; the vertical one is told it draws Y,
            // passed as the integer value of Axis.Vertical.
            _VertTimespan.TimespanAxis = (int)Axis.Vertical;

            // The time strips follow range changes through the manager, the group list binds to
            // its view models.
            DataContext = TM;
            _KeyDataPresenter.Init(TM.CommonData);

            _Chart.MouseLeftButtonDown += Chart_MouseLeftButtonDown;
            _Chart.MouseMove += Chart_MouseMove;
            _Chart.MouseLeftButtonUp += Chart_MouseLeftButtonUp;
            _Chart.MouseWheel += Chart_MouseWheel;
            // Delete reaches KeyDown only while this control has keyboard focus, which a press on
            // the chart takes.
            KeyDown += TrackViewer_KeyDown;
            _KeyDataPresenter.KeyUp += KeyDataPresenter_KeyUp;
            // Checked and Unchecked bubble up from the toggle buttons inside the group list, so
            // this one pair of handlers catches every group and track toggle.
            _TrackGroupControl.AddHandler(ToggleButton.CheckedEvent, new RoutedEventHandler(Visibility_Changed));
            _TrackGroupControl.AddHandler(ToggleButton.UncheckedEvent, new RoutedEventHandler(Visibility_Changed));
        }

        public TrackManager TM { get; private set; }

        /// <summary>
        /// Zooms the time axis onto the points, the selected ones only when selectedOnly is set;
        /// with fewer than two distinct times the whole range is shown.
        /// </summary>
        public void FramePoints(bool selectedOnly)
        {
            // The selection is copied into a list so Min and Max run over a fixed set. Otherwise
            // the list gathers every point of every track in every group, visible or not.
            var points = selectedOnly ? TM.CommonData.SelectedPoints.ToList()
                : TM.TrackGroupCollectionViewModel.TrackGroupViewModels.SelectMany(g => g.TrackViewModels).SelectMany(t => t.Track.Points).ToList();

            WindowedTimeLine h = TM.HorizTimeline;
            double min = h.PhaseMin;
            double max = h.PhaseMax;
            // A span below 0.00001 (no points, one point, or all points at one time) would give an
            // empty view, so the full PhaseMin..PhaseMax range stays. Example: X values 0.2, 0.5
            // and 0.7 frame the view to 0.2..0.7.
            if (points.Count > 0 && points.Max(p => p.X) - points.Min(p => p.X) >= 0.00001)
            {
                min = points.Min(p => p.X);
                max = points.Max(p => p.X);
            }
            h.SetPhaseView(min, max);
            Redraw();
        }

        private Point ToPhase(Point pixel)
        {
            // Each pixel coordinate goes through its own axis timeline: X through the horizontal
            // one, Y through the vertical one.
            return new Point(TM.HorizTimeline.PixelToPhase(pixel.X), TM.VertTimeline.PixelToPhase(pixel.Y));
        }

        private void Redraw()
        {
            // Used after the view range changes, since the grid, the points and both time strips
            // all depend on it.
            _Grid.InvalidateVisual();
            _DataLayer.InvalidateVisual();
            _HorizTimespan.InvalidateVisual();
            _VertTimespan.InvalidateVisual();
        }

        private void PointsChanged()
        {
            // Only the data layer draws points. The Points notification lets listeners on
            // CommonData refresh.
            _DataLayer.InvalidateVisual();
            TM.CommonData.Notify("Points");
        }

        private void Chart_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Takes keyboard focus so a later Delete key reaches TrackViewer_KeyDown.
            Focus();
            Point pixel = e.GetPosition(_Chart);
            Point phase = ToPhase(pixel);

            // A double-click adds a key and returns here; it starts no drag.
            if (e.ClickCount == 2)
            {
                // The target is the first enabled track, in group order, that is visible itself or
                // belongs to a visible group.
                TrackViewModel first = TM.TrackGroupCollectionViewModel.TrackGroupViewModels
                    .SelectMany(g => g.TrackViewModels.Where(t => t.Enabled && (t.Visible || g.Visible))).FirstOrDefault();
                if (first != null)
                {
                    first.Track.AddPoint(new FloatTrackPoint(phase.X, phase.Y));
                    // Sorting keeps the track in time order, which the cursor in Track.GetYValAt
                    // relies on.
                    first.Track.SortPoints();
                    PointsChanged();
                }
                return;
            }

            // The second argument is true only when Control is not held. A true result starts
            // moving the selection. Otherwise the press anchors a selection rectangle at this
            // pixel, with origin and extent equal until the mouse moves.
            if (_DataLayer.SetSelected(phase, (Keyboard.Modifiers & ModifierKeys.Control) == 0))
            {
                _Drag = DragMode.Move;
            }
            else
            {
                _Drag = DragMode.Select;
                _DataLayer._SelLayer.Origin = pixel;
                _DataLayer._SelLayer.Extent = pixel;
            }
            _Moved = false;
            // Capture keeps MouseMove and MouseLeftButtonUp arriving while the pointer is outside
            // the chart, so a drag always ends in the up handler.
            _Chart.CaptureMouse();
            _DataLayer.InvalidateVisual();
        }

        private void Chart_MouseMove(object sender, MouseEventArgs e)
        {
            Point pixel = e.GetPosition(_Chart);
            if (_Drag == DragMode.Move)
            {
                // Hands the data layer the current pointer position in phase units for the
                // selected points.
                _DataLayer.UpdatePositionForSelection(ToPhase(pixel));
                _DataLayer.InvalidateVisual();
                _Moved = true;
            }
            else if (_Drag == DragMode.Select)
            {
                // Only the rectangle overlay repaints during a selection drag; points are selected
                // only on release.
                _DataLayer._SelLayer.Extent = pixel;
                _DataLayer._SelLayer.InvalidateVisual();
            }
        }

        private void Chart_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_Drag == DragMode.Select)
            {
                // Both corners are converted to phase units. A Rect built from two points is
                // normalized, so dragging in any direction gives the same area.
                _DataLayer.SetSelected(new Rect(ToPhase(_DataLayer._SelLayer.Origin), ToPhase(_DataLayer._SelLayer.Extent)));
                // Clears the rectangle so it is not drawn after release.
                _DataLayer._SelLayer.Reset();
                _DataLayer._SelLayer.InvalidateVisual();
                _DataLayer.InvalidateVisual();
            }
            else if (_Drag == DragMode.Move && _Moved)
            {
                // Only a move that actually changed positions is announced.
                PointsChanged();
            }
            // Reset on every release, including after a double-click that set no drag.
            _Drag = DragMode.None;
            _Chart.ReleaseMouseCapture();
        }

        private void Chart_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            WindowedTimeLine h = TM.HorizTimeline;
            // Zooms about the time under the pointer. Both sides of the view scale by the same
            // factor, so that time stays at the same pixel unless a side is clamped. Example: view
            // 0..1 with the pointer at 0.5; a forward wheel (factor 0.8) gives 0.1..0.9, while a
            // backward wheel (factor 1.25) gives -0.125..1.125 before clamping to the phase range.
            double center = h.PixelToPhase(e.GetPosition(_Chart).X);
            double factor = e.Delta > 0 ? 0.8 : 1.25;
            double min = System.Math.Max(h.PhaseMin, center - (center - h.PhaseViewMin) * factor);
            double max = System.Math.Min(h.PhaseMax, center + (h.PhaseViewMax - center) * factor);
            // A view narrower than 0.00001 is refused, so repeated zooming in stops there instead
            // of collapsing the range.
            if (max - min >= 0.00001)
            {
                h.SetPhaseView(min, max);
                Redraw();
            }
        }

        private void TrackViewer_KeyDown(object sender, KeyEventArgs e)
        {
            // Only Delete with a non-empty selection does anything.
            if (e.Key != Key.Delete || TM.CommonData.SelectedPoints.Count == 0)
                return;

            // Iterates a snapshot of the selection, so the loop is unaffected if deleting changes
            // SelectedPoints.
            foreach (TrackPoint tp in TM.CommonData.SelectedPoints.ToList())
                TM.FindAndDeletePoint(tp);
            // The selection is emptied before the change is announced, so deleted points do not
            // stay selected.
            TM.CommonData.SelectedPoints.Clear();
            PointsChanged();
        }

        private void KeyDataPresenter_KeyUp(object sender, KeyEventArgs e)
        {
            // The presenter commits the typed coordinate on Return, before this bubbles up.
            if (e.Key == Key.Return)
                PointsChanged();
        }

        private void Visibility_Changed(object sender, RoutedEventArgs e)
        {
            // Track and group visibility decide which points the data layer draws, so only that
            // layer repaints.
            _DataLayer.InvalidateVisual();
        }
    }
}
