using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace LORVIVIO.TrackViewer
{
    /// <summary>
    /// Interaction logic for SelectionLayer.xaml
    /// </summary>
    public partial class SelectionLayer : ContentControl
    {
        #region Properties
        private Pen RectLine;

        /// <summary>
        /// Origin and Extent are opposite corners; a Rect built from them normalises either drag
        /// direction.
        /// </summary>
        private Point _Origin;
        /// <summary>
        /// Property indicates the starting point (ie where the mouse down was recorded) 
        /// </summary>
        public Point Origin
        {
            get
            {
                return _Origin;
            }
            set
            {
                if (_Origin != value)
                {
                    _Origin = value;
                }
            }
        }

        private Point _Extent;
        /// <summary>
        /// Property indicates the current mouse position
        /// </summary>
        public Point Extent
        {
            get
            {
                return _Extent;
            }
            set
            {
                if (_Extent != value)
                {
                    _Extent = value;
                }
            }
        }
        #endregion Properties

        public SelectionLayer()
        {
            InitializeComponent();
            this.Origin = new Point(0, 0);
            this.Extent = new Point(0, 0);
            RectLine = new Pen(Brushes.Black, 0.5);
            RectLine.DashStyle = DashStyles.Dash;
        }

        /// <summary>
        /// Both corners at 0,0 give an empty rectangle, so nothing visible is drawn.
        /// </summary>
        public void Reset()
        {
            this.Origin = new Point(0, 0);
            this.Extent = new Point(0, 0);
        }

        /// <summary>
        /// Re-draw this control
        /// </summary>
        /// <param name="dc"></param>
        protected override void OnRender(DrawingContext dc)
        {
            // No redraw is requested when Origin or Extent changes; the caller must invalidate the
            // layer.
            Rect r = new Rect(this.Origin, this.Extent);
            dc.DrawRectangle(null, RectLine, r);
        }
    }
}
