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
		static Keyframe Key(float t, float r, float g, float b)
		{
			Vector4 rgb = new Vector4(r, g, b, 1);
			return new Keyframe(t, rgb, ColorGradientControl.RGBToHSB(rgb));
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
			c.BuildFromData(new List<Keyframe> {
				Key(0, 1, 0, 0), Key(0.25f, 0.5f, 0.5f, 0), Key(0.5f, 0, 1, 0), Key(1, 1, 1, 1) });

			List<Keyframe> keys = c.GetKeyframeData();
			Assert.Equal(3, keys.Count);
			AssertKey(keys[0], 0, 1, 0, 0);
			AssertKey(keys[1], 0.5f, 0, 1, 0);
			AssertKey(keys[2], 1, 1, 1, 1);
		}

		[Fact]
		public void HsbConversionsRoundTripAndHandleSectorEdges()
		{
			Vector4 hsb = ColorGradientControl.RGBToHSB(new Vector4(1, 0.5f, 0, 0.25f));
			Assert.Equal(new[] { 30f, 100f, 100f, 0.25f }, new[] { hsb.x, hsb.y, hsb.z, hsb.w });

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
			Assert.Equal(2, keys.Count);
			AssertKey(keys[0], 0, 1, 0, 0);
			AssertKey(keys[1], 1, 0, 0, 1);
		}

		[Fact]
		public void HsbModeIsRefusedUntilAllowed()
		{
			ColorGradientControl c = new ColorGradientControl();
			ColorGradientControl.KeyPeg green = c.AddColorKey(0.5f, new Vector4(0, 1, 0, 1));
			green.m_KeyData.m_ColorHSB = new Vector4(240, 100, 100, 1);

			c.AllowHSBMode = false;
			c.SetHSBMode(true);
			Assert.Equal(Color.FromArgb(255, 0, 255, 0), green.m_Panel.BackColor);

			c.AllowHSBMode = true;
			c.SetHSBMode(true);
			Assert.Equal(Color.FromArgb(255, 0, 0, 255), green.m_Panel.BackColor);
		}
	}
}
