/*
 * Draws a ruler for one WindowedTimeLine: short ticks at its tick interval, and numbered labels
 * with longer ticks at its label interval. These run along the bottom edge for a horizontal axis
 * or the right edge for a vertical one. It repaints when loaded and whenever either timeline of a
 * TrackManager DataContext raises RangeChanged; those two timelines, not WinTimeline, are the ones
 * watched.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Globalization;
using System;

namespace LORVIVIO.TrackViewer
{
	/// <summary>
	/// Interaction logic for Timespan.xaml
	/// </summary>
	public partial class Timespan : ContentControl
	{
		#region Dependency Properties

		public static readonly DependencyProperty WinTimelineProperty =
			DependencyProperty.Register( "WinTimeline",
				typeof( WindowedTimeLine ),
				typeof( Timespan ),
				new FrameworkPropertyMetadata( null,
					FrameworkPropertyMetadataOptions.AffectsArrange ) );
		#endregion // Dependency Properties

		public WindowedTimeLine WinTimeline
		{
			get
			{
				return (WindowedTimeLine)this.GetValue(WinTimelineProperty);
			}

			set
			{
				this.SetValue(WinTimelineProperty, value);
			}
		}

		public int TimespanAxis
		{
			get
			{
				return this._TimespanAxis;
			}
			set
			{
				this._TimespanAxis = value;
			}
		}

		private int _TimespanAxis;

		public Timespan()
		{
			this.InitializeComponent();
			this.Loaded += new RoutedEventHandler(this.TimeStrip_Loaded);
			this.DataContextChanged += new DependencyPropertyChangedEventHandler(this.DataContext_Changed);

			this.TimespanAxis = (int)Axis.Horizontal;
		}

		public void DataContext_Changed(object sender, DependencyPropertyChangedEventArgs e)
		{
			// The previous manager's handlers are removed, so each change leaves one pair.
			TrackManager old = e.OldValue as TrackManager;
			if (old != null)
			{
				old.VertTimeline.RangeChanged -= this.TimeLineRange_Changed;
				old.HorizTimeline.RangeChanged -= this.TimeLineRange_Changed;
			}

			// A DataContext that isn't a TrackManager leaves no RangeChanged handlers attached.
			TrackManager manager = this.DataContext as TrackManager;
			if (manager == null)
			{
				return;
			}

			manager.VertTimeline.RangeChanged += this.TimeLineRange_Changed;
			manager.HorizTimeline.RangeChanged += this.TimeLineRange_Changed;
		}

		public void TimeLineRange_Changed(object sender, EventArgs e)
		{
			this.InvalidateVisual();
		}
		

		private void TimeStrip_Loaded(object sender, RoutedEventArgs e)
		{
			this.InvalidateVisual();
		}

		#region Control Overrides

		protected override void OnRender( DrawingContext dc )
		{
			//Whilst the axis label and tick mark code seems to have been written
			//to deal with both axes, only the horizontal axes code is fully complete

			double grid_height=0.0;

			// The axis picks which render dimension is the timeline's length and which is the edge
			// the marks hang from. Setting PixelLength recomputes both intervals, so it must come
			// before they are read.
			switch (this.TimespanAxis) 
			{
				case (int)Axis.Horizontal: 
					this.WinTimeline.PixelLength = this.RenderSize.Width;

					grid_height = this.RenderSize.Height;
					break;
				case (int)Axis.Vertical:
					this.WinTimeline.PixelLength = this.RenderSize.Height;

					grid_height = this.RenderSize.Width;
					break;
				// TimespanAxis must be Horizontal or Vertical: the loops below advance t and l
				// only in those two cases.
				default:
					break;
			};

			Pen tickPen = new Pen( this.Foreground, 1.0);

			// Ticks are 3 pixels long and label ticks 5, both ending at the edge; label bottoms
			// sit 5 pixels in from it.
			double tickLow = grid_height - 3;
			double tickHigh = grid_height;

			double labelLow = grid_height - 5;
			double labelHigh = grid_height;

			double labelBaseline = grid_height - 5;

			// Draw Ticks

			double deltaTick = this.WinTimeline.TickInterval;
			double startTick = this.WinTimeline.GetIntervalViewStart(deltaTick);
			double endTick = this.WinTimeline.GetIntervalViewEnd(deltaTick);

			for (double t = startTick; t <= endTick; )
			{
				switch (this.TimespanAxis)
				{
					case (int)Axis.Horizontal:
						double x = this.WinTimeline.DisplayToPixel(t);
						dc.DrawLine(tickPen, new Point(x, tickLow), new Point(x, tickHigh));
						t += deltaTick;
						break;
					case (int)Axis.Vertical:
						double y = this.WinTimeline.DisplayToPixel(t);
						dc.DrawLine(tickPen, new Point(tickLow, y), new Point(tickHigh, y));
						t += deltaTick;
						break;
				}
			}

			// Draw Labels

			string format = "{0:0.#}";

			// Steps 0.001 and 0.005 get three decimals; 0.01, 0.05 and 0.1, which is below the
			// float 0.1f, get two; 0.5 and up use 0.#, so 2 prints as 2.
			double deltaLabel = this.WinTimeline.LabelInterval;

			if (deltaLabel < 0.01f)
			{
				format = "{0:0.000}";
			}
			else if (deltaLabel < 0.1f)
			{
				format = "{0:0.00}";
			}

			// Width 300 less two 10-pixel insets allows 280/40 = 7 labels; a 0..1 view would need
			// 10 at 0.1 but 2 at 0.5, so labels fall at 0, 0.5, 1 and, from the extra loop step,
			// 1.5.
			double startLabel = this.WinTimeline.GetIntervalViewStart(deltaLabel);
			double endLabel = this.WinTimeline.GetIntervalViewEnd(deltaLabel);

			Brush labelForeground = this.Foreground;
			Typeface labelTypeface = new Typeface(this.FontFamily, this.FontStyle, this.FontWeight, this.FontStretch);

			
			for (double l = startLabel; l <= endLabel + deltaLabel; )
            {
				switch (this.TimespanAxis)
				{
					case (int)Axis.Horizontal:
						double x = this.WinTimeline.DisplayToPixel(l);
						FormattedText text = new FormattedText(string.Format( format, l), 
							CultureInfo.InvariantCulture, FlowDirection.LeftToRight, 
							labelTypeface, this.FontSize*1.2, labelForeground);
						double textWidth = text.Width;
						// Centred on the tick and raised by its own height, so the text's bottom
						// rests on the baseline.
						dc.DrawText(text, new Point(x - (textWidth * 0.5), labelBaseline-text.Height));

						dc.DrawLine(tickPen, new Point(x, labelLow), new Point(x, labelHigh));

						l += deltaLabel;

						break;
					case (int)Axis.Vertical:
						double y = this.WinTimeline.DisplayToPixel(l);

						FormattedText text_vert = new FormattedText(string.Format(format, l),
							CultureInfo.InvariantCulture, FlowDirection.LeftToRight,
							labelTypeface, this.FontSize * 1.2, labelForeground);

						double textHeight = text_vert.Height;

						// Right-aligned 5 pixels in from the right edge and centred on the tick's
						// y.
						dc.DrawText(text_vert, new Point(labelBaseline - text_vert.Width, y - (textHeight * 0.5)));

						dc.DrawLine(tickPen, new Point(labelLow, y), new Point(labelHigh, y));
						l += deltaLabel;

						break;
				}
			
			}
		}
		#endregion // Control Overrides
	}
}
