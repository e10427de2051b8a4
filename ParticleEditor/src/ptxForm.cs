/*
 * Restores a window's position and size from an ini section named by m_WindowID when it loads, and
 * writes them back when it closes. It walks the whole control tree so nested ptxSubSection
 * controls load and save their own settings too. Persistant windows cancel every close and hide
 * instead; non-persistant ones close normally. A cancelled close never reaches FormClosed, so only
 * non-persistant windows save through this path, and only if LoadConfigData has run.
 */
using System;
using System.Windows.Forms;

namespace ParticleEditor
{
    public class ptxForm : Form
    {
        //ASSUMES CONFIG FILE IN CURRENT DIRECTORY
        public static Ini.IniFile m_ConfigFile = new Ini.IniFile("rmptfx.ini");

        public string m_WindowID = "";
        public string m_Name = "";

        /// <summary>
        /// Cleared when the user closes a persistant window; here only the ShowOnLoad property
        /// reads it.
        /// </summary>
        private bool m_ShowOnLoad = true;
        
        //whether a window is persistant or not. For instance the particle browser should be 
        // persistant while the curve/keyframe editors shouldn't be persistant. When 
        // persistant the windows are never destroyed, simply hidden. When 
        // not they're properly destroyed
        //
        // this way the editor windows will reflect changes made outside of 
        // the editor whereas the browser can persist between infrequent game 
        // launches
        private bool m_Persistant = true;
        private System.ComponentModel.IContainer components;
        public bool ShowOnLoad
        {
            get
            {
                return m_ShowOnLoad;
            }
            set
            {
                m_ShowOnLoad = value;
            }
        }

        public bool Persistant
        {
            get
            {
                return m_Persistant;
            }
            set
            {
                m_Persistant = value;
            }
        }

        public ptxForm()
        {
            InitializeComponent();
        }

        //re-loads all the sub setting that have changed since main startup
        virtual protected void LoadConfigData()
        {
            // Each key falls back to the current value as text, so a missing key leaves the value
            // unchanged, while a stored value that is not an integer makes int.Parse throw. Width
            // and height are skipped for FixedToolWindow forms, matching SaveConfigData.
            Top = int.Parse(m_ConfigFile.IniReadValueDefault(m_WindowID, "TOP", this.Top.ToString()));
            Left = int.Parse(m_ConfigFile.IniReadValueDefault(m_WindowID, "LEFT", this.Left.ToString()));

            if (this.FormBorderStyle != FormBorderStyle.FixedToolWindow)
            {
                Width = int.Parse(m_ConfigFile.IniReadValueDefault(m_WindowID, "WIDTH", this.Width.ToString()));
                Height = int.Parse(m_ConfigFile.IniReadValueDefault(m_WindowID, "HEIGHT", this.Height.ToString()));
            }

            for (int idx = 0; idx < this.Controls.Count; ++idx)
                LoadControl(this.Controls[idx]);

            loaded = true;
        }

        //saves all the new sub settings before main shutdown
        virtual protected void SaveConfigData()
        {
            m_ConfigFile.IniWriteValue(m_WindowID, "TOP", this.Top.ToString());
            m_ConfigFile.IniWriteValue(m_WindowID, "Left", this.Left.ToString());

            if (this.FormBorderStyle != FormBorderStyle.FixedToolWindow)
            {
                m_ConfigFile.IniWriteValue(m_WindowID, "WIDTH", this.Width.ToString());
                m_ConfigFile.IniWriteValue(m_WindowID, "HEIGHT", this.Height.ToString());
            }

            for (int idx = 0; idx < this.Controls.Count; ++idx)
                SaveControl(this.Controls[idx]);
        }

        /// <summary>
        /// Depth-first walk: a ptxSubSection saves itself before its children, and other controls
        /// are only searched for nested subsections.
        /// </summary>
        protected void SaveControl(Control c)
        {
            if (c is ptxSubSection)
            {
                (c as ptxSubSection).SaveConfigData(m_ConfigFile);

                //save subitems since they might be ptxSubSections too
                for (int j = 0; j < c.Controls.Count; ++j)
                    this.SaveControl(c.Controls[j]);

                return;
            }
            else
            {
                for (int j = 0; j < c.Controls.Count; ++j)
                    this.SaveControl(c.Controls[j]);
            }
        }

        protected void LoadControl(Control c)
        {
            if (c is ptxSubSection)
            {
                (c as ptxSubSection).LoadConfigData(m_ConfigFile);

                //load subitems since they might be ptxSubSections too
                for (int j = 0; j < c.Controls.Count; ++j)
                    this.LoadControl(c.Controls[j]);

                return;
            }
            else
            {
                //load subitems to see whether they are subsections
                for (int j = 0; j < c.Controls.Count; ++j)
                    this.LoadControl(c.Controls[j]);
            }
        }

        /// <summary>
        /// Set at the end of LoadConfigData, so a form that never loaded does not write its current
        /// defaults over saved settings.
        /// </summary>
        private bool loaded = false;

        private void ptxForm_Load(object sender, EventArgs e)
        {
            LoadConfigData();
        }

        private void ptxForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if(this.m_Persistant == false)
            {
                return;
            }
            // The close is cancelled for every close reason, not only a user close; only a user
            // close also clears m_ShowOnLoad before the window is hidden.
            e.Cancel = true;
            if (e.CloseReason == CloseReason.UserClosing)
            {
                m_ShowOnLoad = false;
            }
            Hide();
        }

        private void ptxForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (loaded == true)
            {
                SaveConfigData();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ptxForm));
            this.SuspendLayout();
            // 
            // ptxForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(292, 273);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "ptxForm";
            this.Text = "ptxForm";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ptxForm_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.ptxForm_FormClosed);
            this.Load += new System.EventHandler(this.ptxForm_Load);
            this.ResumeLayout(false);

        }
    }
}
