/*
 * Progress dialog for Save All, fed by LoadFromByteBuffer and hidden by Finish or Stop, so the
 * same window can be reused. Cancel only relabels the dialog and asks DataCon to cancel, and the
 * next update replaces that text.
 */
using System;
using System.Windows.Forms;
using MessageHandling;

namespace ParticleEditor
{
    /// <summary>
    /// Shows the game's progress through Save All; Cancel asks the game to stop.
    /// </summary>
    public class SavingPopup : Form
    {
        private ProgressBar m_Progress;
        private Label m_LabelName;
        private Button m_ButtonCancel;

        public SavingPopup()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Reads the number saved so far, the total and the name being saved.
        /// </summary>
        public void LoadFromByteBuffer(tcpByteBuffer msg)
        {
            // Fields are read in this order: two 32-bit ints, then a string.
            int saved = msg.Read_s32();
            int total = msg.Read_s32();
            string name = msg.Read_const_char();

            // Maximum is set first and is at least 1, and only then is Value clamped into range.
            // For example, saved 7 of total 5 shows a full bar, and total 0 gives a maximum of 1.
            m_Progress.Maximum = Math.Max(total, 1);
            m_Progress.Value = Math.Min(Math.Max(saved, 0), m_Progress.Maximum);
            m_LabelName.Text = "Saving " + name + " (" + saved + " of " + total + ")";
            if (!Visible)
                Show();
        }

        public void Finish()
        {
            Hide();
        }

        public void Stop()
        {
            Hide();
        }

        private void m_ButtonCancel_Click(object sender, EventArgs e)
        {
            m_LabelName.Text = "Cancelling...";
            DataCon.m_SDataCon.CancelSaveAll();
        }

        private void InitializeComponent()
        {
            this.m_Progress = new System.Windows.Forms.ProgressBar();
            this.m_LabelName = new System.Windows.Forms.Label();
            this.m_ButtonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // m_Progress
            // 
            this.m_Progress.Location = new System.Drawing.Point(8, 32);
            this.m_Progress.Name = "m_Progress";
            this.m_Progress.Size = new System.Drawing.Size(304, 20);
            // 
            // m_LabelName
            // 
            this.m_LabelName.Location = new System.Drawing.Point(8, 8);
            this.m_LabelName.Name = "m_LabelName";
            this.m_LabelName.Size = new System.Drawing.Size(304, 20);
            this.m_LabelName.Text = "Saving...";
            // 
            // m_ButtonCancel
            // 
            this.m_ButtonCancel.Location = new System.Drawing.Point(120, 60);
            this.m_ButtonCancel.Name = "m_ButtonCancel";
            this.m_ButtonCancel.Size = new System.Drawing.Size(80, 23);
            this.m_ButtonCancel.Text = "Cancel";
            this.m_ButtonCancel.Click += new System.EventHandler(this.m_ButtonCancel_Click);
            // 
            // SavingPopup
            // 
            this.ClientSize = new System.Drawing.Size(320, 92);
            this.ControlBox = false;
            this.Controls.Add(this.m_Progress);
            this.Controls.Add(this.m_LabelName);
            this.Controls.Add(this.m_ButtonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "SavingPopup";
            this.ShowInTaskbar = false;
            this.Text = "Save All";
            this.ResumeLayout(false);
        }
    }
}
