using System;
using System.Windows;

namespace LORVIVIO.TrackViewer
{
	/// <summary>
	/// Maps one axis across three spaces: phase, display values and pixels. The phase view sets the
	/// zoomed window, and the end insets leave a margin of EndInsetPixels at each end of the pixel
	/// length.
	/// </summary>
	public class WindowedTimeLine
	{
		/// <summary>
		/// Minimum spacing (in pixels) between time labels
		/// </summary>
		private const double _MinLabelSpacing = 40;

		/// <summary>
		/// Minimum spacing (in pixels) between gridlines
		/// </summary>
		private const double _MinTickSpacing = 6;

		/// <summary>
		/// Specific intervals that labels may be spaced at
		/// </summary>
		static readonly private double[] s_LabelIntervals = new double[]
		{
			0.001,
			0.005,
			0.010,
			0.050,
			0.100,
			0.500,
			1.0,
			2.0,
			5.0,
			10.0,
			20.0,
			50.0,
			100.0,
			200.0,
			500.0,
			1000.0,
			2000.0,
			5000.0,
			10000.0
		};

		/// <summary>
		/// Specific power-of-10 intervals that gridlines may be spaced at
		/// </summary>
		static readonly private double[] s_TickIntervals = new double[]
		{
			0.001,
			0.01,	
			0.1,	
			1.0,	
			10.0,	
			100.0,	
			1000.0,
			10000.0
		};

		/// <summary>
		/// Initializes the WinTimeLine's state
		/// </summary>
		public WindowedTimeLine(bool invertedDisplayRatio, Axis axis)
		{
			// Each of these setters recomputes the label and tick intervals, so every assignment
			// here reruns the interval search against the defaults so far.
			this.PixelLength = 100;

			this.EndInsetPixels = 10;

			// PhaseMin and PhaseMax have protected setters with no checks, so SetPhase is the only
			// public way to change them.
			this.PhaseMin = 0.0;
			this.PhaseMax = 1.0;

			this.DisplayMin = 0.0;
			this.DisplayMax = 1.0;

			// The view is set after the phase range because the PhaseViewMin and PhaseViewMax
			// setters check against PhaseMin and PhaseMax and against each other.
			this.PhaseViewMin = 0.0;
			this.PhaseViewMax = 1.0;

			this.InvertedPixelDisplayRatio = invertedDisplayRatio;
			this.OperationalAxis = axis;
		}


		/// <summary>
		/// Gets a value indicating whether the ratio of the display to the pixel edge should be inverted.
		/// </summary>
		public bool InvertedPixelDisplayRatio { get; protected set; }
		
		/// <summary>
		/// Gets the minimum value of the phase range.
		/// </summary>
		public double PhaseMin { get; protected set; }

		/// <summary>
		/// Gets the maximum value of the phase range.
		/// </summary>
		public double PhaseMax { get; protected set; }	

		public double PixelMin { get { return this.PhaseToPixel( this.PhaseMin ); } }

		public double PixelMax { get { return this.PhaseToPixel( this.PhaseMax ); } }


        /// <summary>
        /// Length of the pixel view
        /// </summary>
        double _PixelLength;
		public double PixelLength
		{
			get
			{
				return this._PixelLength;
			}
			set
			{
				this._PixelLength = value;

				this.UpdateIntervals();
			}
		}

		/// <summary>
		/// Length of area at the end of the pixel view that is "buffer"
		/// </summary>
		double _EndInsetPixels;
		public double EndInsetPixels
		{
			get
			{
				return this._EndInsetPixels;
			}
			set
			{
				this._EndInsetPixels = value;

				this.UpdateIntervals();
			}
		}

		/// <summary>
		/// Minimum value in the display
		/// </summary>
		double _DisplayMin;
		public double DisplayMin
		{
			get
			{
				return this._DisplayMin;
			}
			set
			{
				// The equality guard means writing the current value again raises no RangeChanged
				// event.
				if( this._DisplayMin != value )
				{
					this._DisplayMin = value;

					this.UpdateIntervals();
					// The intervals are updated before the event fires, so handlers that redraw
					// read fresh LabelInterval and TickInterval values.
					this.OnRangeChanged();
				}
			}
		}	

