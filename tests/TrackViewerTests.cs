/*
 * Checks WindowedTimeLine's mapping between phase, display values and pixels, its choice of tick
 * and label intervals, and its setter validation; Track's interpolation, sorting and removal; and
 * view models that are rebuilt through the TrackManager singleton. The timeline cases are worked
 * values, so changing the insets or the interval rules moves these numbers.
 */
using System;
using LORVIVIO.TrackViewer;
using LORVIVIO.TrackViewer.Data;
using LORVIVIO.TrackViewer.ViewModel;
using Xunit;

namespace Tests
{
	public class WindowedTimeLineTests
	{
		[Fact]
		public void MapsPhaseDisplayAndPixelsOnBothAxes()
		{
			WindowedTimeLine h = new WindowedTimeLine(false, Axis.X);
			h.SetDisplay(0, 200);
			h.PixelLength = 120;
			// Display 0 to 200 over 120 pixels, with the view showing phases 0.25 to 0.75.
			h.SetPhaseView(0.25, 0.75);

			// 0.25 × 200 = 50.
			Assert.Equal(50, h.PhaseToDisplay(0.25), 6);
			Assert.Equal(0.25, h.DisplayToPhase(50), 6);
			// A 10-pixel inset at each end leaves pixels 10 to 110 for the view, so 0.25 maps to
			// 10, 0.75 to 110, and pixel 60 maps to 0.25 + 0.5 × 0.5 = 0.5.
			Assert.Equal(10, h.PhaseToPixel(0.25), 6);
			Assert.Equal(110, h.PhaseToPixel(0.75), 6);
			Assert.Equal(0.5, h.PixelToPhase(60), 6);
			// Outside the insets the phase is clamped to the phase range.
			Assert.Equal(1, h.PixelToPhase(10000), 6);
			// Display 100 is phase 0.5, which maps to pixel 60.
			Assert.Equal(60, h.DisplayToPixel(100), 6);
			Assert.Equal(100, h.PixelToDisplay(60), 6);

			WindowedTimeLine v = new WindowedTimeLine(true, Axis.Y);
			v.PixelLength = 120;
			// With the first argument true the axis runs upward, so phase 0 sits at pixel 110;
			// pixel 85 is (110 − 85) / 100 = 0.25.
			Assert.Equal(110, v.PhaseToPixel(0), 6);
			Assert.Equal(10, v.PhaseToPixel(1), 6);
			Assert.Equal(0.25, v.PixelToPhase(85), 6);

			WindowedTimeLine wide = new WindowedTimeLine(false, Axis.X);
			wide.PixelLength = 120;
			wide.SetPhase(-1, 3);
			wide.SetPhaseView(-1, 3);
			// Over phase −1 to 3, pixel 85 is −1 + 0.75 × 4 = 2, and the clamp now stops at −1.
			Assert.Equal(2, wide.PixelToPhase(85), 6);
			Assert.Equal(-1, wide.PixelToPhase(-10000), 6);
		}

		[Fact]
		public void ChoosesIntervalsThatFitThePixelLength()
		{
			WindowedTimeLine h = new WindowedTimeLine(false, Axis.X);
			h.PixelLength = 100;
			// 80 usable pixels: 13.3 ticks of 6 px and 2 labels of 40 px over a range of 1.
			Assert.Equal(0.1, h.TickInterval, 6);
			Assert.Equal(0.5, h.LabelInterval, 6);

			h.SetDisplay(0, 1000);
			// Scaling the display to 0 to 1000 scales both intervals by 1000.
			Assert.Equal(100, h.TickInterval, 6);
			Assert.Equal(500, h.LabelInterval, 6);
			h.SetPhaseView(0.37, 0.81);
			// The view covers display 370 to 810, which widen to the whole multiples of 100 around
			// them, 300 and 900.
			Assert.Equal(300, h.GetIntervalViewStart(100), 6);
			Assert.Equal(900, h.GetIntervalViewEnd(100), 6);
		}

