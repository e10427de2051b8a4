/*
 * Main builds the gradient control and its window, then runs the message loop; PrintKeys, hooked
 * to both change events, reads the sender's whole keyframe list each time either event fires.
 */
using System;
using System.Windows.Forms;
using ragKeyframeEditorControl;

namespace GradientExample
{
	/// <summary>
	/// Shows a ColorGradientControl and prints its keys after every colour or position change.
	/// </summary>
	static class Program
	{
		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();

			ColorGradientControl gradient = new ColorGradientControl();
			gradient.OnPegColorChanged += new ColorGradientControl.ColorGradientEventHandler(PrintKeys);
			gradient.OnPegLocationChanged += new ColorGradientControl.ColorGradientEventHandler(PrintKeys);

			Form form = new Form();
			form.Text = "ColorGradientControl example";
			// The client area takes the control's size, so the control fills the window exactly.
			form.ClientSize = gradient.Size;
			form.Controls.Add(gradient);

			Application.Run(form);
		}

		static void PrintKeys(object sender, ColorGradientControl.ColorGradientEventArgs e)
		{
			// Keys come from the sender cast back to the control, not from the event arguments.
			foreach (ColorGradientControl.Keyframe k in ((ColorGradientControl)sender).GetKeyframeData())
			{
				Console.WriteLine("time {0:0.000}  rgba {1:0.000} {2:0.000} {3:0.000} {4:0.000}",
					k.m_Time, k.m_ColorRGB.x, k.m_ColorRGB.y, k.m_ColorRGB.z, k.m_ColorRGB.w);
			}
			// A blank line separates one change's dump from the next.
			Console.WriteLine();
		}
	}
}
