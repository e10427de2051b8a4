/*
 * Keeps one open keyframe editor window per keyframe in a static map. The map key is a pipe-joined
 * string of rule name, rule type, property id, event index and evolution index. ShowForm either
 * re-shows the mapped window or asks the data connection for keyframe data; a FormCreator callback
 * then builds a TrackViewerForm, configures it, registers it and shows it. Updates through
 * UpdateKeyframeUI reach only mapped windows, and OnClosed removes a window from the map.
 * FindAndCloseUnusedForms disables every window and asks whether each keyframe still exists,
 * closing those that do not.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ParticleEditor
{
    public class TrackViewerFormBase : ptxForm
    {
        private System.ComponentModel.IContainer components;

        //data required to identify keyframes
        public string m_RuleName = "invalid";
        /// <summary>
        /// These defaults stay until FormCreator copies the real values onto a new window, so a
        /// form created any other way has the id "invalid|-1|0|-1|-1".
        /// </summary>
        public int m_RuleType = -1;
        public uint m_PropertyId;
        public int m_EventIdx = -1;
        public int m_EvoIdx = -1;

        //static map of all the open keyframes
        static Dictionary<String, TrackViewerFormBase> sm_OpenKeyframeMap = new Dictionary<string, TrackViewerFormBase>();

        public TrackViewerFormBase()
        {
            this.InitializeComponent();
        }

        public string GetKeyframeId()
        {
            return GetKeyframeId(m_RuleName, m_RuleType, m_PropertyId, m_EventIdx, m_EvoIdx);
        }

        /// <summary>
        /// Joins the five fields with pipes: rule "smoke", type 2, property 7, event 0 and
        /// evolution -1 give "smoke|2|7|0|-1", which is the key used in sm_OpenKeyframeMap.
        /// </summary>
        public static string GetKeyframeId(string ruleName, int ruleType, uint propertyId, int eventIdx, int evoIdx)
        {
            return ruleName + "|" + ruleType.ToString() + "|" + propertyId.ToString() + "|" + eventIdx.ToString() + "|" + evoIdx.ToString();
        }

        //called when we want to show a form
        public static void ShowForm(string description, string defnName, string ruleName, int ruleType, uint propertyId, int eventIdx, int evoIdx)
        {
            // An open window with the same id is shown and activated instead of a new one being
            // created. Otherwise nothing is created until the answer arrives; if two requests for
            // one id are pending, FinishShowingForm drops the later answer because the id is then
            // already mapped.
            TrackViewerFormBase keyframe = null;
            //look to see if we already have this window open
            if (sm_OpenKeyframeMap.TryGetValue(GetKeyframeId(ruleName, ruleType, propertyId, eventIdx, evoIdx), out keyframe))
            {
                keyframe.Show();
                keyframe.Activate();
                return;
            }

            //we don't have this window open. request data so we can finalize opening a new window
            FormCreator fc = new FormCreator();
            fc.Description = description;
            fc.DefnName = defnName;
            fc.RuleName = ruleName;
            fc.RuleType = ruleType;
            fc.PropertyId = propertyId;
            fc.EventIdx = eventIdx;
            fc.EvoIdx = evoIdx;
            // The FormCreator carries these arguments through to the response callback.
            DataCon.m_SDataCon.RequestKeyframeData(ruleName, ruleType, propertyId, eventIdx, evoIdx, new DataCon.RequestResponse(fc.FinishShowingForm));
        }

        public static void UpdateKeyframeUI(MessageHandling.tcpByteBuffer msg)
        {
            // Reading starts at byte 8 with the five identifying fields, followed by the UI data
            // and the keyframe data, in the same order FinishShowingForm reads them.
            msg.SetReadPos(8);
            string ruleName = msg.Read_const_char();
            int ruleType = msg.Read_s32();
            uint propertyId = msg.Read_u32();
            int eventIdx = msg.Read_s32();
            int evoIdx = msg.Read_s32();

            TrackViewerFormBase keyframe = null;
            // Updates for keyframes with no open window are ignored.
            if (!sm_OpenKeyframeMap.TryGetValue(GetKeyframeId(ruleName, ruleType, propertyId, eventIdx, evoIdx), out keyframe))
            {
                return;
            }

            DataMod.KeyframeUiData uidata = new DataMod.KeyframeUiData();
            DataMod.LoadXmlStruct(msg, uidata);

            DataMod.KeyframeData data = new DataMod.KeyframeData();
            DataMod.LoadXmlStruct(msg, data);

            // ConfigureEditor runs first because it rebuilds the tracks that SetInitialData then
            // fills, so an update replaces all previous points.
            keyframe.ConfigureEditor(uidata);
            keyframe.SetInitialData(data);
        }
        
        //call when the PS is unloaded
        public static void CloseForm()
        {
            
        }

        //finds and closes unused windows
        public static void FindAndCloseUnusedForms()
        {
            // Each window stays disabled until its answer reaches CloseIfUnused, which either
            // re-enables or closes it.
            foreach (TrackViewerFormBase form in sm_OpenKeyframeMap.Values)
            {
                form.Enabled = false;
                DataCon.m_SDataCon.RequestKeyframeExists(form.m_RuleName, form.m_RuleType, form.m_PropertyId, form.m_EventIdx, form.m_EvoIdx, new DataCon.RequestResponse(form.CloseIfUnused));
            }
        }

        //disables all open windows
        public static void DisableAllForms()
        {
            foreach (TrackViewerFormBase form in sm_OpenKeyframeMap.Values)
            {
                form.Enabled = false;
            }
        }

        virtual public void ConfigureEditor(DataMod.KeyframeUiData uidata) { }
        virtual public void SetInitialData(DataMod.KeyframeData data) { }

        /// <summary>
        /// A true answer keeps the window; false closes it, and OnClosed then drops it from the
        /// map.
        /// </summary>
        public void CloseIfUnused(MessageHandling.tcpByteBuffer response)
        {
            // Mono ignores Close on a disabled form, so the form is enabled before either answer.
            this.Enabled = true;
            if (response.Read_bool())
                this.Enabled = true;
            else
                this.Close();
        }

        public static void ShowKeyframe(DataMod.KeyframeSpec key, string description)
        {
            if (key == null)
                return;

            TrackViewerFormBase.ShowForm(description, key.DefnName, key.RuleName, key.RuleType, key.PropertyId, key.EventIdx, key.EvoIdx);
        }

        /// <summary>
        /// Does nothing unless the selected item is a KeyframeSpec; the window title then starts
        /// with an empty description.
        /// </summary>
        public static void ShowKeyframeFromListBox(ListBox box)
        {
            if (box == null)
                return;
            DataMod.KeyframeSpec ks = box.SelectedItem as DataMod.KeyframeSpec;

            if (ks == null)
                return;

            ShowForm("", ks.DefnName, ks.RuleName, ks.RuleType, ks.PropertyId, ks.EventIdx, ks.EvoIdx);
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // Removal uses the form's own fields, which FinishShowingForm set to the same values
            // it used for the map key.
            sm_OpenKeyframeMap.Remove(this.GetKeyframeId());
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Text = "TrackViewerFormBase";
        }

        #endregion

        //function object to use as a response to the data server so we can create windows safely
        class FormCreator
        {
            public string RuleName = "invalid";
            public int RuleType = -1;
            public int EventIdx = -1;
            public int EvoIdx = -1;
            public string DefnName;
            public uint PropertyId;
            public string Description;

            /// <summary>
            /// Builds and registers the window once the answer arrives. It reads UI data and then
            /// keyframe data from the response, configures and fills the editor, and copies the
            /// identifying fields; only then does it add the window to the map and show it.
            /// m_WindowID is set before Show, so ptxForm's Load handler reads the saved position
            /// from that section. Windows sharing a DefnName share one saved position.
            /// </summary>
            public void FinishShowingForm(MessageHandling.tcpByteBuffer response)
            {
                if (sm_OpenKeyframeMap.ContainsKey(GetKeyframeId(RuleName, RuleType, PropertyId, EventIdx, EvoIdx)))
                    return;

                DataMod.KeyframeUiData uidata = new DataMod.KeyframeUiData();
                DataMod.LoadXmlStruct(response, uidata);

                DataMod.KeyframeData data = new DataMod.KeyframeData();
                DataMod.LoadXmlStruct(response, data);
                TrackViewerForm keyframe = new TrackViewerForm();
                keyframe.Text = Description + " " + DefnName;

                keyframe.ConfigureEditor(uidata);
                keyframe.SetInitialData(data);

                keyframe.m_Name = "Keyframe " + DefnName;
                keyframe.m_WindowID = keyframe.GetType().ToString() + " " + DefnName;
                // Non-persistant, so ptxForm lets the close go through and OnClosed removes the
                // window from the map, instead of the window being hidden and kept.
                keyframe.Persistant = false;
                keyframe.m_RuleName = RuleName;
                keyframe.m_RuleType = RuleType;
                keyframe.m_PropertyId = PropertyId;
                keyframe.m_EventIdx = EventIdx;
                keyframe.m_EvoIdx = EvoIdx;

                // As an owned form it stays above the main window and minimizes with it.
                main.m_MainForm.AddOwnedForm(keyframe);

                sm_OpenKeyframeMap.Add(GetKeyframeId(RuleName, RuleType, PropertyId, EventIdx, EvoIdx), keyframe);

                keyframe.Show();
            }
        }
    }
}
