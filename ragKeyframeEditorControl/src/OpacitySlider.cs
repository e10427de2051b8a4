/*
 * Wraps a 0–255 TrackBar in a fixed, taskbar-less tool window whose OK button gives
 * DialogResult.OK. The slider's ValueChanged handler passes each new position on to OnValueChanged
 * subscribers and does nothing when none are attached.
 */
using System;
using System.Windows.Forms;

namespace ragKeyframeEditorControl
{
	/// <summary>
	/// A small dialog with a 0..255 opacity slider; OnValueChanged is raised as the slider moves.
	/// </summary>
	public class OpacitySlider : System.Windows.Forms.Form
	{
		public class ValueEventArgs : EventArgs
		{
			private int m_Value;

			public int Value { get { return m_Value; } }

			public ValueEventArgs(int value)
			{
				m_Value = value;
			}
		}

		public delegate void ValueChangedEventHandler(object sender, ValueEventArgs e);

		public event ValueChangedEventHandler OnValueChanged;

		private System.Windows.Forms.TrackBar m_Slider;
		private System.Windows.Forms.Button m_ButtonOK;

		public int Value
		{
			get { return m_Slider.Value; }
			// TrackBar throws ArgumentOutOfRangeException for a value outside 0..255, and a value
			// that differs from the current one also raises OnValueChanged.
			set { m_Slider.Value = value; }
		}

		public OpacitySlider()
		{
			InitializeComponent();
		}

		private void m_Slider_ValueChanged(object sender, System.EventArgs e)
		{
			if (OnValueChanged != null)
				OnValueChanged(this, new ValueEventArgs(m_Slider.Value));
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.m_Slider = new System.Windows.Forms.TrackBar();
			this.m_ButtonOK = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.m_Slider)).BeginInit();
			this.SuspendLayout();
			// 
			// m_Slider
			// 
			this.m_Slider.Location = new System.Drawing.Point(8, 8);
			this.m_Slider.Maximum = 255;
			this.m_Slider.Name = "m_Slider";
			this.m_Slider.Size = new System.Drawing.Size(264, 45);
			this.m_Slider.TabIndex = 0;
			this.m_Slider.TickFrequency = 16;
			this.m_Slider.ValueChanged += new System.EventHandler(this.m_Slider_ValueChanged);
			// 
			// m_ButtonOK
			// 
			this.m_ButtonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.m_ButtonOK.Location = new System.Drawing.Point(280, 12);
			this.m_ButtonOK.Name = "m_ButtonOK";
			this.m_ButtonOK.Size = new System.Drawing.Size(48, 23);
			this.m_ButtonOK.TabIndex = 1;
			this.m_ButtonOK.Text = "OK";
			// 
			// OpacitySlider
			// 
			this.AcceptButton = this.m_ButtonOK;
			this.ClientSize = new System.Drawing.Size(336, 56);
			this.Controls.Add(this.m_Slider);
			this.Controls.Add(this.m_ButtonOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "OpacitySlider";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Opacity";
			((System.ComponentModel.ISupportInitialize)(this.m_Slider)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
