// Stand-in for the third-party colour picker Sano.PersonalProjects.ColorPicker.Controls, which no
// package registry serves. Only the members that ColorGradientControl calls are here: the dialog
// hands on to Windows Forms' own ColorDialog and raises ColorChanged with the colour chosen.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Sano.PersonalProjects.ColorPicker.Controls
{
	public delegate void ColorSelectedEventHandler(object sender, ColorSelectedEventArgs e);

	public class ColorSelectedEventArgs : EventArgs
	{
		private Color m_Color;

		public ColorSelectedEventArgs(Color color)
		{
			m_Color = color;
		}

		public Color Color
		{
			get { return m_Color; }
		}
	}

	public class ColorPickerDialog : IDisposable
	{
		private Color m_CurrentColor = Color.White;
		private bool m_UseAlpha = true;

		public event ColorSelectedEventHandler ColorChanged;

		public Color CurrentColor
		{
			get { return m_CurrentColor; }
			set { m_CurrentColor = value; }
		}

		// ColorDialog has no alpha channel: with UseAlpha the current alpha is kept, otherwise the
		// chosen colour is opaque.
		public bool UseAlpha
		{
			get { return m_UseAlpha; }
			set { m_UseAlpha = value; }
		}

		public DialogResult ShowDialog()
		{
			using (ColorDialog dlg = new ColorDialog())
			{
				dlg.FullOpen = true;
				dlg.Color = m_CurrentColor;

				DialogResult result = dlg.ShowDialog();
				if (result == DialogResult.OK)
				{
					m_CurrentColor = Color.FromArgb(m_UseAlpha ? m_CurrentColor.A : 255, dlg.Color);
					if (ColorChanged != null)
						ColorChanged(this, new ColorSelectedEventArgs(m_CurrentColor));
				}
				return result;
			}
		}

		// Drops the ColorChanged handlers, so the dialog no longer holds its caller.
		public void Dispose()
		{
			ColorChanged = null;
		}
	}
}
