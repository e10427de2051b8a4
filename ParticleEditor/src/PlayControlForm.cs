/*
 * Tool window of playback settings for the effect chosen in the main window. Nearly every input
 * shares Setting_Changed, which records the orientation index and then calls SendPlayControl with
 * no arguments. The four buttons and the names checkbox each send one event. Three of those events
 * name the effect through m_CurEffectName, which the main window sets when an effect is selected
 * or displayed.
 */
using System;
using System.Windows.Forms;

namespace ParticleEditor
{
    /// <summary>
    /// How the game plays the selected effect; every change is sent at once.
    /// </summary>
    public class PlayControlForm : ptxForm
    {
        public string m_CurEffectName = "";
        /// <summary>
        /// Index into the orientation combo's three items, with 0 for the XY plane; only
        /// Setting_Changed updates it.
        /// </summary>
        public int m_AnimateOrientation = 0;

        public NumericUpDown m_TimeScalar;
        public CheckBox m_CheckRepeat;
        public NumericUpDown m_RepeatTime;
        public RadioButton m_RadioSCam;
        public RadioButton m_RadioWPos;
        public NumericUpDown m_CamStartDist;
        public NumericUpDown m_WPosX;
        public NumericUpDown m_WPosY;
        public NumericUpDown m_WPosZ;
        public CheckBox m_CheckAnimateEffect;
        public TrackBar m_SliderAnimateSpeed;
        public TrackBar m_SliderAnimateDist;
        public ComboBox m_ComboOrientation;
        public Button m_ButtonStart;
        public Button m_ButtonReset;
        public Button m_ButtonResetAll;
        public Button m_ButtonFreezeScale;
        public CheckBox m_CheckShowNames;
        private Label m_LabelTimeScalar;
        private Label m_LabelAnimateSpeed;
        private Label m_LabelAnimateDist;

        public PlayControlForm()
        {
            InitializeComponent();
            m_WindowID = "PlayControl";
        }

        /// <summary>
        /// m_RadioWPos has no handler of its own. Picking it unchecks m_RadioSCam, and that radio's
        /// CheckedChanged still lands here.
        /// </summary>
        private void Setting_Changed(object sender, EventArgs e)
        {
            m_AnimateOrientation = m_ComboOrientation.SelectedIndex;
            DataCon.m_SDataCon.SendPlayControl();
        }

        private void m_ButtonStart_Click(object sender, EventArgs e)
        {
            DataCon.m_SDataCon.SendStartEffectEvent(m_CurEffectName);
        }

        private void m_ButtonReset_Click(object sender, EventArgs e)
        {
            DataCon.m_SDataCon.SendResetEvent(m_CurEffectName);
        }

        private void m_ButtonResetAll_Click(object sender, EventArgs e)
        {
            // Uses the SendResetEvent overload without a name, unlike the Reset button.
            DataCon.m_SDataCon.SendResetEvent();
        }

        private void m_ButtonFreezeScale_Click(object sender, EventArgs e)
        {
            DataCon.m_SDataCon.SendFreezeScaleEvent(m_CurEffectName);
        }

        private void m_CheckShowNames_CheckedChanged(object sender, EventArgs e)
        {
            DataCon.m_SDataCon.SendShowEffectNames(m_CheckShowNames.Checked);
        }