		/// <summary>
		/// Maximum value in the display
		/// </summary>
		double _DisplayMax;
		public double DisplayMax
		{
			get
			{
				return this._DisplayMax;
			}
			set
			{
				if( this._DisplayMax != value )
				{
					this._DisplayMax = value;

					this.UpdateIntervals();
					this.OnRangeChanged();
				}
			}
		}

		/// <summary>
		/// Minimum value of the range being displayed in phase
		/// </summary>
		double _PhaseViewMin;
		public double PhaseViewMin
		{
			get
			{
				return this._PhaseViewMin;
			}
			set
			{
				if( this._PhaseViewMin != value )
				{
					// The new minimum is checked against the current maximum, so widening the view
					// to the right has to set PhaseViewMax first.
					if( value >= this._PhaseViewMax )
					{
						throw new ArgumentOutOfRangeException( "value", "value must be < PhaseViewMax" );
					}
					
					if( value < this.PhaseMin )
					{
						throw new ArgumentOutOfRangeException( "value", "value must be >= PhaseMin" );
					}
					
					this._PhaseViewMin = value;

					this.UpdateIntervals();
				}
			}
		}	

		/// <summary>
		/// Maximum value of the range being displayed in phase
		/// </summary>
		double _PhaseViewMax;
		public double PhaseViewMax
		{
			get
			{
				return this._PhaseViewMax;
			}
			set
			{
				if( this._PhaseViewMax != value )
				{
					// The new maximum is checked against the current minimum, so widening the view
					// to the left has to set PhaseViewMin first.
					if( value <= this._PhaseViewMin )
					{
						throw new ArgumentOutOfRangeException( "value", "value must be > PhaseViewMin" );
					}

					if( value > this.PhaseMax )
					{
						throw new ArgumentOutOfRangeException( "value", "value must be <= PhaseMax" );
					}

					this._PhaseViewMax = value;

					this.UpdateIntervals();
				}
			}
		}


		/// <summary>
		/// PhaseViewRange as a range
		/// </summary>
		public double PhaseViewRange
		{
			get
			{
				return this.PhaseViewMax - this.PhaseViewMin;
			}
		}

		
		/// <summary>
		/// Minimum value of the range being displayed in display space
		/// </summary>
		public double DisplayViewMin
		{
			get
			{
				return this.PhaseToDisplay( this._PhaseViewMin );
			}
			set
			{
				// The bounds are checked in display space before conversion. The phase setter then
				// runs its own checks on the converted value.
				if( value >= this.DisplayViewMax )
				{
					throw new ArgumentOutOfRangeException( "value", "value must be < DisplayViewMax" );
				}
					
				if( value < this.DisplayMin )
				{
					throw new ArgumentOutOfRangeException( "value", "value must be >= DisplayMin" );
				}

				this.PhaseViewMin = this.DisplayToPhase( value );
			}
		}

		/// <summary>
		/// Maximum value of the range being displayed in display space
		/// </summary>
		public double DisplayViewMax
		{
			get
			{
				return this.PhaseToDisplay( this._PhaseViewMax );
			}
			set
			{
				if( value <= this.DisplayViewMin )
				{
					throw new ArgumentOutOfRangeException( "value", "value must be > DisplayViewMin" );
				}

				if( value > this.DisplayMax )
				{
					throw new ArgumentOutOfRangeException( "value", "value must be <= DisplayMax" );
				}

				this.PhaseViewMax = this.DisplayToPhase( value );
			}
		}

		public double DisplayViewRange
		{
			get
			{
				// Math.Abs keeps the range positive even when DisplayMin and DisplayMax map in
				// opposite directions.
				return Math.Abs( this.DisplayViewMax - this.DisplayViewMin );
			}
		}

		/// <summary>
		/// The interval between labels
		/// </summary>
		public double LabelInterval
		{
			get; 
			protected set;
		}

		/// <summary>
		/// The interval between gridlines
		/// </summary>
		public double TickInterval
		{
			get; 
			protected set;
		}


		public Axis OperationalAxis
		{
			get; 
			protected set;
		}

