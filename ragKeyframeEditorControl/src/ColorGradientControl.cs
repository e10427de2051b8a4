/*
 * Implements a Windows Forms control for editing a color gradient over a time range held in
 * m_XRange, with color pegs below the workspace strip and alpha pegs above it. Each peg after the
 * first can own a smaller midpoint peg that sets where the halfway color between it and its
 * previous peg falls. Edits run one pipeline: clamp and place pegs, sort each list by time to
 * rebuild previous-peg links, reposition midpoints, merge color and alpha keys into
 * m_PegDataArray, prune it into m_KeyframeData in RGB mode, then paint an offscreen bitmap and
 * copy it onto the workspace. BuildFromData runs the other way, turning a flat keyframe list back
 * into pegs and midpoints, and the control raises events for selection, color, location and range
 * changes.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Collections.Generic;
using Sano.PersonalProjects.ColorPicker.Controls;

using Keyframe=ragKeyframeEditorControl.ColorGradientControl.Keyframe;

namespace ragKeyframeEditorControl
{
	public class ColorGradientControl : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Mutable pair of floats; m_XRange uses x as the range minimum and y as the maximum.
		/// </summary>
		public class Vector2
		{
			public float x;
			public float y;

			public Vector2()
			{
				x = y = 0;
			}

			public Vector2(float xx, float yy)
			{
				x = xx;
				y = yy;
			}

			public void Set(float xx, float yy)
			{
				x = xx;
				y = yy;
			}
		}
		/// <summary>
		/// Time range the pegs live in, 0 to 1 by default. GetRange and OnRangeChanged hand out
		/// this same instance, so writing to it from outside changes the range without invalidating
		/// or repositioning anything.
		/// </summary>
		private Vector2 m_XRange = new Vector2(0, 1.0f);

		/// <summary>
		/// Four floats reused for two layouts: RGBA with every channel in 0..1, and HSB as produced
		/// by RGBToHSB, with hue in degrees, saturation and brightness as 0..100 and w holding
		/// alpha.
		/// </summary>
		public class Vector4
		{
			public float x;
			public float y;
			public float z;
			public float w;

			public Vector4()
			{
				x = y = z = w = 0;
			}

			public Vector4(float xx, float yy, float zz, float  ww)
			{
				x = xx;
				y = yy;
				z = zz;
				w = ww;
			}

			public Vector4(Vector4 v)
			{
				Set(v.x, v.y, v.z, v.w);
			}

			public void Set(float xx, float yy, float zz, float  ww)
			{
				x = xx;
				y = yy;
				z = zz;
				w = ww;
			}
		}

		/// <summary>
		/// Recursion depth for the axis labels; depth n draws 2^n - 1 intermediate labels between
		/// the two end labels, so the default 3 gives 7.
		/// </summary>
		private int m_Granularity = 3;

		/// <summary>
		/// One point of the gradient. RGB and HSB are stored side by side and are not synchronized
		/// here; callers that change one must recompute the other, as OnColorChanged does with
		/// RGBToHSB.
		/// </summary>
		public class Keyframe
		{
			public Vector4 m_ColorRGB;
			public Vector4 m_ColorHSB;
			public float m_Time;

			public Keyframe() 
			{
				m_ColorRGB = new Vector4();
				m_ColorHSB = new Vector4();
				m_Time = 0;
			}
			public Keyframe(float t, Vector4 colorrgb, Vector4 colorhsb) 
			{
				m_Time = t;
				m_ColorRGB = new Vector4(colorrgb);
				m_ColorHSB = new Vector4(colorhsb);
			}
			/// <summary>
			/// Deep copy: Set allocates fresh vectors, so the copy shares no Vector4 with the
			/// source.
			/// </summary>
			public Keyframe(Keyframe d) 
			{
				Set(d.m_Time, d.m_ColorRGB, d.m_ColorHSB);
			}
			/// <summary>
			/// Copies the given vectors instead of storing them, so later edits to crgb or chsb do
			/// not reach this keyframe.
			/// </summary>
			public void Set(float t, Vector4 crgb, Vector4 chsb) 
			{
				m_Time = t;
				m_ColorRGB = new Vector4(crgb);
				m_ColorHSB = new Vector4(chsb);
			}
			/// <summary>
			/// Compares only r, g and b with a tolerance of 0.001 per channel; alpha is ignored.
			/// </summary>
			public bool RGBIsEqualTo(Vector4 rgb)
			{
				float rd = System.Math.Abs(m_ColorRGB.x - rgb.x);			
				float gd = System.Math.Abs(m_ColorRGB.y - rgb.y);			
				float bd = System.Math.Abs(m_ColorRGB.z - rgb.z);			

				if (rd < 0.001f && gd < 0.001f && bd < 0.001f)
					return true;
				return false;
			}
			public bool AIsEqualTo(float alpha)
			{
				float ad = System.Math.Abs(m_ColorRGB.w - alpha);			

				if (ad < 0.001f)
					return true;
				return false;
			}


			/// <summary>
			/// Tests whether this keyframe's color equals the plain average of A and B, ignoring
			/// time: with A.r = 0.2 and B.r = 0.6 it needs r near 0.4. BuildFromData uses this to
			/// recognise a midpoint peg's keyframe.
			/// </summary>
			public bool RGBIsMidpointOf(Keyframe A, Keyframe B)
			{
				float rm = A.m_ColorRGB.x + (B.m_ColorRGB.x - A.m_ColorRGB.x) * 0.5f;
				float gm = A.m_ColorRGB.y + (B.m_ColorRGB.y - A.m_ColorRGB.y) * 0.5f;
				float bm = A.m_ColorRGB.z + (B.m_ColorRGB.z - A.m_ColorRGB.z) * 0.5f;

				return RGBIsEqualTo(new Vector4(rm, gm, bm, 0));
			}
			public bool AIsMidpointOf(Keyframe A, Keyframe B)
			{
				float am = A.m_ColorRGB.w + (B.m_ColorRGB.w - A.m_ColorRGB.w) * 0.5f;
				return AIsEqualTo(am);
			}
			/// <summary>
			/// Tighter check than RGBIsEqualTo (0.0001 per channel) and includes alpha;
			/// OptimizeData relies on it to decide which keyframes can be dropped.
			/// </summary>
			public bool RGBAIsEqualTo(Vector4 rgba)
			{
				float rd = System.Math.Abs(m_ColorRGB.x - rgba.x);			
				float gd = System.Math.Abs(m_ColorRGB.y - rgba.y);			
				float bd = System.Math.Abs(m_ColorRGB.z - rgba.z);			
				float ad = System.Math.Abs(m_ColorRGB.w - rgba.w);			

				if (rd < 0.0001f && 
					gd < 0.0001f && 
					bd < 0.0001f && 
					ad < 0.0001f)
					return true;
				return false;
			}
			public bool RGBAIsMidpointOf(Keyframe A, Keyframe B)
			{
				float rm = A.m_ColorRGB.x + (B.m_ColorRGB.x - A.m_ColorRGB.x) * 0.5f;
				float gm = A.m_ColorRGB.y + (B.m_ColorRGB.y - A.m_ColorRGB.y) * 0.5f;
				float bm = A.m_ColorRGB.z + (B.m_ColorRGB.z - A.m_ColorRGB.z) * 0.5f;
				float am = A.m_ColorRGB.w + (B.m_ColorRGB.w - A.m_ColorRGB.w) * 0.5f;

				return RGBAIsEqualTo(new Vector4(rm, gm, bm, am));
			}
			/// <summary>
			/// True when this keyframe is not on the straight line between A and B at its own time.
			/// With A at t=0 r=0 and B at t=1 r=1, a keyframe at t=0.5 with r=0.5 is not important
			/// and can be dropped.
			/// </summary>
			public bool RGBAIsImportant(Keyframe A, Keyframe B)
			{
				Keyframe rgba = ColorLerp(m_Time, A, B);
				return (!RGBAIsEqualTo(rgba.m_ColorRGB));
			}

			/// <summary>
			/// Alpha-only version with a 0.001 tolerance, used by BuildFromData to pick which
			/// keyframes become alpha pegs.
			/// </summary>
			public bool AIsImportant(Keyframe A, Keyframe B)
			{
				Keyframe a = ColorLerp(m_Time, A, B);
				if (System.Math.Abs(m_ColorRGB.w - a.m_ColorRGB.w) < 0.001)
					return false;
				
				return true;
			}
			/// <summary>
			/// Color-only version, used by BuildFromData to pick which keyframes become color pegs.
			/// </summary>
			public bool RGBIsImportant(Keyframe A, Keyframe B)
			{
				Keyframe rgb = ColorLerp(m_Time, A, B);

				if (RGBIsEqualTo(rgb.m_ColorRGB))
					return false;

				return true;
			}
			/// <summary>
			/// Linear interpolation written with differences taken as A minus B; the two negative
			/// signs cancel. Example: A at t=0 with r=0 and B at t=1 with r=1, time 0.25: d=-1,
			/// m=-0.25, dr=-1, r=0.25. Times outside A..B extrapolate without clamping, hue is
			/// blended as a plain number of degrees with no wrap, and equal times return A itself
			/// rather than a copy.
			/// </summary>
			public static Keyframe ColorLerp(float time, Keyframe A, Keyframe B)
			{
				float d = A.m_Time - B.m_Time;
				if (d == 0) 
					return A;

				float dr = A.m_ColorRGB.x - B.m_ColorRGB.x;
				float dg = A.m_ColorRGB.y - B.m_ColorRGB.y;
				float db = A.m_ColorRGB.z - B.m_ColorRGB.z;
				float da = A.m_ColorRGB.w - B.m_ColorRGB.w;
				float dh = A.m_ColorHSB.x - B.m_ColorHSB.x;
				float ds = A.m_ColorHSB.y - B.m_ColorHSB.y;
				float dv = A.m_ColorHSB.z - B.m_ColorHSB.z;

				float m = (time - A.m_Time) / d;

				float r = m * dr + A.m_ColorRGB.x;
				float g = m * dg + A.m_ColorRGB.y;
				float b = m * db + A.m_ColorRGB.z;
				float h = m * dh + A.m_ColorHSB.x;
				float s = m * ds + A.m_ColorHSB.y;
				float v = m * dv + A.m_ColorHSB.z;
				float a = m * da + A.m_ColorRGB.w;

				// The interpolated alpha goes into the w of both vectors so RGB and HSB carry the
				// same alpha.
				Keyframe k = new Keyframe(time, 
					new Vector4(r, g, b, a), 
					new Vector4(h, s, v, a));

				return k;
			}
		}

		/// <summary>
		/// Visual handle for one key: a small colored panel on the parent control, an optional
		/// triangle icon panel, and flags for kind and state. m_MidLocation is the midpoint's
		/// fraction of the span to the previous peg, and m_MouseScalar turns horizontal pixels into
		/// that fraction.
		/// </summary>
		public class KeyPeg
		{
			public Keyframe m_KeyData;
			public Control m_Parent;
			public Panel m_Panel;
			public Panel m_SelIcon;

			public bool m_IsAlphaKey;
			public bool m_IsMidKey;
			public bool m_IsLocked;
			public bool m_IsVisible;

			public float m_MidLocation;
			public float m_MouseScalar;

			public KeyPeg m_MidPoint;
			public KeyPeg m_PrevKeyPeg;

			public KeyPeg(Control parent, bool createicon)
			{
				Create(parent, createicon);
			}

			public KeyPeg(Control parent)
			{
				Create(parent, false);
			}

			/// <summary>
			/// With a null parent this returns early and leaves every field unset. The panel's Tag
			/// points back at the peg so mouse handlers can recover it from the sender. Layout is
			/// suspended while the icon and the panel are added, and both are brought in front of
			/// the scrub panels.
			/// </summary>
			public void Create(Control parent, bool createIcon)
			{
				if (parent == null) 
					return;

				m_KeyData = new Keyframe();

				m_Parent = parent;

				m_Panel = new Panel();
				m_Panel.Tag = this;
				m_Panel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
				m_Panel.Width = 11;
				m_Panel.Height = 11;

				m_Parent.SuspendLayout();
				if (createIcon)
				{
					m_SelIcon = new Panel();
					m_SelIcon.Tag = this;
					m_SelIcon.BorderStyle = System.Windows.Forms.BorderStyle.None;
					m_SelIcon.Width = m_sSelPegWidth;
					m_SelIcon.Height = m_sSelPegHeight;

					m_Parent.Controls.Add(m_SelIcon);
					m_SelIcon.BringToFront();
				}
				m_Parent.Controls.Add(m_Panel);
				m_Panel.BringToFront();
				m_Parent.ResumeLayout();

				m_IsLocked = false;
				m_IsVisible = true;

				m_IsMidKey = false;
				m_MidLocation = 0.5f;
				m_MouseScalar = 1.0f;
				m_MidPoint = null;
				m_PrevKeyPeg = null;
			}

			/// <summary>
			/// Sets both the panel and the flag, because UpdatePeg later copies m_IsVisible back
			/// onto the panel and would otherwise undo a direct Visible change.
			/// </summary>
			public void SetVisible(bool v)
			{
				m_Panel.Visible = v;
				m_IsVisible = v;
			}
		}

		public Panel PanelWorkspace;
		public Panel PanelAlphaScrub;
		public Panel PanelColorScrub;
		public Label Label_FontA;
		public Label Label_FontB;

		/// <summary>
		/// In HSB mode pegs and the gradient are drawn from the HSB vectors, and MergeKeyframes
		/// skips OptimizeData, so m_KeyframeData keeps the contents of its last RGB-mode rebuild.
		/// </summary>
		private bool m_HSBMode = false;
		private bool m_MinMaxMode = false;

		/// <summary>
		/// Changing this reruns the whole refresh, which hides or shows the alpha scrub strip and
		/// every alpha peg.
		/// </summary>
		[Description("Allow Alpha Editing")]
		[Category("Behavior")]
		public bool AllowEditAlpha
		{
			get 
			{ 
				return m_AllowEditAlpha; 
			}
			set 
			{ 
				m_AllowEditAlpha = value; 
				UpdateColorControl(); 
			}
		}
		[Description("Allow Color Editing")]
		[Category("Behavior")]
		public bool AllowEditColor
		{
			get 
			{
				return m_AllowEditColor; 
			}
			set 
			{ 
				m_AllowEditColor = value; 
				UpdateColorControl(); 
			}
		}
		/// <summary>
		/// Turning the permission off while HSB mode is active leaves HSB mode first, so the
		/// control never stays in a mode it no longer allows.
		/// </summary>
		[Description("Allow HSB Mode")]
		[Category("Behavior")]
		public bool AllowHSBMode
		{
			get 
			{ 
				return m_AllowHSBMode; 
			}
			set 
			{ 
				m_AllowHSBMode = value;
				if (!value && m_HSBMode)
					SetHSBMode(false);
				UpdateColorControl(); 
			}
		}
		/// <summary>
		/// Only repaints; labels are drawn during the control's Paint event.
		/// </summary>
		[Description("Show Labels")]
		[Category("Appearance")]
		public bool ShowLables
		{
			get { return m_ShowLabels; }
			set { m_ShowLabels = value; this.Invalidate(); }
		}

		/// <summary>
		/// Both range properties go through SetRange, which refreshes and raises OnRangeChanged
		/// only when a bound actually changes.
		/// </summary>
		[Description("Minimum range of the control")]
		[Category("Data")]
		public float MinRange
		{
			get
			{
				return GetRange().x;
			}
			set
			{
				SetRange(value, GetRange().y);
			}
		}
		[Description("Maximum range of the control")]
		[Category("Data")]
		public float MaxRange
		{
			get
			{
				return GetRange().y;
			}
			set
			{
				SetRange(GetRange().x, value);
			}
		}
		[Description("Label Resolution")]
		[Category("Data")]
		public int LabelRes
		{
			get
			{
				return GetLabelResolution();
			}
			set
			{
				SetLabelResolution(value);
			}
		}

		/// <summary>
		/// Acts only on a real change. A request to enter HSB mode is ignored while AllowHSBMode is
		/// false.
		/// </summary>
		public void SetHSBMode(bool m)
		{
			if (m_HSBMode && !m)
			{
				m_HSBMode = false;
				UpdateColorControl();
			}
			else if (!m_HSBMode && m)
			{
				if (m_AllowHSBMode)
				{
					m_HSBMode = true;
					UpdateColorControl();
				}
			}
		}

		/// <summary>
		/// Min/max mode takes precedence over both RGB and HSB drawing in CreateGradient.
		/// </summary>
		public void SetMinMaxMode(bool m)
		{
			if (m_MinMaxMode && !m)
			{
				m_MinMaxMode = false;
				UpdateColorControl();
			}
			else if (!m_MinMaxMode && m)
			{
				m_MinMaxMode = true;
				UpdateColorControl();
			}
		}
#region PEG_STORE

		/// <summary>
		/// Size in pixels of the triangle icon panels and of the bitmaps drawn into them.
		/// </summary>
		private static int m_sSelPegWidth = 10;
		private static int m_sSelPegHeight = 6;

		/// <summary>
		/// Screen position of the last processed mouse event; KeyPeg_MouseMove moves it forward on
		/// each event, so each move handles only the change since the previous one.
		/// </summary>
		public Point m_MouseDownAnchor;
		/// <summary>
		/// Anchor minus current position, so a positive X means the mouse moved left.
		/// </summary>
		public Point m_MouseMoveDelta;

		/// <summary>
		/// Offscreen buffer sized once from the workspace panel in the constructor; CreateGradient
		/// draws into it and then copies it to the screen.
		/// </summary>
		private Bitmap m_OffScreenBmp;
		private Graphics m_OffScreenDC;

		private Bitmap m_CPegSelectedBmp;
		private Bitmap m_CPegUnSelectedBmp;

		private Bitmap m_APegSelectedBmp;
		private Bitmap m_APegUnSelectedBmp;

		/// <summary>
		/// Color pegs, kept in time order by SortPegColorArray, which also rebuilds their
		/// m_PrevKeyPeg links.
		/// </summary>
		private List<KeyPeg> m_PegColorArray = new List<KeyPeg>();
		/// <summary>
		/// Copies of the first three color keys AddColorKey creates; CreateGradientMinMax samples
		/// it for the bottom color of each column.
		/// </summary>
		private List<Keyframe> m_PegColorMaxTestArray = new List<Keyframe>();
		private List<KeyPeg> m_PegAlphaArray = new List<KeyPeg>();

		/// <summary>
		/// Merged keyframes from both peg lists and their midpoints, rebuilt by MergeKeyframes and
		/// sorted by time.
		/// </summary>
		private List<Keyframe> m_PegDataArray = new List<Keyframe>();

		/// <summary>
		/// Current selection; entry 0 is the peg reported through OnSelectedPeg.
		/// </summary>
		private List<KeyPeg> m_SelPegArray = new List<KeyPeg>();

		public class ColorGradientEventArgs
		{
			private KeyPeg m_Peg;

			public KeyPeg CurPeg { get { return m_Peg; } }

			internal ColorGradientEventArgs(KeyPeg peg)
			{
				m_Peg = peg;
			}
		}
		public class ColorGradientRangeEventArgs
		{
			private Vector2 m_Range;

			public Vector2 NewRange { get { return m_Range; } }

			internal ColorGradientRangeEventArgs(Vector2 range)
			{
				m_Range = range;
			}
		}

		public delegate void ColorGradientEventHandler(object sender, ColorGradientEventArgs e);
		public delegate void ColorGradientRangeEventHandler(object sender, ColorGradientRangeEventArgs e);

		public event ColorGradientEventHandler OnSelectedPeg;
		public event ColorGradientEventHandler OnPegColorChanged;
		public event ColorGradientEventHandler OnPegLocationChanged;
		public event ColorGradientRangeEventHandler OnRangeChanged;

		/// <summary>
		/// Deletes every peg and refreshes the display.
		/// </summary>
		public void ClearKeyframes()
		{
			ClearKeyframes(true);
		}

		/// <summary>
		/// Walks each list backwards because DelKey removes the peg from the list being walked.
		/// Passing false skips the refresh, which BuildFromData uses while the lists are briefly
		/// empty.
		/// </summary>
		public void ClearKeyframes(bool update)
		{
			for (int i = m_PegColorArray.Count - 1; i >= 0; --i)
			{
				KeyPeg peg = m_PegColorArray[i];
				DelKey(peg);
			}
			for (int i = m_PegAlphaArray.Count - 1; i >= 0; --i)
			{
				KeyPeg peg = m_PegAlphaArray[i];
				DelKey(peg);
			}

			m_PegColorArray.Clear();
			m_PegAlphaArray.Clear();
			m_PegDataArray.Clear();

			if (update)
				UpdateColorControl();
		}

		public Vector2 GetRange()
		{
			return m_XRange;
		}

		/// <summary>
		/// No-op when both bounds are unchanged. The event argument wraps m_XRange itself, not a
		/// copy.
		/// </summary>
		public void SetRange(float min, float max)
		{
			if (m_XRange.x != min || m_XRange.y != max)
			{
				m_XRange.Set(min, max);

				this.Invalidate();
				UpdateColorControl();

				if (OnRangeChanged != null)
					OnRangeChanged(this, new ColorGradientRangeEventArgs(m_XRange));
			}
		}

		public int GetLabelResolution()
		{
			return m_Granularity;
		}

		/// <summary>
		/// Only repaints when the value changes, since labels are drawn in Paint.
		/// </summary>
		public void SetLabelResolution(int rez)
		{
			if (m_Granularity != rez)
			{
				m_Granularity = rez;
				this.Invalidate();
			}
		}

		/// <summary>
		/// Full refresh in the order the later steps depend on: clamp and place each peg, sort so
		/// previous-peg links are correct, place midpoints from those links, merge keyframes, then
		/// paint. Sending the scrub strips to the back keeps pegs clickable above them.
		/// </summary>
		public void UpdateColorControl()
		{
			PanelColorScrub.Visible = m_AllowEditColor;
			PanelAlphaScrub.Visible = m_AllowEditAlpha;

			PanelColorScrub.SendToBack();
			PanelAlphaScrub.SendToBack();

			foreach (KeyPeg peg in m_PegAlphaArray)
				UpdatePeg(peg);

			foreach (KeyPeg peg in m_PegColorArray)
				UpdatePeg(peg);

			SortPegColorArray();
			SortPegAlphaArray();

			UpdateMidPoints(m_PegColorArray);
			UpdateMidPoints(m_PegAlphaArray);

			MergeKeyframes();

			CreateGradient();
		}

		/// <summary>
		/// Refresh after outside code edits one peg's data. Midpoint visibility is recomputed only
		/// for ordinary pegs, so dragging a midpoint does not hide it.
		/// </summary>
		public void UpdatePegData(KeyPeg peg)
		{
			if (peg == null) return;

			UpdatePeg(peg);

			SortPegColorArray();
			SortPegAlphaArray();

			UpdateMidPoints(m_PegColorArray);
			UpdateMidPoints(m_PegAlphaArray);

			if (!peg.m_IsMidKey)
				ShowMidpoints();

			MergeKeyframes();

			CreateGradient();
		}
		#endregion

		/// <summary>
		/// Needs at least one value, since values[0] is read first; comparing that value with
		/// itself in the loop changes nothing.
		/// </summary>
		internal static double GetMinimumValue(params double[] values)   
		{
			double minValue = values[0];   
			if (values.Length >= 2) 
			{
				foreach (double val in values)      
				{         
					minValue = Math.Min(minValue, val);      
				}   
			}   
			return minValue;
		}

		internal static double GetMaximumValue(params double[] values)
		{
			double maxValue = values[0];   
			if (values.Length >= 2)
			{
				foreach (double val in values)      
				{         
					maxValue = Math.Max(maxValue, val);      
				}   
			}
			return maxValue;
		}

		/// <summary>
		/// Takes channels in 0..1 and returns hue in degrees with saturation and brightness as
		/// percentages, each rounded to a whole number, with alpha passed through. Example: (1,
		/// 0.5, 0) gives max 1, min 0, diff 1, so s=100, h=0.5 sextant = 30°, b=100, result (30,
		/// 100, 100). The rounding means converting back to RGB need not reproduce the input
		/// exactly.
		/// </summary>
		public static Vector4 RGBToHSB(Vector4 rgb)
		{
			double bDiff;
			double maxInd;
			double minInd;
			double rDist;
			double gDist;
			double bDist;

			double h;
			double s;
			double b;

			rDist = rgb.x;
			gDist = rgb.y;
			bDist = rgb.z;

			minInd = GetMinimumValue(rDist, gDist, bDist);
			maxInd = GetMaximumValue(rDist, gDist, bDist);

			bDiff = maxInd - minInd;

			h = 0.0;
			s = 0.0;

			// Set brightness
			b = maxInd * 100;

			// Bail out early if our colors are blank
			if ((maxInd == 0) || (bDiff == 0))
			{
				// H and S do not matter
				h = 0.0;
				s = 0.0;
			}
			else
			{
				// Here the general formula diff/max*100 also gives 100, because diff equals max
				// when min is 0.
				if(minInd==0)
				{
					// Special case, handle min 0
					s = 100.00;
				}
				else
				{
					s = (bDiff / maxInd) * 100.0;
				}

				// Calculate HUE
				if (rDist == maxInd)
				{
					// When red is largest the sextant value lies in -1..1; a negative result
					// becomes 300°..360° after the degree step below.
					h = (gDist - bDist) / bDiff;
				}
				else if (gDist == maxInd)
				{
					h = 2 + ((bDist - rDist) / bDiff);
				}
				else if (bDist == maxInd)
				{
					h = 4 + ((rDist - gDist) / bDiff);
				}
			}

			// Calculate Degrees
			h = h * 60;
 
			// Handled negative angles
			if (h < 0)
			{
				h += 360;
			}

			// Hue, saturation and brightness are rounded to whole units before returning.
			return new Vector4((float)Math.Round(h), (float)Math.Round(s), (float)Math.Round(b), rgb.w);
		}

		/// <summary>
		/// Inverse of RGBToHSB: hue in degrees, saturation and brightness as percentages, output
		/// channels in 0..1, alpha passed through. Example: (30, 100, 100) gives d=0.5, sextant 0,
		/// p3=0.5, p0=0, p2=0.5, so r=1, g=0.5, b=0. Any hue whose sextant index falls outside
		/// 0..5, such as exactly 360, goes to the default branch and leaves the color black.
		/// </summary>
		public static Vector4 HSBToRGB(Vector4 hsb)
		{
			double r;
			double g;
			double b;
			double h;
			double s;
			double v;

			r = 0.0;
			g = 0.0;
			b = 0.0;

			h = hsb.x;
			s = hsb.y / 100;
			v = hsb.z / 100;

			// Special condition, Saturation is 0.
			if (s == 0) 
			{
				r = v;
				g = v;
				b = v;
			}
			else 
			{
				// Create HUE index
				double d = h / 60.0;
				// Sextant index: 0 for hues 0..59.x, 1 for 60..119.x, and so on.
				int iC = (int)Math.Floor(d);

				// Create floating point portion.
				double p3 = d - iC;

				// Pre-Calulate values
				double p0 = v * (1 - s);
				double p1 = v * (1 - (s * p3));
				double p2 = v * (1 - (s * (1 - p3)));
 
				switch (iC) 
				{
					case 0:
						r = v;
						g = p2;
						b = p0;
						break;
					case 1:
						r = p1;
						g = v;
						b = p0;
						break;
					case 2:
						r = p0;
						g = v;
						b = p2;
						break;
					case 3:
						r = p0;
						g = p1;
						b = v;
						break;
					case 4:
						r = p2;
						g = p0;
						b = v;
						break;
					case 5:
						r = v;
						g = p0;
						b = p1;
						break;
					default:
						break;
				}
			}

			return new Vector4((float)r, (float)g, (float)b, hsb.w);
		}

		/// <summary>
		/// Returns the live list that OptimizeData clears and refills on every RGB-mode merge, not
		/// a snapshot.
		/// </summary>
		public List<Keyframe> GetKeyframeData()
		{
			return m_KeyframeData;
		}

#region NON-API
		/// <summary>
		/// Clamps the key's time into the range and a midpoint's fraction into 0.01..0.99, then
		/// maps time to pixels. Example: range 0..1, workspace width 520 at left 16, time 0.5 → 260
		/// + 16 = 276, and an 11-pixel panel gets left 271 so it is centred there. Alpha pegs show
		/// their alpha as a grey level and color pegs show their color.
		/// </summary>
		private void UpdatePeg(KeyPeg peg)
		{
			if (peg.m_KeyData.m_Time < m_XRange.x)
				peg.m_KeyData.m_Time = m_XRange.x;
			if (peg.m_KeyData.m_Time > m_XRange.y)
				peg.m_KeyData.m_Time = m_XRange.y;

			if (peg.m_IsMidKey)
			{
				if (peg.m_MidLocation < 0.01f)
					peg.m_MidLocation = 0.01f;
				if (peg.m_MidLocation > 0.99f)
					peg.m_MidLocation = 0.99f;
			}

			int l = (int)(((peg.m_KeyData.m_Time - m_XRange.x) / (m_XRange.y - m_XRange.x)) * (float)PanelWorkspace.Width);
			l += PanelWorkspace.Left;
			peg.m_Panel.Left = l - (peg.m_Panel.Width / 2);

			int A = (int)System.Math.Round((peg.m_KeyData.m_ColorRGB.w * 255f), MidpointRounding.AwayFromZero);
			int R = (int)System.Math.Round((peg.m_KeyData.m_ColorRGB.x * 255f), MidpointRounding.AwayFromZero);
			int G = (int)System.Math.Round((peg.m_KeyData.m_ColorRGB.y * 255f), MidpointRounding.AwayFromZero);
			int B = (int)System.Math.Round((peg.m_KeyData.m_ColorRGB.z * 255f), MidpointRounding.AwayFromZero);

			if (m_HSBMode)
			{
				Vector4 rgb = HSBToRGB(peg.m_KeyData.m_ColorHSB);
				R = (int)System.Math.Round((rgb.x * 255f), MidpointRounding.AwayFromZero);
				G = (int)System.Math.Round((rgb.y * 255f), MidpointRounding.AwayFromZero);
				B = (int)System.Math.Round((rgb.z * 255f), MidpointRounding.AwayFromZero);
			}

			if (peg.m_IsAlphaKey)
			{
				peg.m_Panel.BackColor = Color.FromArgb(255, A, A, A);

				// Midpoints keep whatever hidden state ShowMidpoints gave them and can only be
				// hidden further here; ordinary pegs simply follow the edit permission.
				if (peg.m_IsMidKey)
					peg.m_IsVisible = peg.m_IsVisible && m_AllowEditAlpha;
				else
					peg.m_IsVisible = m_AllowEditAlpha;

				if (peg.m_SelIcon != null)
					peg.m_SelIcon.Visible = m_AllowEditAlpha;
			}
			else
			{
				peg.m_Panel.BackColor = Color.FromArgb(255, R, G, B);

				if (peg.m_IsMidKey)
					peg.m_IsVisible = peg.m_IsVisible && m_AllowEditColor;
				else
					peg.m_IsVisible = m_AllowEditColor;

				if (peg.m_SelIcon != null)
					peg.m_SelIcon.Visible = m_AllowEditColor;
			}

			// Icons sit in the gap between the peg and the workspace: under an alpha peg, above a
			// color peg.
			if (peg.m_SelIcon != null)
			{
				peg.m_SelIcon.Left = peg.m_Panel.Left;
				if (peg.m_IsAlphaKey)
					peg.m_SelIcon.Top = peg.m_Panel.Top + peg.m_Panel.Height - 1;
				else
					peg.m_SelIcon.Top = peg.m_Panel.Top - peg.m_SelIcon.Height;
			}

			peg.m_Panel.Visible = peg.m_IsVisible;
		}

		/// <summary>
		/// Applies the current mouse delta to each unlocked selected peg. Ordinary pegs move in
		/// time: with range 0..1 over 520 pixels, dragging right 10 pixels gives delta -10 and adds
		/// about 0.019. Midpoints move by fraction instead: m_MouseScalar is negative because the
		/// previous peg lies to the left, so a 10-pixel drag right over a 100-pixel span adds 0.1.
		/// </summary>
		private void MoveSelectedPegs()
		{
			float pixel_to_u = (m_XRange.y - m_XRange.x) / PanelWorkspace.Width;
			float mouse_deltaX = m_MouseMoveDelta.X * pixel_to_u;

			foreach (KeyPeg peg in m_SelPegArray)
			{
				if (!peg.m_IsLocked)
				{
					if (peg.m_IsMidKey)
					{
						float t = m_MouseMoveDelta.X * peg.m_MouseScalar;
						peg.m_MidLocation += (t);
					}
					else
					{
						peg.m_KeyData.m_Time -= mouse_deltaX;
					}

					UpdatePeg(peg);

					// Raised for every moved peg, even when UpdatePeg clamped it back to the same
					// place.
					if (OnPegLocationChanged != null)
						OnPegLocationChanged(this, new ColorGradientEventArgs(peg));
				}
			}
		}

		/// <summary>
		/// Hides every midpoint, then shows the ones on either side of a selected key: a peg's own
		/// midpoint when the peg is selected, or when the peg just before it is. The final
		/// UpdateMidPoints pushes the new flags onto the panels through UpdatePeg.
		/// </summary>
		private void ShowMidpoints()
		{
			for (int i = m_PegColorArray.Count - 1; i >= 0; --i)
			{
				KeyPeg peg = m_PegColorArray[i];

				if (peg.m_MidPoint != null)
					peg.m_MidPoint.m_IsVisible = false;

				if (m_SelPegArray.Contains(peg) ||
					m_SelPegArray.Contains(peg.m_PrevKeyPeg))
				{
					if (peg.m_MidPoint != null)
						peg.m_MidPoint.SetVisible(m_AllowEditColor);
				}
			}

			for (int i = m_PegAlphaArray.Count - 1; i >= 0; --i)
			{
				KeyPeg peg = m_PegAlphaArray[i];

				if (peg.m_MidPoint != null)
					peg.m_MidPoint.m_IsVisible = false;

				if (m_SelPegArray.Contains(peg) ||
					m_SelPegArray.Contains(peg.m_PrevKeyPeg))
				{
					if (peg.m_MidPoint != null)
						peg.m_MidPoint.SetVisible(m_AllowEditAlpha);
				}
			}

			UpdateMidPoints(m_PegColorArray);
			UpdateMidPoints(m_PegAlphaArray);
		}

		/// <summary>
		/// Redraws the triangle icons for the new selection and reports the first selected peg.
		/// </summary>
		private void UpdateSelected()
		{
			DrawIcons();

			if (m_SelPegArray.Count > 0 && OnSelectedPeg != null)
			{
				OnSelectedPeg(this, new ColorGradientEventArgs(m_SelPegArray[0]));
			}
		}

		/// <summary>
		/// Needs sorted lists with current previous-peg links. The midpoint's time follows its
		/// fraction of the span, but its color is always the true halfway blend. Example: red at 0,
		/// blue at 1, fraction 0.25 → a keyframe at 0.25 holding the 50/50 mix, so the merged
		/// gradient reaches the halfway color early.
		/// </summary>
		private void UpdateMidPoints(List<KeyPeg> list)
		{
			foreach (KeyPeg peg in list)
			{
				if (peg.m_MidPoint != null && peg.m_PrevKeyPeg != null)
				{
					KeyPeg midpeg = peg.m_MidPoint;

					float timeofmid = ((peg.m_KeyData.m_Time - peg.m_PrevKeyPeg.m_KeyData.m_Time) * midpeg.m_MidLocation) + peg.m_PrevKeyPeg.m_KeyData.m_Time;
					float actualmid = ((peg.m_KeyData.m_Time - peg.m_PrevKeyPeg.m_KeyData.m_Time) * 0.5f) + peg.m_PrevKeyPeg.m_KeyData.m_Time;
					Keyframe k = ColorLerp(actualmid, peg.m_PrevKeyPeg, peg);

					midpeg.m_KeyData.Set(timeofmid, k.m_ColorRGB, k.m_ColorHSB);

					// Pixels-to-fraction factor for dragging, negative because the previous peg
					// lies to the left.
					midpeg.m_MouseScalar = 1f / (peg.m_PrevKeyPeg.m_Panel.Left - peg.m_Panel.Left);

					UpdatePeg(midpeg);
				}
			}
		}

		private void CreateMidPoint(KeyPeg peg)
		{
			CreateMidPoint(peg, 0.5f);
		}

		/// <summary>
		/// Does nothing for the first peg in a list, which has no span before it. The midpoint gets
		/// no icon and no context menu and starts hidden. Its color is sampled from the color pegs
		/// even for alpha pegs, and UpdateMidPoints later replaces it with the halfway blend.
		/// </summary>
		private void CreateMidPoint(KeyPeg peg, float midlocation)
		{
			if (peg.m_PrevKeyPeg == null)
				return;

			KeyPeg mid = peg.m_MidPoint = new KeyPeg(peg.m_Parent);

			mid.m_Panel.Width = 7;
			mid.m_Panel.Height = 7;

			mid.m_IsMidKey = true;
			mid.m_IsAlphaKey = false;
			mid.m_IsVisible = false;
			mid.m_MidLocation = midlocation;

			float timeofmid = ((peg.m_KeyData.m_Time - peg.m_PrevKeyPeg.m_KeyData.m_Time) * mid.m_MidLocation) + peg.m_PrevKeyPeg.m_KeyData.m_Time;
			Keyframe c = GetColorFromPegArray(timeofmid, m_PegColorArray);

			mid.m_KeyData.Set(timeofmid, c.m_ColorRGB, c.m_ColorHSB);

			// Uses the owning peg's kind to choose the row, because the midpoint's own alpha flag
			// is only set afterwards by AddAlphaKey.
			if (peg.m_IsAlphaKey)
				mid.m_Panel.Top = PanelWorkspace.Top - 6 - mid.m_Panel.Height + 3;
			else
				mid.m_Panel.Top = PanelWorkspace.Bottom + 6 - 3;

			UpdatePeg(mid);

			mid.m_Panel.MouseMove += new MouseEventHandler(KeyPeg_MouseMove);
			mid.m_Panel.MouseDown += new MouseEventHandler(KeyPeg_MouseDown);
			mid.m_Panel.MouseUp += new MouseEventHandler(KeyPeg_MouseUp);
		}

		/// <summary>
		/// Pixel overloads convert an offset from the workspace's left edge into time: with range
		/// 0..1 and width 520, pixel 130 becomes 0.25.
		/// </summary>
		public KeyPeg AddColorKey(int pos, Vector4 color, Keyframe midpoint)
		{
			float pixel_to_u = (m_XRange.y - m_XRange.x) / PanelWorkspace.Width;
			float ntime = pos * pixel_to_u + m_XRange.x;

			return AddColorKey(ntime, color, midpoint);
		}

		public KeyPeg AddColorKey(int pos, Vector4 color)
		{
			float pixel_to_u = (m_XRange.y - m_XRange.x) / PanelWorkspace.Width;
			float ntime = pos * pixel_to_u + m_XRange.x;

			return AddColorKey(ntime, color, null);
		}

		public KeyPeg AddColorKey(float time, Vector4 color)
		{
			return AddColorKey(time, color, null);
		}

		/// <summary>
		/// A key within 0.005 of an existing color key only recolors that key and returns it
		/// without repositioning or repainting. The first color key is forced to time 0, which
		/// UpdatePeg then clamps into the range, and an alpha key carrying this color's alpha is
		/// created if none exists yet. The new key replaces the selection.
		/// </summary>
		public KeyPeg AddColorKey(float time, Vector4 color, Keyframe midpoint)
		{
			foreach (KeyPeg peg in m_PegColorArray)
			{
				if (System.Math.Abs(time - peg.m_KeyData.m_Time) < 0.005f)
				{
					peg.m_KeyData.Set(peg.m_KeyData.m_Time, color, RGBToHSB(color));
					return peg;
				}
			}
			if (m_PegColorArray.Count == 0)
				time = 0;

			if (m_PegAlphaArray.Count == 0)
				AddAlphaKey(0, new Vector4(color));

			KeyPeg Keypeg = new KeyPeg(this, true);

			Keypeg.m_IsAlphaKey = false;
			Keypeg.m_KeyData.Set(time, color, RGBToHSB(color));
			Keypeg.m_Panel.Top = PanelWorkspace.Bottom + 6;

			UpdatePeg(Keypeg);

			Keypeg.m_Panel.ContextMenu = PegMenu;
			Keypeg.m_Panel.MouseMove += new MouseEventHandler(KeyPeg_MouseMove);
			Keypeg.m_Panel.MouseDown += new MouseEventHandler(KeyPeg_MouseDown);
			Keypeg.m_Panel.MouseUp += new MouseEventHandler(KeyPeg_MouseUp);

			if (Keypeg.m_SelIcon != null)
			{
				Keypeg.m_SelIcon.MouseMove += new MouseEventHandler(KeyPeg_MouseMove);
				Keypeg.m_SelIcon.MouseDown += new MouseEventHandler(KeyPeg_MouseDown);
				Keypeg.m_SelIcon.MouseUp += new MouseEventHandler(KeyPeg_MouseUp);
			}

			m_PegColorArray.Add(Keypeg);

			m_SelPegArray.Clear();
			m_SelPegArray.Add(Keypeg);

			// Checked after UpdatePeg clamped the time, so a key at the range minimum becomes
			// locked: it cannot be dragged and the context menu will not delete it.
			if (Keypeg.m_KeyData.m_Time == m_XRange.x)
				Keypeg.m_IsLocked = true;

			// Sorting must come before CreateMidPoint, which needs the new key's previous-peg
			// link.
			SortPegColorArray();

			// Turns the given midpoint keyframe's absolute time into a fraction of the span to the
			// previous key: with the previous key at 0.2, this key at 1.0 and the midpoint at 0.4,
			// the fraction is 0.25.
			if (midpoint != null)
				CreateMidPoint(Keypeg, (midpoint.m_Time - Keypeg.m_PrevKeyPeg.m_KeyData.m_Time) / (Keypeg.m_KeyData.m_Time - Keypeg.m_PrevKeyPeg.m_KeyData.m_Time));
			else
				CreateMidPoint(Keypeg);

			ShowMidpoints();

			MergeKeyframes();
			CreateGradient();

			if (m_PegColorMaxTestArray.Count < 3)
			{
				Keyframe pegtest = new Keyframe(Keypeg.m_KeyData.m_Time, Keypeg.m_KeyData.m_ColorRGB, Keypeg.m_KeyData.m_ColorHSB);
				m_PegColorMaxTestArray.Add(pegtest);
			}

			return Keypeg;
		}

		public KeyPeg AddAlphaKey(int pos, Vector4 color, Keyframe midpoint)
		{
			float pixel_to_u = (m_XRange.y - m_XRange.x) / PanelWorkspace.Width;
			float ntime = pos * pixel_to_u + m_XRange.x;

			return AddAlphaKey(ntime, color, midpoint);
		}

		public KeyPeg AddAlphaKey(int pos, Vector4 color)
		{
			float pixel_to_u = (m_XRange.y - m_XRange.x) / PanelWorkspace.Width;
			float ntime = pos * pixel_to_u + m_XRange.x;

			return AddAlphaKey(ntime, color, null);
		}

		public KeyPeg AddAlphaKey(float time, Vector4 color)
		{
			return AddAlphaKey(time, color, null);
		}

		/// <summary>
		/// Same flow as AddColorKey, for the alpha row. Only the w channel of color affects how the
		/// peg is shown and how the gradient is merged.
		/// </summary>
		public KeyPeg AddAlphaKey(float time, Vector4 color, Keyframe midpoint)
		{
			foreach (KeyPeg peg in m_PegAlphaArray)
			{
				if (System.Math.Abs(time - peg.m_KeyData.m_Time) < 0.005f)
				{
					peg.m_KeyData.Set(peg.m_KeyData.m_Time, color, RGBToHSB(color));
					return peg;
				}
			}

			if (m_PegAlphaArray.Count == 0)
				time = 0;

			KeyPeg Keypeg = new KeyPeg(this, true);

			Keypeg.m_IsAlphaKey = true;
			Keypeg.m_KeyData.Set(time, color, RGBToHSB(color));
			Keypeg.m_Panel.Top = PanelWorkspace.Top - 6 - Keypeg.m_Panel.Height;

			UpdatePeg(Keypeg);

			Keypeg.m_Panel.ContextMenu = PegMenu;
			Keypeg.m_Panel.MouseMove += new MouseEventHandler(KeyPeg_MouseMove);
			Keypeg.m_Panel.MouseDown += new MouseEventHandler(KeyPeg_MouseDown);
			Keypeg.m_Panel.MouseUp += new MouseEventHandler(KeyPeg_MouseUp);

			if (Keypeg.m_SelIcon != null)
			{
				Keypeg.m_SelIcon.MouseMove += new MouseEventHandler(KeyPeg_MouseMove);
				Keypeg.m_SelIcon.MouseDown += new MouseEventHandler(KeyPeg_MouseDown);
				Keypeg.m_SelIcon.MouseUp += new MouseEventHandler(KeyPeg_MouseUp);
			}

			m_PegAlphaArray.Add(Keypeg);

			if (Keypeg.m_KeyData.m_Time == m_XRange.x)
				Keypeg.m_IsLocked = true;

			SortPegAlphaArray();

			if (midpoint != null)
				CreateMidPoint(Keypeg, (midpoint.m_Time - Keypeg.m_PrevKeyPeg.m_KeyData.m_Time) / (Keypeg.m_KeyData.m_Time - Keypeg.m_PrevKeyPeg.m_KeyData.m_Time));
			else
				CreateMidPoint(Keypeg);

			// CreateMidPoint always creates midpoints as color kind, so the flag is corrected here
			// for alpha keys.
			if (Keypeg.m_MidPoint != null)
				Keypeg.m_MidPoint.m_IsAlphaKey = true;

			ShowMidpoints();

			// Puts the midpoint back at the exact time it was given, after ShowMidpoints placed it
			// from its computed fraction.
			if (Keypeg.m_MidPoint != null && midpoint != null)
			{
				Keypeg.m_MidPoint.m_KeyData.m_Time = midpoint.m_Time;
				UpdatePeg(Keypeg.m_MidPoint);
			}

			m_SelPegArray.Clear();
			m_SelPegArray.Add(Keypeg);

			MergeKeyframes();
			CreateGradient();

			return Keypeg;
		}

		/// <summary>
		/// Public delete for one key; midpoints cannot be deleted on their own because they belong
		/// to a key. Afterwards the lists are resorted so the next key's midpoint now spans from
		/// the key that precedes it.
		/// </summary>
		public void UserDelKey(KeyPeg peg)
		{
			if (peg == null || peg.m_IsMidKey)
				return;

			DelKey(peg);

			SortPegColorArray();
			SortPegAlphaArray();

			ShowMidpoints();
			UpdateMidPoints(m_PegColorArray);
			UpdateMidPoints(m_PegAlphaArray);

			MergeKeyframes();
			CreateGradient();
		}

		/// <summary>
		/// Removes the key's panels, including its midpoint and icon, from the parent and drops the
		/// key from its list and from the selection. It does not resort or repaint, so callers must
		/// finish the refresh themselves.
		/// </summary>
		private void DelKey(KeyPeg peg)
		{
			peg.m_Parent.SuspendLayout();
			peg.m_Parent.Controls.Remove(peg.m_Panel);
			if (peg.m_MidPoint != null)
				peg.m_Parent.Controls.Remove(peg.m_MidPoint.m_Panel);
			if (peg.m_SelIcon != null)
				peg.m_Parent.Controls.Remove(peg.m_SelIcon);

			peg.m_Parent.ResumeLayout();
			 
			if (peg.m_IsAlphaKey)
				m_PegAlphaArray.Remove(peg);
			else
				m_PegColorArray.Remove(peg);

			m_SelPegArray.Remove(peg);
		}

		/// <summary>
		/// Walks the selection backwards because DelKey removes entries from it; selected midpoints
		/// are skipped.
		/// </summary>
		private void DelSelectedKeys()
		{
			for (int i = m_SelPegArray.Count - 1; i >= 0; --i)
			{
				KeyPeg peg = m_SelPegArray[i];

				if (peg.m_IsMidKey)
					continue;

				DelKey(peg);
			}

			SortPegColorArray();
			SortPegAlphaArray();

			ShowMidpoints();
			UpdateMidPoints(m_PegColorArray);
			UpdateMidPoints(m_PegAlphaArray);

			MergeKeyframes();
			CreateGradient();
		}

		//Arrays store the keyframe data

		public List<Keyframe> m_KeyframeData = new List<Keyframe>();

		/// <summary>
		/// Builds m_KeyframeData from m_PegDataArray by keeping the first keyframe, each inner
		/// keyframe that is off the straight line between its original neighbours, and the last one
		/// if it differs from the keyframe before it. Example: red 0 at t=0, 0.5 at t=0.5 and 1 at
		/// t=1 leaves only the two ends.
		/// </summary>
		private void OptimizeData()
		{
			m_KeyframeData.Clear();

			if (m_PegDataArray.Count == 0) return;

			m_KeyframeData.Add(m_PegDataArray[0]);
			Keyframe cur, prev, next;
			for (int i = 1; i < m_PegDataArray.Count; ++i)
			{
				cur = m_PegDataArray[i];
				prev = m_PegDataArray[i - 1];
				next = null;
				if (i + 1 < m_PegDataArray.Count)
					next = m_PegDataArray[i + 1];

				if (next != null)
				{
					if (cur.RGBAIsImportant(prev, next))
						m_KeyframeData.Add(new Keyframe(cur));
				}
				else
				{
					if (!cur.RGBAIsEqualTo(prev.m_ColorRGB))
						m_KeyframeData.Add(new Keyframe(cur));
				}
			}

			// label1 is hidden in the designer; it only carries the count of kept keyframes.
			label1.Text = m_KeyframeData.Count.ToString();
		}

		/// <summary>
		/// Rebuilds all pegs from a flat keyframe list, which is sorted in place; an empty list
		/// leaves the current pegs alone. Keyframes are split into an alpha stream and a color
		/// stream, keeping the ones whose channel leaves the straight line between its neighbours.
		/// Each stream then becomes pegs, and a keyframe that is the plain average of its
		/// neighbours is read as the midpoint of the next key.
		/// </summary>
		public void BuildFromData(List<Keyframe> keyframeData)
		{
			if (keyframeData.Count == 0) return;

			keyframeData.Sort(new KeyframeTimeComparer());

			ClearKeyframes(false);

			List<Keyframe> alphaframes = new List<Keyframe>();
			List<Keyframe> colorframes = new List<Keyframe>();

			alphaframes.Add(new Keyframe(keyframeData[0]));
			colorframes.Add(new Keyframe(keyframeData[0]));

			for (int i = 1; i < keyframeData.Count; ++i)
			{
				Keyframe prev = keyframeData[i - 1];
				Keyframe cur = keyframeData[i];
				Keyframe next = null;
				if (i + 1 < keyframeData.Count)
					next = keyframeData[i + 1];


				if (next != null)
				{
					if (cur.AIsImportant(prev, next))
						alphaframes.Add(new Keyframe(cur));
					if (cur.RGBIsImportant(prev, next))
						colorframes.Add(new Keyframe(cur));
				}
				else
				{
					if (!cur.AIsEqualTo(prev.m_ColorRGB.w))
						alphaframes.Add(new Keyframe(cur));
					if (!cur.RGBIsEqualTo(prev.m_ColorRGB))
						colorframes.Add(new Keyframe(cur));
				}
			}

			Keyframe firstframe = alphaframes[0];

			// The first keyframe seeds both rows; the loops below start at index 1 for that
			// reason.
			AddAlphaKey(firstframe.m_Time, firstframe.m_ColorRGB);
			AddColorKey(firstframe.m_Time, firstframe.m_ColorRGB);

			for (int i = 1; i < alphaframes.Count; ++i)
			{
				Keyframe cur = alphaframes[i];
				Keyframe prev = alphaframes[i - 1];
				Keyframe next = null;
				if (i + 1 < alphaframes.Count)
					next = alphaframes[i + 1];

				if (next != null)
				{
					// Example: alpha 0 at t=0, 0.5 at t=0.3 and 1 at t=1. At index 1 the value 0.5
					// is the average of its neighbours, so a key is added at t=1 with its midpoint
					// at 0.3, and the index skips past the key already added.
					if (cur.AIsMidpointOf(prev, next))
					{
						AddAlphaKey(next.m_Time, next.m_ColorRGB, cur);
						i += 1;
					}
					else
						AddAlphaKey(cur.m_Time, cur.m_ColorRGB);
				}
				else
					AddAlphaKey(cur.m_Time, cur.m_ColorRGB);
			}

			for (int i = 1; i < colorframes.Count; ++i)
			{
				Keyframe cur = colorframes[i];
				Keyframe prev = colorframes[i - 1];
				Keyframe next = null;
				if (i + 1 < colorframes.Count)
					next = colorframes[i + 1];

				if (next != null)
				{
					if (cur.RGBIsMidpointOf(prev, next))
					{
						AddColorKey(next.m_Time, next.m_ColorRGB, cur);
						i += 1;
					}
					else
						AddColorKey(cur.m_Time, cur.m_ColorRGB);
				}
				else
					AddColorKey(cur.m_Time, cur.m_ColorRGB);
			}
		}

		/// <summary>
		/// Makes this control mirror another one. Surplus pegs are deleted from the end, pegs at
		/// shared indices get deep copies of the source's key and midpoint data, and the source's
		/// remaining pegs are added with their midpoints. Both lists are in time order, so matching
		/// by index pairs pegs in order; the final refresh re-sorts and repaints.
		/// </summary>
		public void BuildFromGradientControl(ColorGradientControl cgc)
		{
			int l = System.Math.Min(m_PegAlphaArray.Count, cgc.m_PegAlphaArray.Count);
			for (int i = m_PegAlphaArray.Count - 1; i >= l; --i)
			{
				KeyPeg peg = m_PegAlphaArray[i];
				DelKey(peg);
			}

			for (int i = 0; i < l; ++i)
			{
				KeyPeg peg = cgc.m_PegAlphaArray[i];
				KeyPeg rpeg = m_PegAlphaArray[i];
				rpeg.m_KeyData = new Keyframe(peg.m_KeyData);
				if (rpeg.m_MidPoint != null && peg.m_MidPoint != null)
				{
					rpeg.m_MidPoint.m_KeyData = new Keyframe(peg.m_MidPoint.m_KeyData);
					rpeg.m_MidPoint.m_MidLocation = peg.m_MidPoint.m_MidLocation;
				}
			}

			for (int i = l; i < cgc.m_PegAlphaArray.Count; ++i)
			{
				KeyPeg peg = cgc.m_PegAlphaArray[i];

				if (peg.m_MidPoint != null)
					AddAlphaKey(peg.m_KeyData.m_Time, peg.m_KeyData.m_ColorRGB, peg.m_MidPoint.m_KeyData);
				else
					AddAlphaKey(peg.m_KeyData.m_Time, peg.m_KeyData.m_ColorRGB);
			}

			l = System.Math.Min(m_PegColorArray.Count, cgc.m_PegColorArray.Count);
			for (int i = m_PegColorArray.Count - 1; i >= l; --i)
			{
				KeyPeg peg = m_PegColorArray[i];
				DelKey(peg);
			}

			for (int i = 0; i < l; ++i)
			{
				KeyPeg peg = cgc.m_PegColorArray[i];
				KeyPeg rpeg = m_PegColorArray[i];
				rpeg.m_KeyData = new Keyframe(peg.m_KeyData);
				if (rpeg.m_MidPoint != null && peg.m_MidPoint != null)
				{
					rpeg.m_MidPoint.m_KeyData = new Keyframe(peg.m_MidPoint.m_KeyData);
					rpeg.m_MidPoint.m_MidLocation = peg.m_MidPoint.m_MidLocation;
				}
			}

			for (int i = l; i < cgc.m_PegColorArray.Count; ++i)
			{
				KeyPeg peg = cgc.m_PegColorArray[i];

				if (peg.m_MidPoint != null)
					AddColorKey(peg.m_KeyData.m_Time, peg.m_KeyData.m_ColorRGB, peg.m_MidPoint.m_KeyData);
				else
					AddColorKey(peg.m_KeyData.m_Time, peg.m_KeyData.m_ColorRGB);
			}

			UpdateColorControl();
		}

		#region INIT
		/// <summary>
		/// Orders pegs by ascending time. List.Sort is not stable, so pegs with equal times may
		/// swap places between sorts.
		/// </summary>
		protected class KeyPegTimeComparer : IComparer<KeyPeg>
		{
			public int Compare(KeyPeg x, KeyPeg y)
			{
				if (x.m_KeyData.m_Time < y.m_KeyData.m_Time) return -1;
				if (x.m_KeyData.m_Time > y.m_KeyData.m_Time) return 1;
				return 0;      
			}
		}

		/// <summary>
		/// Orders keyframes by ascending time, with the same caveat for equal times.
		/// </summary>
		protected class KeyframeTimeComparer : IComparer<Keyframe>
		{
			public int Compare(Keyframe x, Keyframe y)
			{
				if (x.m_Time < y.m_Time) return -1;
				if (x.m_Time > y.m_Time) return 1;
				return 0;      
			}
		}

		/// <summary>
		/// Registers help text for the color scrub strip in m_HelpArray.
		/// </summary>
		private void SetupHelp()
		{
			m_HelpArray.Add(new HelpItem(PanelColorScrub, "This is the panel color scrub"));
		}

		public class HelpItem
		{
			public object m_Object;
			public string m_HelpText;

			public HelpItem(object obj, string helptext)
			{
				m_Object = obj;
				m_HelpText = helptext;
			}
		}

		List<HelpItem> m_HelpArray = new List<HelpItem>();

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private bool m_AllowHSBMode = true;
		private bool m_AllowEditAlpha = true;
		private bool m_AllowEditColor = true;
		private bool m_ShowLabels = true;

		/// <summary>
		/// Draws the four icon bitmaps on a background of the system control color: color icons are
		/// triangles pointing up toward the workspace and alpha icons point down, outlined when
		/// unselected and filled when selected.
		/// </summary>
		private void SetupGraphics()
		{
			int h = m_CPegUnSelectedBmp.Height;
			int w = m_CPegUnSelectedBmp.Width;

			Graphics g = Graphics.FromImage(m_CPegUnSelectedBmp);
			Point[] p = new Point[3];
			p[0] = new Point(0, h);
			p[1] = new Point(w / 2, 0);
			p[2] = new Point(w, h);

			g.FillRectangle(new SolidBrush(Color.FromKnownColor(KnownColor.Control)), 0, 0, w, h);
			g.DrawPolygon(new Pen(Color.Black), p);

			Graphics g2 = Graphics.FromImage(m_CPegSelectedBmp);
			g2.FillRectangle(new SolidBrush(Color.FromKnownColor(KnownColor.Control)), 0, 0, w, h);
			g2.FillPolygon(new SolidBrush(Color.Black), p);


			Graphics g3 = Graphics.FromImage(m_APegUnSelectedBmp);
			p[0] = new Point(0, 0);
			p[1] = new Point(w / 2, h);
			p[2] = new Point(w, 0);

			g3.FillRectangle(new SolidBrush(Color.FromKnownColor(KnownColor.Control)), 0, 0, w, h);
			g3.DrawPolygon(new Pen(Color.Black), p);

			Graphics g4 = Graphics.FromImage(m_APegSelectedBmp);
			g4.FillRectangle(new SolidBrush(Color.FromKnownColor(KnownColor.Control)), 0, 0, w, h);
			g4.FillPolygon(new SolidBrush(Color.Black), p);
		}
		#endregion

		#region GRADIENT
		/// <summary>
		/// Convenience overloads forwarding to Keyframe.ColorLerp.
		/// </summary>
		private Keyframe ColorLerp(float time, KeyPeg pegA, KeyPeg pegB)
		{
			return ColorLerp(time, pegA.m_KeyData, pegB.m_KeyData);
		}

		private Keyframe ColorLerp(float time, Keyframe pegA, Keyframe pegB)
		{
			return Keyframe.ColorLerp(time, pegA, pegB);
		}

		/// <summary>
		/// The list must be sorted by time. An empty list gives opaque white and a single peg gives
		/// that peg's data. Otherwise the scan goes backwards to the last peg at or before the
		/// time: on or beyond the last peg it returns that peg's own data, which is not a copy;
		/// otherwise it blends with the next peg. A time before the first peg falls through to
		/// opaque white.
		/// </summary>
		private Keyframe GetColorFromPegArray(float time, List<KeyPeg> list)
		{
			if (list.Count == 0)
				return new Keyframe(time, new Vector4(1, 1, 1, 1), RGBToHSB(new Vector4(1, 1, 1, 1)));
			if (list.Count == 1)
				return list[0].m_KeyData;

			for (int i = list.Count - 1; i >= 0; --i)
			{
				KeyPeg curKeyPeg = list[i];
				if (curKeyPeg.m_KeyData.m_Time <= time)
				{
					if (i == (list.Count - 1) || curKeyPeg.m_KeyData.m_Time == time)
						return curKeyPeg.m_KeyData;

					return ColorLerp(time, curKeyPeg, list[i + 1]);
				}
			}

			return new Keyframe(time, new Vector4(1, 1, 1, 1), RGBToHSB(new Vector4(1, 1, 1, 1)));

		}

		/// <summary>
		/// Samples at a workspace pixel column by converting it to time first.
		/// </summary>
		private Keyframe GetColorFromPegArray(int pos, List<KeyPeg> list)
		{
			float pixel_to_u = (m_XRange.y - m_XRange.x) / PanelWorkspace.Width;
			float ntime = pos * pixel_to_u + m_XRange.x;
			return GetColorFromPegArray(ntime, list);
		}

		private Keyframe GetColorFromKeyframeArray(int pos, List<Keyframe> list)
		{
			float pixel_to_u = (m_XRange.y - m_XRange.x) / PanelWorkspace.Width;
			float ntime = pos * pixel_to_u + m_XRange.x;
			return GetColorFromKeyframeArray(ntime, list);
		}

		/// <summary>
		/// Same lookup as GetColorFromPegArray over bare keyframes; results may be list entries
		/// themselves, so callers copy before editing them.
		/// </summary>
		private Keyframe GetColorFromKeyframeArray(float time, List<Keyframe> list)
		{
			if (list.Count == 0)
				return new Keyframe(time, new Vector4(1, 1, 1, 1), RGBToHSB(new Vector4(1, 1, 1, 1)));
			if (list.Count == 1)
				return list[0];

			for (int i = list.Count - 1; i >= 0; --i)
			{
				Keyframe curKeyPeg = list[i];
				if (curKeyPeg.m_Time <= time)
				{
					if (i == (list.Count - 1) || curKeyPeg.m_Time == time)
						return curKeyPeg;

					return ColorLerp(time, curKeyPeg, list[i + 1]);
				}
			}

			return new Keyframe(time, new Vector4(1, 1, 1, 1), RGBToHSB(new Vector4(1, 1, 1, 1)));

		}

		/// <summary>
		/// Sorts by time and relinks each peg to the one before it; the first peg's link is cleared
		/// so it never owns a midpoint span.
		/// </summary>
		private void SortPegColorArray()
		{
			if (m_PegColorArray.Count == 0) return;

			m_PegColorArray.Sort(new KeyPegTimeComparer());

			m_PegColorArray[0].m_PrevKeyPeg = null;
			for (int i = 1; i < m_PegColorArray.Count; ++i)
				m_PegColorArray[i].m_PrevKeyPeg = m_PegColorArray[i - 1];
		}

		private void SortPegAlphaArray()
		{
			if (m_PegAlphaArray.Count == 0) return;

			m_PegAlphaArray.Sort(new KeyPegTimeComparer());

			m_PegAlphaArray[0].m_PrevKeyPeg = null;
			for (int i = 1; i < m_PegAlphaArray.Count; ++i)
				m_PegAlphaArray[i].m_PrevKeyPeg = m_PegAlphaArray[i - 1];
		}

		/// <summary>
		/// Every alpha keyframe, including midpoints, takes its color from the color list sampled
		/// at its time, and each color keyframe whose time is not already present within 0.0001
		/// takes its alpha from the alpha list. Example: alpha 1 at 0 and 0 at 1 with red, green
		/// and blue at 0, 0.5 and 1 gives red/1, green/0.5 and blue/0 after sorting.
		/// </summary>
		private void MergeKeyframes()
		{
			// This method merges the color keyframes and alpha keyframes
			// into a single list containing all keyframes
			m_PegDataArray.Clear();
			List<Keyframe> alistA = new List<Keyframe>();
			List<Keyframe> alistC = new List<Keyframe>();


			foreach (KeyPeg peg in m_PegAlphaArray)
			{
				Keyframe k = new Keyframe(peg.m_KeyData);
				alistA.Add(k);
				if (peg.m_MidPoint != null)
				{
					k = new Keyframe(peg.m_MidPoint.m_KeyData);
					alistA.Add(k);
				}
			}
			alistA.Sort(new KeyframeTimeComparer());

			foreach (KeyPeg peg in m_PegColorArray)
			{
				Keyframe k = new Keyframe(peg.m_KeyData);
				alistC.Add(k);
				if (peg.m_MidPoint != null)
				{
					k = new Keyframe(peg.m_MidPoint.m_KeyData);
					alistC.Add(k);
				}
			}
			alistC.Sort(new KeyframeTimeComparer());

			foreach (Keyframe keyframe in alistA)
			{
				Keyframe r = GetColorFromKeyframeArray(keyframe.m_Time, alistC);

				Vector4 rgb = new Vector4(r.m_ColorRGB);
				Vector4 hsb = new Vector4(r.m_ColorHSB);

				hsb.w = rgb.w = keyframe.m_ColorRGB.w;

				Keyframe kf = new Keyframe(keyframe.m_Time, rgb, hsb);
				m_PegDataArray.Add(kf);
			}

			foreach (Keyframe keyframe in alistC)
			{
				bool foundit = false;
				foreach (Keyframe j in m_PegDataArray)
				{
					if (System.Math.Abs(j.m_Time - keyframe.m_Time) < 0.0001f)
						foundit = true;
				}
				if (!foundit)
				{
					Vector4 rgb = new Vector4(keyframe.m_ColorRGB);
					Vector4 hsb = new Vector4(keyframe.m_ColorHSB);

					hsb.w = rgb.w = GetColorFromKeyframeArray(keyframe.m_Time, alistA).m_ColorRGB.w;

					Keyframe kf = new Keyframe(keyframe.m_Time, rgb, hsb);
					m_PegDataArray.Add(kf);
				}
			}


			m_PegDataArray.Sort(new KeyframeTimeComparer());

			// Only RGB mode prunes into m_KeyframeData; HSB and min/max drawing read
			// m_PegDataArray directly.
			if (!m_HSBMode)
				OptimizeData();
		}

		/// <summary>
		/// Recursive bisection: each level labels the middle of its span and recurses on both
		/// halves, so depth 2 over 0..1 draws 0.250, 0.500 and 0.750. Depth 0 draws nothing.
		/// </summary>
		private void DrawMidLabel(Graphics g, float min, float max, int left, int right, int top, int res)
		{
			float mid = (min + max) * 0.5f;
			int pixel_mid = (left + right) / 2;

			if (res > 0)
			{
				DrawMidLabel(g, min, mid, left, pixel_mid, top, res - 1);
				DrawMidLabel(g, mid, max, pixel_mid, right, top, res - 1);

				Size s = g.MeasureString(mid.ToString("0.000"), Label_FontA.Font).ToSize();
				Point p = new Point();
				p.X = pixel_mid - s.Width / 2;
				p.Y = top;

				g.DrawString(mid.ToString("0.000"), Label_FontA.Font, new SolidBrush(Color.Black), p);
			}
		}

		/// <summary>
		/// Labels go in a row one text height above the alpha strip, with the two range ends in the
		/// bold font and two decimals.
		/// </summary>
		private void DrawLabels(Graphics g)
		{
			if (!m_ShowLabels)
				return;

			SizeF s = g.MeasureString("0.0f", Label_FontA.Font);

			float minval = m_XRange.x;
			float maxval = m_XRange.y;
			int pixel_min = PanelWorkspace.Left;
			int pixel_max = pixel_min + PanelWorkspace.Width;
			int pixel_top = PanelAlphaScrub.Top - (int)s.Height;

			DrawMidLabel(g, minval, maxval, pixel_min, pixel_max, pixel_top, m_Granularity);

			Size sz = g.MeasureString(minval.ToString("0.00"), Label_FontB.Font).ToSize();
			Point P;
			P = new Point();
			P.X = pixel_min - sz.Width / 2;
			P.Y = pixel_top;
			g.DrawString(minval.ToString("0.00"), Label_FontB.Font, new SolidBrush(Color.Black), P);

			sz = g.MeasureString(maxval.ToString("0.00"), Label_FontB.Font).ToSize();
			P = new Point();
			P.X = pixel_max - sz.Width / 2;
			P.Y = pixel_top;
			g.DrawString(maxval.ToString("0.00"), Label_FontB.Font, new SolidBrush(Color.Black), P);
		}

		/// <summary>
		/// Samples the merged keyframes once per pixel column and converts the blended HSB to RGB,
		/// so colors travel through hue space rather than along straight RGB lines.
		/// </summary>
		private void CreateGradientHSB()
		{
			for (int i = 0; i < PanelWorkspace.Width; ++i)
			{
				Keyframe k = GetColorFromKeyframeArray(i, m_PegDataArray);
				Vector4 rgb = HSBToRGB(k.m_ColorHSB);
				int A = (int)System.Math.Round((rgb.w * 255f), MidpointRounding.AwayFromZero);
				int R = (int)System.Math.Round((rgb.x * 255f), MidpointRounding.AwayFromZero);
				int G = (int)System.Math.Round((rgb.y * 255f), MidpointRounding.AwayFromZero);
				int B = (int)System.Math.Round((rgb.z * 255f), MidpointRounding.AwayFromZero);
				Pen p = new Pen(Color.FromArgb(A, R, G, B));
				m_OffScreenDC.DrawLine(p, new Point(i, 0), new Point(i, PanelWorkspace.Height));
				p.Dispose();
			}
		}

		/// <summary>
		/// Each pixel column is a vertical gradient from the merged color at the top to the color
		/// sampled from the first three color keys at the bottom, both with the merged alpha.
		/// </summary>
		private void CreateGradientMinMax()
		{
			for (int i = 0; i < PanelWorkspace.Width; ++i)
			{
				Keyframe keyframe = GetColorFromKeyframeArray(i, m_PegDataArray);

				Vector4 minRGB;
				if (m_HSBMode)
				{
					minRGB = keyframe.m_ColorHSB;
					minRGB = HSBToRGB(minRGB);
				}
				else
				{
					minRGB = keyframe.m_ColorRGB;
				}

				int A = (int)System.Math.Round((minRGB.w * 255f), MidpointRounding.AwayFromZero);
				int R = (int)System.Math.Round((minRGB.x * 255f), MidpointRounding.AwayFromZero);
				int G = (int)System.Math.Round((minRGB.y * 255f), MidpointRounding.AwayFromZero);
				int B = (int)System.Math.Round((minRGB.z * 255f), MidpointRounding.AwayFromZero);

				Color min = Color.FromArgb(A, R, G, B);

				keyframe = GetColorFromKeyframeArray(i, m_PegColorMaxTestArray);
				Color max;
				if (m_HSBMode)
				{
					Vector4 kfHSB = keyframe.m_ColorHSB;
					kfHSB = HSBToRGB(kfHSB);
					max = Color.FromArgb(A, (int)System.Math.Round((kfHSB.x * 255f), MidpointRounding.AwayFromZero), (int)System.Math.Round((kfHSB.y * 255f), MidpointRounding.AwayFromZero), (int)System.Math.Round((kfHSB.z * 255f), MidpointRounding.AwayFromZero));
				}
				else
				{
					max = Color.FromArgb(A, (int)System.Math.Round((keyframe.m_ColorRGB.x * 255f), MidpointRounding.AwayFromZero),
						(int)System.Math.Round((keyframe.m_ColorRGB.y * 255f), MidpointRounding.AwayFromZero),
						(int)System.Math.Round((keyframe.m_ColorRGB.z * 255f), MidpointRounding.AwayFromZero));
				}

				LinearGradientBrush b = new LinearGradientBrush(new Point(0, 0),
					new Point(0, PanelWorkspace.Height), min, max);


				m_OffScreenDC.FillRectangle(b, i, 0, 1, PanelWorkspace.Height);
				b.Dispose();
			}
		}

		/// <summary>
		/// Turns the pruned keyframes into a single horizontal ColorBlend. GDI+ requires blend
		/// positions to start at 0 and end at 1, so the first position is forced to 0 and one extra
		/// slot repeats the last color at 1. Example: keys at 0, 0.5 and 1 give positions 0, 0.5,
		/// 1, 1.
		/// </summary>
		private void CreateGradientRGB()
		{
			List<Keyframe> keyframe = m_KeyframeData;
			ColorBlend blend;
			Keyframe old = keyframe[0];
			int n = 0;

			blend = new ColorBlend(System.Math.Max(keyframe.Count + 1, 2));

			for (int i = 0; i < keyframe.Count; ++i)
			{
				Keyframe k = keyframe[i];
				int A = (int)System.Math.Round((k.m_ColorRGB.w * 255f), MidpointRounding.AwayFromZero);
				int R = (int)System.Math.Round((k.m_ColorRGB.x * 255f), MidpointRounding.AwayFromZero);
				int G = (int)System.Math.Round((k.m_ColorRGB.y * 255f), MidpointRounding.AwayFromZero);
				int B = (int)System.Math.Round((k.m_ColorRGB.z * 255f), MidpointRounding.AwayFromZero);


				old = k;
				// Normalised position across the range: with range 2..4, a key at 3 sits at 0.5.
				float pos = (k.m_Time - m_XRange.x) / (m_XRange.y - m_XRange.x);

				blend.Colors[n] = Color.FromArgb(A, R, G, B);
				blend.Positions[n] = pos;

				if (n == 0 && pos != 0)
					blend.Positions[n] = 0;
				n++;
			}

			blend.Colors[n] = Color.FromArgb((int)System.Math.Round((old.m_ColorRGB.w * 255f), MidpointRounding.AwayFromZero),
				(int)System.Math.Round((old.m_ColorRGB.x * 255f), MidpointRounding.AwayFromZero),
				(int)System.Math.Round((old.m_ColorRGB.y * 255f), MidpointRounding.AwayFromZero),
				(int)System.Math.Round((old.m_ColorRGB.z * 255f), MidpointRounding.AwayFromZero));

			blend.Positions[n] = 1;

			LinearGradientBrush b = new LinearGradientBrush(new Point(0, 10),
				new Point(PanelWorkspace.Width, 10), Color.Black, Color.Black);

			b.InterpolationColors = blend;

			m_OffScreenDC.FillRectangle(b, 0, 0, PanelWorkspace.Width, PanelWorkspace.Height);
			b.Dispose();
		}

		/// <summary>
		/// Draws a checkerboard first so transparent parts show through, then the gradient for the
		/// active mode, with min/max ahead of HSB. The finished bitmap is copied straight onto the
		/// workspace window, outside any Paint event, so every edit shows at once.
		/// </summary>
		private void CreateGradient()
		{
			HatchBrush checkBoard = new HatchBrush(HatchStyle.LargeCheckerBoard,
				Color.FromArgb(204, 204, 204), Color.FromArgb(255, 255, 255));

			m_OffScreenDC.FillRectangle(checkBoard, 0, 0, PanelWorkspace.Width, PanelWorkspace.Height);
			checkBoard.Dispose();


			if (m_PegDataArray.Count >= 1)
			{
				if (m_MinMaxMode)
				{
					CreateGradientMinMax();
				}
				else if (!m_HSBMode)
				{
					CreateGradientRGB();
				}
				else
				{
					CreateGradientHSB();
				}
			}

			using (Graphics g = System.Drawing.Graphics.FromHwnd(PanelWorkspace.Handle))
				g.DrawImage(m_OffScreenBmp, 0, 0);

			DrawIcons();
		}

		/// <summary>
		/// Draws each icon directly onto its panel's window, choosing the filled bitmap for
		/// selected pegs.
		/// </summary>
		private void DrawIcons()
		{
			foreach (KeyPeg peg in m_PegColorArray)
			{
				if (peg.m_SelIcon != null)
				{
					using (Graphics g = System.Drawing.Graphics.FromHwnd(peg.m_SelIcon.Handle))
					{
						if (m_SelPegArray.Contains(peg))
							g.DrawImage(m_CPegSelectedBmp, new Point(0, 0));
						else
							g.DrawImage(m_CPegUnSelectedBmp, new Point(0, 0));
					}
				}
			}
			foreach (KeyPeg peg in m_PegAlphaArray)
			{
				if (peg.m_SelIcon != null)
				{
					using (Graphics g = System.Drawing.Graphics.FromHwnd(peg.m_SelIcon.Handle))
					{
						if (m_SelPegArray.Contains(peg))
							g.DrawImage(m_APegSelectedBmp, new Point(0, 0));
						else
							g.DrawImage(m_APegUnSelectedBmp, new Point(0, 0));
					}
				}
			}
		}
		#endregion

		/// <summary>
		/// Rebuilds the whole gradient whenever the workspace repaints.
		/// </summary>
		private void PanelWorkspace_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			CreateGradient();
		}

		private void ColorGradientControl_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			DrawLabels(e.Graphics);
			DrawIcons();
		}

		/// <summary>
		/// Opens a modal picker preset to the peg's color. Its ColorChanged event drives
		/// OnColorChanged while it is open, so every selected peg updates live.
		/// </summary>
		public void ShowColorPicker(KeyPeg peg)
		{
			ColorPickerDialog dlg = new ColorPickerDialog();

			int R, G, B;
			R = (int)System.Math.Round((peg.m_KeyData.m_ColorRGB.x * 255f), MidpointRounding.AwayFromZero);
			G = (int)System.Math.Round((peg.m_KeyData.m_ColorRGB.y * 255f), MidpointRounding.AwayFromZero);
			B = (int)System.Math.Round((peg.m_KeyData.m_ColorRGB.z * 255f), MidpointRounding.AwayFromZero);

			dlg.CurrentColor = Color.FromArgb(255, R, G, B);
			dlg.ColorChanged += new ColorSelectedEventHandler(OnColorChanged);
			dlg.UseAlpha = false;
			dlg.ShowDialog();
			dlg.Dispose();
		}

		/// <summary>
		/// Opens the opacity slider above the peg, shifted left by a quarter of its width and kept
		/// at screen x 0 or more. Its value is alpha on a 0..255 scale.
		/// </summary>
		public void ShowAlphaPicker(KeyPeg peg)
		{
			OpacitySlider cc = new OpacitySlider();
			cc.Value = (int)System.Math.Round((peg.m_KeyData.m_ColorRGB.w * 255f), MidpointRounding.AwayFromZero);
			Point p = this.PointToScreen(peg.m_Panel.Location);
			p.X = System.Math.Max(0, p.X - (cc.Width / 4));
			p.Y -= cc.Height;
			cc.Location = p;
			cc.OnValueChanged += new OpacitySlider.ValueChangedEventHandler(OnAlphaChanged);
			cc.ShowDialog(this);
			cc.Dispose();
		}

		/// <summary>
		/// The sender may be a peg panel or an icon panel; both carry the peg in Tag. A left click
		/// makes the peg the only selection and restarts the drag anchor, and a double-click on an
		/// ordinary peg opens its picker. A right click also selects, so the context menu's popup
		/// sees the peg as selected.
		/// </summary>
		private void KeyPeg_MouseDown(object sender, MouseEventArgs e)
		{
			KeyPeg peg = (sender as Panel).Tag as KeyPeg;
			if (e.Button == MouseButtons.Left)
			{
				m_MouseDownAnchor = Cursor.Position;
				m_SelPegArray.Clear();
				m_SelPegArray.Add(peg);

				if (!peg.m_IsMidKey)
					ShowMidpoints();

				UpdateSelected();

				if (e.Clicks >= 2 && !peg.m_IsMidKey)
				{
					if (peg.m_IsAlphaKey)
						ShowAlphaPicker(peg);
					else
						ShowColorPicker(peg);
				}
			}
			if (e.Button == MouseButtons.Right)
			{
				m_SelPegArray.Clear();
				m_SelPegArray.Add(peg);

				if (!peg.m_IsMidKey)
					ShowMidpoints();

				UpdateSelected();
			}
		}

		/// <summary>
		/// Example: a slider value of 128 stores alpha 128/255, about 0.502, into both vectors of
		/// every selected peg.
		/// </summary>
		private void OnAlphaChanged(object sender, OpacitySlider.ValueEventArgs e)
		{
			foreach (KeyPeg peg in m_SelPegArray)
			{
				peg.m_KeyData.m_ColorRGB.w = e.Value / 255f;
				peg.m_KeyData.m_ColorHSB.w = e.Value / 255f;

				UpdatePeg(peg);
				SortPegColorArray();
				ShowMidpoints();
				UpdateMidPoints(m_PegColorArray);
				MergeKeyframes();
				CreateGradient();

				if (OnPegColorChanged != null)
					OnPegColorChanged(this, new ColorGradientEventArgs(peg));
			}
		}

		/// <summary>
		/// Copies the picked color into every selected peg and recomputes HSB from it so both
		/// vectors agree. The alpha of 1 stored here does not reach the gradient, because
		/// MergeKeyframes takes alpha from the alpha pegs.
		/// </summary>
		private void OnColorChanged(object sender, ColorSelectedEventArgs e)
		{
			foreach (KeyPeg peg in m_SelPegArray)
			{
				Color c = e.Color;

				peg.m_KeyData.m_ColorRGB.x = c.R / 255f;
				peg.m_KeyData.m_ColorRGB.y = c.G / 255f;
				peg.m_KeyData.m_ColorRGB.z = c.B / 255f;
				peg.m_KeyData.m_ColorRGB.w = 1.0f;

				peg.m_KeyData.m_ColorHSB = RGBToHSB(peg.m_KeyData.m_ColorRGB);

				UpdatePeg(peg);
				SortPegColorArray();
				ShowMidpoints();
				UpdateMidPoints(m_PegColorArray);

				MergeKeyframes();

				CreateGradient();

				if (OnPegColorChanged != null)
					OnPegColorChanged(this, new ColorGradientEventArgs(peg));
			}
		}

		private void KeyPeg_MouseUp(object sender, MouseEventArgs e)
		{
		}

		/// <summary>
		/// Moves the anchor forward on every event so each delta is incremental. Re-sorting and
		/// repainting happen only on horizontal motion; a key dragged past a neighbour is
		/// re-sorted, and its midpoint then spans the new previous key.
		/// </summary>
		private void KeyPeg_MouseMove(object sender, MouseEventArgs e)
		{
			KeyPeg peg = (sender as Panel).Tag as KeyPeg;

			if (e.Button == MouseButtons.Left)
			{
				m_MouseMoveDelta.X = m_MouseDownAnchor.X - Cursor.Position.X;
				m_MouseMoveDelta.Y = m_MouseDownAnchor.Y - Cursor.Position.Y;

				m_MouseDownAnchor = Cursor.Position;

				MoveSelectedPegs();

				if (m_MouseMoveDelta.X != 0)
				{
					SortPegColorArray();
					SortPegAlphaArray();
					UpdateMidPoints(m_PegColorArray);
					UpdateMidPoints(m_PegAlphaArray);

					if (!peg.m_IsMidKey)
						ShowMidpoints();

					MergeKeyframes();
					CreateGradient();
				}
			}
		}

		private void PegMenu_Delete_Click(object sender, System.EventArgs e)
		{
			DelSelectedKeys();
		}

		/// <summary>
		/// Double-clicking the color strip adds a key with the gradient's current color at that
		/// column, fully opaque, then opens the picker on it. The strip shares the workspace's left
		/// edge and width, so its x offset maps to the same time.
		/// </summary>
		private void PanelColorScrub_MouseDown(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left && e.Clicks >= 2)
			{
				Panel p = (sender as Panel);
				Point c = p.PointToClient(Cursor.Position);
				Vector4 rgb = GetColorFromKeyframeArray(c.X, m_PegDataArray).m_ColorRGB;
				KeyPeg peg = AddColorKey(c.X, new Vector4(rgb.x, rgb.y, rgb.z, 1f));		
				UpdateSelected();
				ShowColorPicker(peg);
			}
		}

		/// <summary>
		/// Double-clicking the alpha strip adds a white key carrying the gradient's current alpha
		/// at that column, then opens the slider on it.
		/// </summary>
		private void PanelAlphaScrub_MouseDown(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left && e.Clicks >= 2)
			{
				Panel p = (sender as Panel);
				Point c = p.PointToClient(Cursor.Position);
				Vector4 rgb = GetColorFromKeyframeArray(c.X, m_PegDataArray).m_ColorRGB;
				KeyPeg peg = AddAlphaKey(c.X, new Vector4(1, 1, 1, rgb.w));
				UpdateSelected();
				ShowAlphaPicker(peg);
			}
		}

		/// <summary>
		/// Delete is offered only for a peg that is selected and not locked, so the key at the
		/// range minimum cannot be removed from the menu.
		/// </summary>
		private void PegMenu_Popup(object sender, System.EventArgs e)
		{
			KeyPeg peg = ((ContextMenu)sender).SourceControl.Tag as KeyPeg;
			PegMenu_Delete.Enabled = false;
			if (m_SelPegArray.Contains(peg) && !peg.m_IsLocked)
			{
				PegMenu_Delete.Enabled = true;
			}
		}
		#endregion

		private System.Windows.Forms.ContextMenu PegMenu;
		private System.Windows.Forms.MenuItem PegMenu_Delete;
		private Label label1;

		/// <summary>
		/// InitializeComponent must run first because the offscreen bitmap is sized from the
		/// workspace panel, and the drawing surface and icons must exist before the first
		/// AddColorKey paints. The default content is a red, green and blue gradient at 0, 0.5 and
		/// 1; the alpha key created by the first color key is then set to opaque white.
		/// </summary>
		public ColorGradientControl()
		{
			InitializeComponent();
			SetupHelp();

			m_OffScreenBmp	 = new Bitmap(PanelWorkspace.Width, PanelWorkspace.Height);
			m_OffScreenDC 		 = Graphics.FromImage(m_OffScreenBmp);

			m_CPegSelectedBmp = new Bitmap(m_sSelPegWidth, m_sSelPegHeight);
			m_CPegUnSelectedBmp = new Bitmap(m_sSelPegWidth, m_sSelPegHeight);
			m_APegSelectedBmp = new Bitmap(m_sSelPegWidth, m_sSelPegHeight);
			m_APegUnSelectedBmp = new Bitmap(m_sSelPegWidth, m_sSelPegHeight);

			SetupGraphics();

			AddColorKey(0,		new Vector4(1, 0, 0, 1));
			AddColorKey(0.5f,   new Vector4(0, 1, 0, 1));
			AddColorKey(1f,		new Vector4(0, 0, 1, 1));
			AddAlphaKey(0,		new Vector4(1, 1, 1, 1));
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Releases the offscreen drawing surface and the four icon bitmaps along with the
			// designer components.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
				m_OffScreenDC.Dispose();
				m_OffScreenBmp.Dispose();
				m_CPegSelectedBmp.Dispose();
				m_CPegUnSelectedBmp.Dispose();
				m_APegSelectedBmp.Dispose();
				m_APegUnSelectedBmp.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            PanelWorkspace = new System.Windows.Forms.Panel();
            Label_FontA = new System.Windows.Forms.Label();
            Label_FontB = new System.Windows.Forms.Label();
            PanelColorScrub = new System.Windows.Forms.Panel();
            PegMenu = new System.Windows.Forms.ContextMenu();
            PegMenu_Delete = new System.Windows.Forms.MenuItem();
            PanelAlphaScrub = new System.Windows.Forms.Panel();
            label1 = new System.Windows.Forms.Label();
            SuspendLayout();
            // 
            // PanelWorkspace
            // 
            PanelWorkspace.BackColor = System.Drawing.Color.Transparent;
            PanelWorkspace.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            PanelWorkspace.Location = new System.Drawing.Point(16, 56);
            PanelWorkspace.Name = "PanelWorkspace";
            PanelWorkspace.Size = new System.Drawing.Size(520, 144);
            PanelWorkspace.TabIndex = 0;
            PanelWorkspace.Paint += new System.Windows.Forms.PaintEventHandler(PanelWorkspace_Paint);
            // 
            // Label_FontA
            // 
            Label_FontA.Location = new System.Drawing.Point(16, 120);
            Label_FontA.Name = "Label_FontA";
            Label_FontA.TabIndex = 1;
            Label_FontA.Text = "Label_Font";
            Label_FontA.Visible = false;
            // 
            // Label_FontB
            // 
            Label_FontB.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            Label_FontB.Location = new System.Drawing.Point(120, 120);
            Label_FontB.Name = "Label_FontB";
            Label_FontB.TabIndex = 2;
            Label_FontB.Text = "Label_FontB";
            Label_FontB.Visible = false;
            // 
            // PanelColorScrub
            // 
            PanelColorScrub.BackColor = System.Drawing.Color.Transparent;
            PanelColorScrub.Cursor = System.Windows.Forms.Cursors.Hand;
            PanelColorScrub.ForeColor = System.Drawing.Color.Transparent;
            PanelColorScrub.Location = new System.Drawing.Point(16, 200);
            PanelColorScrub.Name = "PanelColorScrub";
            PanelColorScrub.Size = new System.Drawing.Size(520, 32);
            PanelColorScrub.TabIndex = 3;
            PanelColorScrub.MouseDown += new System.Windows.Forms.MouseEventHandler(PanelColorScrub_MouseDown);
            // 
            // PegMenu
            // 
            PegMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            PegMenu_Delete});
            PegMenu.Popup += new System.EventHandler(PegMenu_Popup);
            // 
            // PegMenu_Delete
            // 
            PegMenu_Delete.Index = 0;
            PegMenu_Delete.Text = "Delete";
            PegMenu_Delete.Click += new System.EventHandler(PegMenu_Delete_Click);
            // 
            // PanelAlphaScrub
            // 
            PanelAlphaScrub.Cursor = System.Windows.Forms.Cursors.Hand;
            PanelAlphaScrub.Location = new System.Drawing.Point(16, 32);
            PanelAlphaScrub.Name = "PanelAlphaScrub";
            PanelAlphaScrub.Size = new System.Drawing.Size(520, 24);
            PanelAlphaScrub.TabIndex = 4;
            PanelAlphaScrub.MouseDown += new System.Windows.Forms.MouseEventHandler(PanelAlphaScrub_MouseDown);
            // 
            // label1
            // 
            label1.Location = new System.Drawing.Point(424, 8);
            label1.Name = "label1";
            label1.TabIndex = 5;
            label1.Text = "label1";
            label1.Visible = false;
            // 
            // ColorGradientControl
            // 
            Controls.Add(label1);
            Controls.Add(Label_FontB);
            Controls.Add(Label_FontA);
            Controls.Add(PanelWorkspace);
            Controls.Add(PanelColorScrub);
            Controls.Add(PanelAlphaScrub);
            Name = "ColorGradientControl";
            Size = new System.Drawing.Size(552, 240);
            Paint += new System.Windows.Forms.PaintEventHandler(ColorGradientControl_Paint);
            ResumeLayout(false);

		}
		#endregion
	}
}
