/*
 * Tests the colour gradient control's keyframe model: the default red, green and blue gradient,
 * how BuildFromData thins the keys it is given, peg placement and drawing when the range does not
 * start at zero, switching to HSB mode, and the static RGB and HSB conversions. Key and Alpha
 * build keyframes whose HSB copy comes from RGBToHSB, so the two colour forms of a key agree.
 * AssertKey compares the time and RGB to three decimal places and requires full alpha. Each test
 * makes its own control, so no state passes between tests.
 */
using System.Collections.Generic;
using System.Drawing;
using ragKeyframeEditorControl;
using Xunit;
using Keyframe = ragKeyframeEditorControl.ColorGradientControl.Keyframe;
using Vector4 = ragKeyframeEditorControl.ColorGradientControl.Vector4;

namespace Tests
{
	public class ColorGradientControlTests
	{
		/// <summary>
		/// Builds an opaque colour key at time t, with its HSB copy derived from the RGB.
		/// </summary>
		static Keyframe Key(float t, float r, float g, float b)
		{
			Vector4 rgb = new Vector4(r, g, b, 1);
			return new Keyframe(t, rgb, ColorGradientControl.RGBToHSB(rgb));
		}

		/// <summary>
		/// The RGB is fixed at white, so only the alpha channel differs between these keys.
		/// </summary>
		static Keyframe Alpha(float t, float a)
		{
			Vector4 rgba = new Vector4(1, 1, 1, a);
			return new Keyframe(t, rgba, ColorGradientControl.RGBToHSB(rgba));
		}

		static void AssertKey(Keyframe k, float t, float r, float g, float b)
		{
			Assert.Equal(t, k.m_Time, 3);
			Assert.Equal(r, k.m_ColorRGB.x, 3);
			Assert.Equal(g, k.m_ColorRGB.y, 3);
			Assert.Equal(b, k.m_ColorRGB.z, 3);
			Assert.Equal(1f, k.m_ColorRGB.w, 3);
		}

		[Fact]
		public void DefaultGradientIsRedGreenBlue()
		{
			List<Keyframe> keys = new ColorGradientControl().GetKeyframeData();

			Assert.Equal(3, keys.Count);
			AssertKey(keys[0], 0, 1, 0, 0);
			AssertKey(keys[1], 0.5f, 0, 1, 0);
			AssertKey(keys[2], 1, 0, 0, 1);
		}

		[Fact]
		public void BuildFromDataDropsKeysOnTheBlendAndKeepsOthers()
		{
			ColorGradientControl c = new ColorGradientControl();
			// (0.5, 0.5, 0) at 0.25 is exactly the mean of red at 0 and green at 0.5, so it lies
			// on the blend and is expected to be dropped; white at 1 differs from the default blue
			// and must be kept.
			c.BuildFromData(new List<Keyframe> {
				Key(0, 1, 0, 0), Key(0.25f, 0.5f, 0.5f, 0), Key(0.5f, 0, 1, 0), Key(1, 1, 1, 1) });

			List<Keyframe> keys = c.GetKeyframeData();
			Assert.Equal(3, keys.Count);
			AssertKey(keys[0], 0, 1, 0, 0);
			AssertKey(keys[1], 0.5f, 0, 1, 0);
			AssertKey(keys[2], 1, 1, 1, 1);

			// A key halfway in colour between its neighbours becomes the next key's midpoint; the
			// key after that is kept, and a midpoint after a key past 0 stays at its own time.
			c.BuildFromData(new List<Keyframe> {
				Key(0, 1, 0, 0), Key(0.1f, 0.5f, 0.5f, 0), Key(0.4f, 0, 1, 0), Key(0.5f, 0, 0.5f, 0.5f), Key(1, 0, 0, 1) });

			keys = c.GetKeyframeData();
			// All five keys come back. The checks look at the two keys that are halfway in colour,
			// at 0.1 and 0.5, and at the last key.
			Assert.Equal(5, keys.Count);
			AssertKey(keys[1], 0.1f, 0.5f, 0.5f, 0);
			AssertKey(keys[3], 0.5f, 0, 0.5f, 0.5f);
			AssertKey(keys[4], 1, 0, 0, 1);

			// The same for alpha keys; the alpha midpoint stays at its time when the control updates.
			c.BuildFromData(new List<Keyframe> {
				Alpha(0, 0), Alpha(0.1f, 0.5f), Alpha(0.4f, 1), Alpha(0.5f, 0.5f), Alpha(1, 0) });
			c.UpdateColorControl();

			keys = c.GetKeyframeData();
			// Times and alphas are rounded to three places before the exact comparison. The alpha
			// list matches the input, so no alpha key is dropped.
			Assert.Equal(new[] { 0, 0.1f, 0.4f, 0.5f, 1 }, keys.ConvertAll(k => (float)System.Math.Round(k.m_Time, 3)));
			Assert.Equal(new[] { 0, 0.5f, 1, 0.5f, 0 }, keys.ConvertAll(k => (float)System.Math.Round(k.m_ColorRGB.w, 3)));
		}