		/// <summary>
		/// Sets the phase range
		/// </summary>
		public void SetPhase( double min, double max )
		{
			if( min >= max )
			{
				throw new ArgumentOutOfRangeException( "min must be < max" );
			}

			// After the min < max check, this also rejects ranges that are positive but narrower
			// than 0.00001.
			if( max - min < 0.00001)
			{
				throw new System.InvalidOperationException( "phase range is really small" );
			}


			this.PhaseMin = min;
			this.PhaseMax = max;

			this.UpdateIntervals();
		}

		public void SetDisplay( double min, double max )
		{
			if( min >= max )
			{
				throw new ArgumentOutOfRangeException( "min must be < max" );
			}

			// Each assignment raises RangeChanged on its own, so listeners can see a new min
			// paired with the old max.
			this.DisplayMin = min;
			this.DisplayMax = max;

			this.UpdateIntervals();
		}

		public void SetPhaseView( double min, double max )
		{
			if( min < this.PhaseMin )
			{
				throw new ArgumentOutOfRangeException( "min", "min must be < PhaseMin" );
			}

			if( max > this.PhaseMax )
			{
				throw new ArgumentOutOfRangeException( "max", "max must be > PhaseMax" );
			}

			if( min >= max )
			{
				throw new ArgumentOutOfRangeException( "min must be < max" );
			}

			if( max - min < 0.00001)
			{
				throw new System.InvalidOperationException( "phase view range is really small" );
			}

			// The backing fields are written directly so that moving both ends at once can't trip
			// the one-sided checks in the property setters. This path raises no RangeChanged.
			this._PhaseViewMin = min;
			this._PhaseViewMax = max;

			this.UpdateIntervals();
		}

		public void SetDisplayView( double min, double max )
		{
			if( min < this.DisplayMin )
			{
				throw new ArgumentOutOfRangeException( "min", "min must be < DisplayMin" );
			}
			
			if( max > this.DisplayMax )
			{
				throw new ArgumentOutOfRangeException( "max", "max must be > DisplayMax" );
			}


			if( min >= max )
			{
				throw new ArgumentOutOfRangeException( "min must be < max" );
			}

			// The converted ends are clamped into the phase range to absorb rounding in
			// DisplayToPhase. Neither end is checked against the minimum width that SetPhaseView
			// enforces.
			this._PhaseViewMin = Math.Max( this.DisplayToPhase( min ), this.PhaseMin );
			this._PhaseViewMax = Math.Min( this.DisplayToPhase( max ), this.PhaseMax );

			this.UpdateIntervals();
		}

		/// <summary>
		/// Converts a phase into a display measurement
		/// </summary>
		public double PhaseToDisplay( double t )
		{
			return rage.math.RampValueUnclamped( t, this.PhaseMin, this.PhaseMax, this.DisplayMin, this.DisplayMax );
		}

		/// <summary>
		/// Converts a display measurement into a phase
		/// </summary>
		public double DisplayToPhase( double t )
		{
			return rage.math.RampValueUnclamped( t, this.DisplayMin, this.DisplayMax, this.PhaseMin, this.PhaseMax );
		}


		/// <summary>
		/// Converts a phase into a pixel measurement
		/// </summary>
		public double PhaseToPixel( double t)
        {
			
			// When inverted, the view minimum maps to the far end, PixelLength minus
			// EndInsetPixels. This suits a vertical axis where y grows downward.
			if (this.InvertedPixelDisplayRatio) return rage.math.RampValueUnclamped(t, this.PhaseViewMin, this.PhaseViewMax, this.PixelLength - this.EndInsetPixels, this.EndInsetPixels);
			return rage.math.RampValueUnclamped(t, this.PhaseViewMin, this.PhaseViewMax, this.EndInsetPixels, this.PixelLength - this.EndInsetPixels);
		}

		/// <summary>
		/// For linking track axis to x/y planes 
		/// </summary>
		public double PhaseToAbsPixel( double t)
		{
			// This gives pixels per phase unit at the current zoom. For example, a length of 100
			// with a view range of 0.25 gives 400, so the whole phase range of 1 spans 400 pixels
			// with no inset.
			double pixel_relevant = this.PixelLength / (this.PhaseViewRange);
            return rage.math.RampValueUnclamped(t, this.PhaseMin, this.PhaseMax, 0, (this.PhaseMax - this.PhaseMin) * pixel_relevant);
		}

