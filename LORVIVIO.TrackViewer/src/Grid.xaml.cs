/*
 * Draws a background grid in thin gray lines: columns at the horizontal timeline's tick interval
 * and rows at the vertical one's. OnRender gives each WindowedTimeLine the current render size as
 * its pixel length, then asks it for tick spacing and pixel positions; a repaint is also requested
 * once on Loaded.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using SDrawingPoint = System.Drawing.Point;

namespace LORVIVIO.TrackViewer
{
	/// <summary>
	/// Interaction logic for Grid.xaml
	/// </summary>
	public partial class Grid : ContentControl
	{
		#region Dependency Properties

		public static readonly DependencyProperty HorizTimelineProperty =
			DependencyProperty.Register( "HorizTimeline",
				typeof( WindowedTimeLine ),
				typeof( Grid ),
				new FrameworkPropertyMetadata( null,
					FrameworkPropertyMetadataOptions.AffectsArrange ) );

		public static readonly DependencyProperty VertTimelineProperty =
			DependencyProperty.Register( "VertTimeline",
				typeof( WindowedTimeLine ),
				typeof( Grid ),
				new FrameworkPropertyMetadata( null,
					FrameworkPropertyMetadataOptions.AffectsArrange ) );

		#endregion // Dependency Properties

		#region Member Data
		private Brush BackgroundBrush;
		private Pen KeyLine = new Pen(Brushes.Gray, 0.5);
		#endregion

		public Grid()
		{
			this.InitializeComponent();
			// Brushes.Black is a shared frozen brush, so a clone is needed before Opacity can
			// change.
			this.BackgroundBrush = Brushes.Black.Clone();
			BackgroundBrush.Opacity = 0.65;

			this.Loaded += new RoutedEventHandler(this.Grid_Loaded);

			// Taken once from the Width set by InitializeComponent; later Width changes don't
			// update it.
			this.WidthPlus = this.Width + 500;
			
		}

		void Grid_Loaded(object sender, RoutedEventArgs e)
		{
			this.InvalidateVisual();
		}


		#region Properties

		public WindowedTimeLine HorizTimeline
		{
			get
			{
				return (WindowedTimeLine)this.GetValue(HorizTimelineProperty);
			}

			set
			{
				this.SetValue(HorizTimelineProperty, value);
			}
		}

		public WindowedTimeLine VertTimeline
		{
			get
			{
				return (WindowedTimeLine)this.GetValue(VertTimelineProperty);
			}

			set
			{
				this.SetValue(VertTimelineProperty, value);
			}
		}

		public double WidthPlus
		{
			get; private set;
		}
		#endregion // Properties

		#region Control Overrides

		protected override void OnRender( DrawingContext dc )
		{
			// Setting PixelLength recomputes TickInterval, so it must precede the read below:
			// width 300 less two 10-pixel insets allows 280/6 ≈ 46 lines, so a 0..1 view gets 0.1.
			this.HorizTimeline.PixelLength = this.RenderSize.Width;
			
			double deltaX = this.HorizTimeline.TickInterval;
			double startX = this.HorizTimeline.GetIntervalViewStart(deltaX);
			double endX = this.HorizTimeline.GetIntervalViewEnd(deltaX);


			// Goes one interval past endX, so a 0..1 view also draws 1.1, beyond the view's far
			// edge; the row loop below stops at endY.
			for (double x = startX; x <= endX + deltaX; x += deltaX)
			{
				double v = this.HorizTimeline.DisplayToPixel(x);

				dc.DrawLine(KeyLine, new Point(v, 0), new Point(v, this.RenderSize.Height));

			}
			//Horizontal lines:
			this.VertTimeline.PixelLength = this.RenderSize.Height;

			double deltaY = this.VertTimeline.TickInterval;

			double startY = this.VertTimeline.GetIntervalViewStart(deltaY);

			double endY = this.VertTimeline.GetIntervalViewEnd(deltaY);


			for (double y = startY; y <= endY; y += deltaY)
			{
				double h = this.VertTimeline.DisplayToPixel(y);

				dc.DrawLine(KeyLine, new Point(0, h), new Point(this.RenderSize.Width, h));

			}

		}

		#endregion // Control Overrides
	}
}