        /// <summary>
        /// Each control's starting value is assigned before its handler is attached, so building
        /// the form sends nothing.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_LabelTimeScalar = new System.Windows.Forms.Label();
            this.m_TimeScalar = new System.Windows.Forms.NumericUpDown();
            this.m_CheckRepeat = new System.Windows.Forms.CheckBox();
            this.m_RepeatTime = new System.Windows.Forms.NumericUpDown();
            this.m_RadioSCam = new System.Windows.Forms.RadioButton();
            this.m_CamStartDist = new System.Windows.Forms.NumericUpDown();
            this.m_RadioWPos = new System.Windows.Forms.RadioButton();
            this.m_WPosX = new System.Windows.Forms.NumericUpDown();
            this.m_WPosY = new System.Windows.Forms.NumericUpDown();
            this.m_WPosZ = new System.Windows.Forms.NumericUpDown();
            this.m_CheckAnimateEffect = new System.Windows.Forms.CheckBox();
            this.m_ComboOrientation = new System.Windows.Forms.ComboBox();
            this.m_LabelAnimateSpeed = new System.Windows.Forms.Label();
            this.m_SliderAnimateSpeed = new System.Windows.Forms.TrackBar();
            this.m_LabelAnimateDist = new System.Windows.Forms.Label();
            this.m_SliderAnimateDist = new System.Windows.Forms.TrackBar();
            this.m_ButtonStart = new System.Windows.Forms.Button();
            this.m_ButtonReset = new System.Windows.Forms.Button();
            this.m_ButtonResetAll = new System.Windows.Forms.Button();
            this.m_ButtonFreezeScale = new System.Windows.Forms.Button();
            this.m_CheckShowNames = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.m_TimeScalar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_RepeatTime)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_CamStartDist)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_WPosX)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_WPosY)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_WPosZ)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_SliderAnimateSpeed)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_SliderAnimateDist)).BeginInit();
            this.SuspendLayout();
            // 
            // m_LabelTimeScalar
            // 
            this.m_LabelTimeScalar.Location = new System.Drawing.Point(8, 10);
            this.m_LabelTimeScalar.Name = "m_LabelTimeScalar";
            this.m_LabelTimeScalar.Size = new System.Drawing.Size(96, 16);
            this.m_LabelTimeScalar.Text = "Time scale";
            // 
            // m_TimeScalar
            // 
            this.m_TimeScalar.DecimalPlaces = 2;
            this.m_TimeScalar.Increment = new decimal(new int[] { 1, 0, 0, 65536 });
            this.m_TimeScalar.Location = new System.Drawing.Point(112, 8);
            this.m_TimeScalar.Maximum = new decimal(new int[] { 10, 0, 0, 0 });
            this.m_TimeScalar.Name = "m_TimeScalar";
            this.m_TimeScalar.Size = new System.Drawing.Size(72, 20);
            this.m_TimeScalar.Value = new decimal(new int[] { 1, 0, 0, 0 });
            this.m_TimeScalar.ValueChanged += new System.EventHandler(this.Setting_Changed);
            // 
            // m_CheckRepeat
            // 
            this.m_CheckRepeat.Location = new System.Drawing.Point(8, 36);
            this.m_CheckRepeat.Name = "m_CheckRepeat";
            this.m_CheckRepeat.Size = new System.Drawing.Size(100, 20);
            this.m_CheckRepeat.Text = "Repeat every";
            this.m_CheckRepeat.CheckedChanged += new System.EventHandler(this.Setting_Changed);
            // 
            // m_RepeatTime
            // 
            this.m_RepeatTime.DecimalPlaces = 1;
            this.m_RepeatTime.Location = new System.Drawing.Point(112, 36);
            this.m_RepeatTime.Name = "m_RepeatTime";
            this.m_RepeatTime.Size = new System.Drawing.Size(72, 20);
            this.m_RepeatTime.Value = new decimal(new int[] { 2, 0, 0, 0 });
            this.m_RepeatTime.ValueChanged += new System.EventHandler(this.Setting_Changed);
            // 
            // m_RadioSCam
            // 
            this.m_RadioSCam.Checked = true;
            this.m_RadioSCam.Location = new System.Drawing.Point(8, 64);
            this.m_RadioSCam.Name = "m_RadioSCam";
            this.m_RadioSCam.Size = new System.Drawing.Size(100, 20);
            this.m_RadioSCam.Text = "From camera";
            this.m_RadioSCam.CheckedChanged += new System.EventHandler(this.Setting_Changed);
            // 
            // m_CamStartDist
            // 
            this.m_CamStartDist.DecimalPlaces = 1;
            this.m_CamStartDist.Location = new System.Drawing.Point(112, 64);
            this.m_CamStartDist.Maximum = new decimal(new int[] { 1000, 0, 0, 0 });
            this.m_CamStartDist.Name = "m_CamStartDist";
            this.m_CamStartDist.Size = new System.Drawing.Size(72, 20);
            this.m_CamStartDist.Value = new decimal(new int[] { 5, 0, 0, 0 });
            this.m_CamStartDist.ValueChanged += new System.EventHandler(this.Setting_Changed);
            // 
            // m_RadioWPos
            // 
            this.m_RadioWPos.Location = new System.Drawing.Point(8, 92);
            this.m_RadioWPos.Name = "m_RadioWPos";
            this.m_RadioWPos.Size = new System.Drawing.Size(100, 20);
            this.m_RadioWPos.Text = "At position";
            // 
            // m_WPosX
            // 
            this.m_WPosX.DecimalPlaces = 1;
            this.m_WPosX.Location = new System.Drawing.Point(112, 92);
            this.m_WPosX.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
            this.m_WPosX.Minimum = new decimal(new int[] { 10000, 0, 0, -2147483648 });
            this.m_WPosX.Name = "m_WPosX";
            this.m_WPosX.Size = new System.Drawing.Size(64, 20);
            this.m_WPosX.ValueChanged += new System.EventHandler(this.Setting_Changed);
            // 
            // m_WPosY
            // 
            this.m_WPosY.DecimalPlaces = 1;
            this.m_WPosY.Location = new System.Drawing.Point(180, 92);
            this.m_WPosY.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
            this.m_WPosY.Minimum = new decimal(new int[] { 10000, 0, 0, -2147483648 });
            this.m_WPosY.Name = "m_WPosY";
            this.m_WPosY.Size = new System.Drawing.Size(64, 20);
            this.m_WPosY.ValueChanged += new System.EventHandler(this.Setting_Changed);
            // 
            // m_WPosZ
            // 
            this.m_WPosZ.DecimalPlaces = 1;
            this.m_WPosZ.Location = new System.Drawing.Point(248, 92);
            this.m_WPosZ.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
            this.m_WPosZ.Minimum = new decimal(new int[] { 10000, 0, 0, -2147483648 });
            this.m_WPosZ.Name = "m_WPosZ";
            this.m_WPosZ.Size = new System.Drawing.Size(64, 20);
            this.m_WPosZ.ValueChanged += new System.EventHandler(this.Setting_Changed);
            // 
            // m_CheckAnimateEffect
            // 
            this.m_CheckAnimateEffect.Location = new System.Drawing.Point(8, 124);
            this.m_CheckAnimateEffect.Name = "m_CheckAnimateEffect";
            this.m_CheckAnimateEffect.Size = new System.Drawing.Size(100, 20);
            this.m_CheckAnimateEffect.Text = "Animate in";
            this.m_CheckAnimateEffect.CheckedChanged += new System.EventHandler(this.Setting_Changed);
            // 
            // m_ComboOrientation
            // 
            this.m_ComboOrientation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_ComboOrientation.Items.AddRange(new object[] { "XY plane", "XZ plane", "YZ plane" });
            this.m_ComboOrientation.Location = new System.Drawing.Point(112, 124);
            this.m_ComboOrientation.Name = "m_ComboOrientation";
            this.m_ComboOrientation.SelectedIndex = 0;
            this.m_ComboOrientation.Size = new System.Drawing.Size(100, 21);
            this.m_ComboOrientation.SelectedIndexChanged += new System.EventHandler(this.Setting_Changed);
            // 
            // m_LabelAnimateSpeed
            // 
            this.m_LabelAnimateSpeed.Location = new System.Drawing.Point(8, 156);
            this.m_LabelAnimateSpeed.Name = "m_LabelAnimateSpeed";
            this.m_LabelAnimateSpeed.Size = new System.Drawing.Size(96, 16);
            this.m_LabelAnimateSpeed.Text = "Speed";
            // 
            // m_SliderAnimateSpeed
            // 
            this.m_SliderAnimateSpeed.Location = new System.Drawing.Point(112, 152);
            this.m_SliderAnimateSpeed.Maximum = 100;
            this.m_SliderAnimateSpeed.Name = "m_SliderAnimateSpeed";
            this.m_SliderAnimateSpeed.Size = new System.Drawing.Size(200, 45);
            this.m_SliderAnimateSpeed.TickFrequency = 10;
            this.m_SliderAnimateSpeed.Value = 10;
            this.m_SliderAnimateSpeed.ValueChanged += new System.EventHandler(this.Setting_Changed);
            // 
            // m_LabelAnimateDist
            // 
            this.m_LabelAnimateDist.Location = new System.Drawing.Point(8, 200);
            this.m_LabelAnimateDist.Name = "m_LabelAnimateDist";
            this.m_LabelAnimateDist.Size = new System.Drawing.Size(96, 16);
            this.m_LabelAnimateDist.Text = "Distance";
            // 
            // m_SliderAnimateDist
            // 
            this.m_SliderAnimateDist.Location = new System.Drawing.Point(112, 196);
            this.m_SliderAnimateDist.Maximum = 100;
            this.m_SliderAnimateDist.Name = "m_SliderAnimateDist";
            this.m_SliderAnimateDist.Size = new System.Drawing.Size(200, 45);
            this.m_SliderAnimateDist.TickFrequency = 10;
            this.m_SliderAnimateDist.Value = 5;
            this.m_SliderAnimateDist.ValueChanged += new System.EventHandler(this.Setting_Changed);
            // 
            // m_ButtonStart
            // 
            this.m_ButtonStart.Location = new System.Drawing.Point(8, 248);
            this.m_ButtonStart.Name = "m_ButtonStart";
            this.m_ButtonStart.Size = new System.Drawing.Size(72, 23);
            this.m_ButtonStart.Text = "Start";
            this.m_ButtonStart.Click += new System.EventHandler(this.m_ButtonStart_Click);
            // 
            // m_ButtonReset
            // 
            this.m_ButtonReset.Location = new System.Drawing.Point(84, 248);
            this.m_ButtonReset.Name = "m_ButtonReset";
            this.m_ButtonReset.Size = new System.Drawing.Size(72, 23);
            this.m_ButtonReset.Text = "Reset";
            this.m_ButtonReset.Click += new System.EventHandler(this.m_ButtonReset_Click);
            // 
            // m_ButtonResetAll
            // 
            this.m_ButtonResetAll.Location = new System.Drawing.Point(160, 248);
            this.m_ButtonResetAll.Name = "m_ButtonResetAll";
            this.m_ButtonResetAll.Size = new System.Drawing.Size(72, 23);
            this.m_ButtonResetAll.Text = "Reset All";
            this.m_ButtonResetAll.Click += new System.EventHandler(this.m_ButtonResetAll_Click);
            // 
            // m_ButtonFreezeScale
            // 
            this.m_ButtonFreezeScale.Location = new System.Drawing.Point(236, 248);
            this.m_ButtonFreezeScale.Name = "m_ButtonFreezeScale";
            this.m_ButtonFreezeScale.Size = new System.Drawing.Size(80, 23);
            this.m_ButtonFreezeScale.Text = "Freeze Scale";
            this.m_ButtonFreezeScale.Click += new System.EventHandler(this.m_ButtonFreezeScale_Click);
            // 
            // m_CheckShowNames
            // 
            this.m_CheckShowNames.Location = new System.Drawing.Point(8, 280);
            this.m_CheckShowNames.Name = "m_CheckShowNames";
            this.m_CheckShowNames.Size = new System.Drawing.Size(160, 20);
            this.m_CheckShowNames.Text = "Show Effect Names";
            this.m_CheckShowNames.CheckedChanged += new System.EventHandler(this.m_CheckShowNames_CheckedChanged);
            // 
            // PlayControlForm
            // 
            this.ClientSize = new System.Drawing.Size(324, 308);
            this.Controls.Add(this.m_LabelTimeScalar);
            this.Controls.Add(this.m_TimeScalar);
            this.Controls.Add(this.m_CheckRepeat);
            this.Controls.Add(this.m_RepeatTime);
            this.Controls.Add(this.m_RadioSCam);
            this.Controls.Add(this.m_CamStartDist);
            this.Controls.Add(this.m_RadioWPos);
            this.Controls.Add(this.m_WPosX);
            this.Controls.Add(this.m_WPosY);
            this.Controls.Add(this.m_WPosZ);
            this.Controls.Add(this.m_CheckAnimateEffect);
            this.Controls.Add(this.m_ComboOrientation);
            this.Controls.Add(this.m_LabelAnimateSpeed);
            this.Controls.Add(this.m_SliderAnimateSpeed);
            this.Controls.Add(this.m_LabelAnimateDist);
            this.Controls.Add(this.m_SliderAnimateDist);
            this.Controls.Add(this.m_ButtonStart);
            this.Controls.Add(this.m_ButtonReset);
            this.Controls.Add(this.m_ButtonResetAll);
            this.Controls.Add(this.m_ButtonFreezeScale);
            this.Controls.Add(this.m_CheckShowNames);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "PlayControlForm";
            this.Text = "Play Control";
            ((System.ComponentModel.ISupportInitialize)(this.m_TimeScalar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_RepeatTime)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_CamStartDist)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_WPosX)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_WPosY)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_WPosZ)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_SliderAnimateSpeed)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_SliderAnimateDist)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