		[Fact]
		public void RangeNotStartingAtZeroPlacesPegsAndDrawsTheGradient()
		{
			ColorGradientControl c = new ColorGradientControl();
			c.MinRange = 0.5f;

			ColorGradientControl.KeyPeg peg = c.AddColorKey(0.75f, new Vector4(1, 1, 1, 1));
			// The peg's panel is centred on its x position, so half of its width is subtracted to
			// get its left edge.
			Assert.Equal(16 + 260 - peg.m_Panel.Width / 2, peg.m_Panel.Left);

			// Red at 1, green at 1.25 and blue at 2: green a quarter of the way across.
			c.SetRange(1, 2);
			c.BuildFromData(new List<Keyframe> { Key(1, 1, 0, 0), Key(1.25f, 0, 1, 0), Key(2, 0, 0, 1) });
			// The drawn gradient is read from the private off-screen bitmap by reflection. The
			// pixel should be almost full green, and the range 250 to 255 allows for rounding in
			// the blend.
			Bitmap drawn = (Bitmap)typeof(ColorGradientControl).GetField("m_OffScreenBmp",
				System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(c);
			Assert.InRange(drawn.GetPixel(130, 10).G, 250, 255);
		}

		[Fact]
		public void MinMaxModeDrawsInHsbMode()
		{
			ColorGradientControl c = new ColorGradientControl();
			// AllowHSBMode must be set first, because SetHSBMode is refused without it, as
			// HsbModeIsRefusedUntilAllowed checks.
			c.AllowHSBMode = true;
			c.SetHSBMode(true);

			// Draws the full red, green and blue channels of the default gradient without throwing.
			c.SetMinMaxMode(true);
		}

		[Fact]
		public void HsbConversionsRoundTripAndHandleSectorEdges()
		{
			// Red is the largest channel, so the hue is 60 * (0.5 - 0) / (1 - 0) = 30 degrees.
			// Saturation and brightness come out as percentages, here 100, and alpha passes
			// through unchanged.
			Vector4 hsb = ColorGradientControl.RGBToHSB(new Vector4(1, 0.5f, 0, 0.25f));
			Assert.Equal(new[] { 30f, 100f, 100f, 0.25f }, new[] { hsb.x, hsb.y, hsb.z, hsb.w });

			// Converting back must give the input exactly, so the values are compared without a
			// tolerance.
			Vector4 rgb = ColorGradientControl.HSBToRGB(hsb);
			Assert.Equal(new[] { 1f, 0.5f, 0f, 0.25f }, new[] { rgb.x, rgb.y, rgb.z, rgb.w });

			// 120 degrees opens sector 2: pure green.
			rgb = ColorGradientControl.HSBToRGB(new Vector4(120, 100, 100, 1));
			Assert.Equal(new[] { 0f, 1f, 0f }, new[] { rgb.x, rgb.y, rgb.z });

			// Blue is the maximum channel: hue 4 sectors round, 240 degrees.
			Assert.Equal(240f, ColorGradientControl.RGBToHSB(new Vector4(0, 0, 1, 1)).x);
		}

		[Fact]
		public void UserDelKeyOfMiddleKeyLeavesTheOuterKeys()
		{
			ColorGradientControl c = new ColorGradientControl();
			ColorGradientControl.KeyPeg middle = c.AddColorKey(0.5f, new Vector4(0, 1, 0, 1));

			c.UserDelKey(middle);

			List<Keyframe> keys = c.GetKeyframeData();
			// Only the red and blue ends remain, so no key is left behind at 0.5 after the
			// deletion.
			Assert.Equal(2, keys.Count);
			AssertKey(keys[0], 0, 1, 0, 0);
			AssertKey(keys[1], 1, 0, 0, 1);
		}

		[Fact]
		public void HsbModeIsRefusedUntilAllowed()
		{
			ColorGradientControl c = new ColorGradientControl();
			ColorGradientControl.KeyPeg green = c.AddColorKey(0.5f, new Vector4(0, 1, 0, 1));
			// The HSB copy is set to blue while the RGB stays green, so the peg's colour shows
			// which form the control draws from.
			green.m_KeyData.m_ColorHSB = new Vector4(240, 100, 100, 1);

			c.AllowHSBMode = false;
			c.SetHSBMode(true);
			// While HSB mode is refused, the peg still shows its RGB green; once HSB mode is
			// allowed, it shows the HSB blue.
			Assert.Equal(Color.FromArgb(255, 0, 255, 0), green.m_Panel.BackColor);

			c.AllowHSBMode = true;
			c.SetHSBMode(true);
			Assert.Equal(Color.FromArgb(255, 0, 0, 255), green.m_Panel.BackColor);
		}
	}
}