		/// <summary>
		/// Converts a pixel measurement into a phase
		/// </summary>
		public double PixelToPhase( double t )
		{
			double phase = 0.0;

			if( this.InvertedPixelDisplayRatio )
			{
				phase = rage.math.RampValueUnclamped( t, this.PixelLength - this.EndInsetPixels, this.EndInsetPixels, this.PhaseViewMin, this.PhaseViewMax );
			}
			else
			{
				phase = rage.math.RampValueUnclamped( t, this.EndInsetPixels, this.PixelLength - this.EndInsetPixels, this.PhaseViewMin, this.PhaseViewMax );
			}

			// The result is clamped to PhaseMin..PhaseMax, so pixels outside the insets land on
			// the nearest end.
			if( phase > this.PhaseMax ) phase = this.PhaseMax;
			else if( phase < this.PhaseMin ) phase = this.PhaseMin;

			return phase;
		}

		/// <summary>
		/// For linking track axis to x/y planes 
		/// </summary>
		public double AbsPixelToPhase(double t)
		{
			double pixel_relevant = this.PixelLength / (this.PhaseViewRange);

            return rage.math.RampValueUnclamped(t, 0, (this.PhaseMax - this.PhaseMin) * pixel_relevant, this.PhaseMin, this.PhaseMax);

		}

		public double DisplayToPixel( double t )
		{
			if( this.InvertedPixelDisplayRatio )
			{
				return rage.math.RampValueUnclamped( t, this.DisplayViewMin, this.DisplayViewMax, this.PixelLength - this.EndInsetPixels, this.EndInsetPixels );
			}
			else
			{
				return rage.math.RampValueUnclamped( t, this.DisplayViewMin, this.DisplayViewMax, this.EndInsetPixels, this.PixelLength - this.EndInsetPixels );
			}
		}

		public double PixelToDisplay( double t )
		{
			if( this.InvertedPixelDisplayRatio )
			{
				return rage.math.RampValueUnclamped( t, this.PixelLength - this.EndInsetPixels, this.EndInsetPixels, this.DisplayViewMin, this.DisplayViewMax );
			}
			else
			{
				return rage.math.RampValueUnclamped( t, this.EndInsetPixels, this.PixelLength - this.EndInsetPixels, this.DisplayViewMin, this.DisplayViewMax );
			}
		}

		/// <summary>
		/// Gets the starting point 
		/// </summary>
		public double GetIntervalViewStart( double interval )
		{
			// Snaps down to a multiple of the interval so the first line falls at or before the
			// view edge. For example, 0.37 with an interval of 0.1 gives 0.3.
			return Math.Floor( this.DisplayViewMin / interval ) * interval;
		}

		public double GetIntervalViewEnd( double interval )
		{
			return Math.Ceiling( this.DisplayViewMax / interval ) * interval;
		}


		/// <summary>
		/// Returns the first entry of the ascending table whose step fits into the usable pixel
		/// length divided by the spacing. If none fits, it returns the whole view range, giving a
		/// single step.
		/// </summary>
		private double FindInterval( double[] intervalTable, double spacing )
		{
			double range = this.DisplayViewRange;
			// For example, a length of 100 with insets of 10 and a spacing of 6 gives 13.3
			// possible ticks, so a view range of 1.0 picks a tick interval of 0.1.
			double count = ( this.PixelLength - ( 2.0 * this.EndInsetPixels ) ) / spacing;

			// At least one step is allowed, so a very short or negative usable length still
			// chooses the largest entry that covers the range.
			if( count < 1.0 )
			{
				count = 1.0;
			}

			foreach( double interval in intervalTable )
			{
				if( ( range / interval ) <= count )
				{
					return interval;
				}
			}

			return range;
		}

		private void UpdateIntervals()
		{
			this.LabelInterval = this.FindInterval( s_LabelIntervals, _MinLabelSpacing );
			this.TickInterval = this.FindInterval( s_TickIntervals, _MinTickSpacing );
		}

		public event EventHandler RangeChanged;

		public void OnRangeChanged()
		{
			if( this.RangeChanged != null )
			{
				this.RangeChanged( this, EventArgs.Empty );
			}
		}
	}
}