		[Fact]
		public void ViewSettersRejectRangesOutsideThePhase()
		{
			WindowedTimeLine h = new WindowedTimeLine(false, Axis.X);
			Assert.Throws<ArgumentOutOfRangeException>(() => h.PhaseViewMin = 1.0);
			Assert.Throws<ArgumentOutOfRangeException>(() => h.PhaseViewMax = 1.5);
			Assert.Throws<ArgumentOutOfRangeException>(() => h.SetPhaseView(-0.1, 0.5));
			// An empty range is out of range, while a non-empty range that is too narrow throws
			// InvalidOperationException instead.
			Assert.Throws<ArgumentOutOfRangeException>(() => h.SetPhaseView(0.5, 0.5));
			Assert.Throws<InvalidOperationException>(() => h.SetPhaseView(0.5, 0.500001));
			Assert.Throws<ArgumentOutOfRangeException>(() => h.SetDisplay(2, 1));

			int raised = 0;
			h.RangeChanged += delegate { raised++; };
			h.DisplayMax = 1.0;
			h.DisplayMax = 2.0;
			// Setting DisplayMax to 1.0 raised nothing, since 1.0 is already its value; only the
			// change to 2.0 counts.
			Assert.Equal(1, raised);
		}
	}

	public class TrackTests
	{
		/// <summary>
		/// Takes x, y pairs.
		/// </summary>
		static Track Make(params double[] xy)
		{
			Track t = new Track("t");
			for (int i = 0; i < xy.Length; i += 2)
				t.AddPoint(new FloatTrackPoint(xy[i], xy[i + 1]));
			return t;
		}

		[Fact]
		public void GetYValAtHoldsTheEndsAndBlendsBetweenPoints()
		{
			Track t = Make(0.2, 0.4, 0.6, 0.8);

			Assert.Equal(0.4f, t.GetYValAt(0, 0.1f), 5);
			Assert.Equal(0.4f, t.GetYValAt(0, 0.2f), 5);
			Assert.Equal(0.6f, t.GetYValAt(1, 0.4f), 5);
			Assert.Equal(0.8f, t.GetYValAt(1, 0.6f), 5);
			// Before the first point and after the last point the end values hold; halfway, at x
			// 0.4, the value blends to 0.6.
			Assert.Equal(0.8f, t.GetYValAt(2, 0.9f), 5);
			Assert.Equal(0f, new Track("empty").GetYValAt(0, 0.5f));
		}

		[Fact]
		public void SortPointsOrdersByTimeAndRemovePointFindsThePoint()
		{
			Track t = Make(0.9, 1, 0.1, 2, 0.5, 3);
			// Before sorting, index 2 is the point at x 0.5.
			TrackPoint middle = t.GetPoint(2);

			t.SortPoints();
			Assert.Equal(new[] { 0.1, 0.5, 0.9 }, new[] { t.GetPoint(0).X, t.GetPoint(1).X, t.GetPoint(2).X });

			Assert.True(t.RemovePoint(middle));
			// Removal matches the point instance, so a second attempt finds nothing.
			Assert.False(t.RemovePoint(middle));
			Assert.Equal(2, t.NumPoints());
			Assert.Equal(0.9, t.GetPoint(1).X);
		}
	}

	public class TrackViewModelTests
	{
		[Fact]
		public void ViewModelsFollowGroupsAndTracksAddedLaterAndFindAndDeletePointUsesThem()
		{
			TrackManager tm = TrackManager.Instance;
			tm.TrackGroupCollectionViewModel = new TrackGroupCollectionViewModel();
			TrackGroupCollection tgc = new TrackGroupCollection();
			// The collection is attached before any group or track is added, so the view models
			// must pick up later additions.
			tm.TrackGroupCollectionViewModel.SetTrackGroupCollection(tgc);

			TrackGroup group = new TrackGroup("Effect");
			tgc.Add(group);
			Track red = new Track("Red");
			group.Add(red);
			group.Add(new Track("Green"));
			TrackPoint p = new FloatTrackPoint(0.5, 0.5);
			red.AddPoint(p);

			Assert.Single(tm.TrackGroupCollectionViewModel.TrackGroupViewModels);
			TrackGroupViewModel gvm = tm.TrackGroupCollectionViewModel.TrackGroupViewModels[0];
			Assert.Equal(new[] { "Red", "Green" }, new[] { gvm.TrackViewModels[0].Name, gvm.TrackViewModels[1].Name });

			// The point is found through the view models and removed from its track; a second call
			// finds nothing.
			Assert.True(tm.FindAndDeletePoint(p));
			Assert.Equal(0, red.NumPoints());
			Assert.False(tm.FindAndDeletePoint(p));
		}
	}
}
