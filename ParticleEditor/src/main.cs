/*
 * Main editor window for the effect, emitter and particle rules held by a game reached over TCP.
 * User actions become DataCon requests or sends, and these name the rule through m_CurEffect,
 * m_CurEmitter or m_CurPtxRule. Selecting a list row records that name and asks the game for the
 * rule's info. The public Build, Update and Display methods refill controls from the data model,
 * raising m_Updating around each fill so the change handlers, which all test it, send nothing
 * back. The constructor wires this window, its DataCon and the two helper windows together.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using MessageHandling;

namespace ParticleEditor
{
    /// <summary>
    /// The editor's main window: the connection, the three rule lists with the shown rule's fields,
    /// and the profile view. Changes are sent to the game at once; the game answers with the
    /// changed lists and rules.
    /// </summary>
    public class main : ptxForm
    {
        /// <summary>
        /// Assigned in the constructor; as a static field it refers to the last main window built.
        /// </summary>
        public static main m_MainForm = null;

        /// <summary>
        /// Created in the constructor. This window writes its m_CurEffectName whenever an effect is
        /// selected or displayed, and closes it in FormClosed.
        /// </summary>
        public PlayControlForm m_PlayControlForm;
        /// <summary>
        /// Shown by the Save All menu item before the request is sent.
        /// </summary>
        public SavingPopup m_SavingPopup;
        /// <summary>
        /// Built in the constructor from this window and m_TcpClient; every request and send in
        /// this class goes through it.
        /// </summary>
        public DataCon m_DataCon;

        // Rule types as RequestSave and KeyframeSpec take them.
        private const int kRuleEffect = 0;
        private const int kRuleEmitter = 1;
        /// <summary>
        /// LoadRule treats every type other than the effect and emitter values as a particle rule.
        /// </summary>
        private const int kRulePtx = 2;

        // Set while the window fills its controls, so that their change events send nothing.
        private bool m_Updating = false;
        /// <summary>
        /// Name of the rule shown on each tab, empty until one is selected or displayed. Buttons
        /// send these names as they stand, so before any selection they carry an empty string,
        /// which AskRename turns into null.
        /// </summary>
        private string m_CurEffect = "";
        private string m_CurEmitter = "";
        private string m_CurPtxRule = "";

        private System.Windows.Forms.MenuStrip m_Menu;
        private System.Windows.Forms.StatusStrip m_Status;
        private System.Windows.Forms.ToolStripStatusLabel m_LabelStatus;
        /// <summary>
        /// Created in InitializeComponent, which also attaches its OnConnect and OnDisconnect
        /// handlers; Connect uses its current Address and Port as defaults.
        /// </summary>
        private ParticleEditor.tcpComClient m_TcpClient;
        private System.Windows.Forms.TabControl m_Tabs;
        private System.Windows.Forms.TabPage m_TabEffects;
        private System.Windows.Forms.TabPage m_TabEmitters;
        private System.Windows.Forms.TabPage m_TabPtxRules;
        private System.Windows.Forms.TabPage m_TabProfile;
        private ParticleEditor.ptxSubSection m_SectionEffects;
        private System.Windows.Forms.ListBox m_ListEffects;
        private System.Windows.Forms.FlowLayoutPanel m_PanelEffectsButtons;
        private System.Windows.Forms.Button m_ButtonEffectNew;
        private System.Windows.Forms.Button m_ButtonEffectRename;
        private System.Windows.Forms.Button m_ButtonEffectRemove;
        private System.Windows.Forms.Button m_ButtonEffectSave;
        private System.Windows.Forms.Button m_ButtonEffectSaveDeps;
        private System.Windows.Forms.Button m_ButtonEffectLoad;
        private System.Windows.Forms.Button m_ButtonEffectProfile;
        private System.Windows.Forms.Panel m_PanelEffectsDetails;
        private System.Windows.Forms.Label m_LabelDrawList;
        private System.Windows.Forms.ComboBox m_ComboDrawList;
        private System.Windows.Forms.Label m_LabelDataVolume;
        private System.Windows.Forms.ComboBox m_ComboDataVolume;
        private System.Windows.Forms.Label m_LabelGameFlags;
        private System.Windows.Forms.CheckedListBox m_CheckedListGameFlags;
        private System.Windows.Forms.Label m_LabelEffectKeyframes;
        private System.Windows.Forms.ListBox m_ListEffectKeyframes;
        private System.Windows.Forms.Label m_LabelEvents;
        private System.Windows.Forms.ListBox m_ListEvents;
        private System.Windows.Forms.Button m_ButtonEventNew;
        private System.Windows.Forms.Button m_ButtonEventDelete;
        private System.Windows.Forms.Button m_ButtonEventReorder;
        private System.Windows.Forms.Label m_LabelEvolutions;
        private System.Windows.Forms.ListBox m_ListEvolutions;
        private System.Windows.Forms.Button m_ButtonEvoNew;
        private System.Windows.Forms.Button m_ButtonEvoDelete;
        private System.Windows.Forms.Button m_ButtonEvoSave;
        private System.Windows.Forms.Button m_ButtonEvoLoad;
        private System.Windows.Forms.ListBox m_ListEvoProps;
        private System.Windows.Forms.Button m_ButtonEvoAddProp;
        private System.Windows.Forms.Button m_ButtonEvoDelProp;
        private ParticleEditor.ptxSubSection m_SectionEmitters;
        private System.Windows.Forms.ListBox m_ListEmitters;
        private System.Windows.Forms.FlowLayoutPanel m_PanelEmittersButtons;
        private System.Windows.Forms.Button m_ButtonEmitterNew;
        private System.Windows.Forms.Button m_ButtonEmitterRename;
        private System.Windows.Forms.Button m_ButtonEmitterRemove;
        private System.Windows.Forms.Button m_ButtonEmitterSave;
        private System.Windows.Forms.Button m_ButtonEmitterLoad;
        private System.Windows.Forms.Button m_ButtonEmitterProfile;
        private System.Windows.Forms.Panel m_PanelEmittersDetails;
        private System.Windows.Forms.Label m_LabelEmitterDomain;
        private System.Windows.Forms.ComboBox m_ComboEmitterDomain;
        private System.Windows.Forms.Label m_LabelVelocityDomain;
        private System.Windows.Forms.ComboBox m_ComboVelocityDomain;
        private System.Windows.Forms.CheckBox m_CheckAttractor;
        private System.Windows.Forms.ComboBox m_ComboAttractorDomain;
        private System.Windows.Forms.Label m_LabelEmitterKeyframes;
        private System.Windows.Forms.ListBox m_ListEmitterKeyframes;
        private ParticleEditor.ptxSubSection m_SectionPtxRules;
        private System.Windows.Forms.ListBox m_ListPtxRules;
        private System.Windows.Forms.FlowLayoutPanel m_PanelPtxRulesButtons;
        private System.Windows.Forms.Button m_ButtonPtxNew;
        private System.Windows.Forms.Button m_ButtonPtxClone;
        private System.Windows.Forms.Button m_ButtonPtxRename;
        private System.Windows.Forms.Button m_ButtonPtxRemove;
        private System.Windows.Forms.Button m_ButtonPtxSave;
        private System.Windows.Forms.Button m_ButtonPtxLoad;
        private System.Windows.Forms.Button m_ButtonPtxProfile;
        private System.Windows.Forms.Panel m_PanelPtxRulesDetails;
        private System.Windows.Forms.Label m_LabelBlendSet;
        private System.Windows.Forms.ComboBox m_ComboBlendSet;
        private System.Windows.Forms.Label m_LabelDrawType;
        private System.Windows.Forms.ComboBox m_ComboDrawType;
        private System.Windows.Forms.Label m_LabelTexture;
        private System.Windows.Forms.ComboBox m_ComboTexture;
        private System.Windows.Forms.Label m_LabelFrames;
        private System.Windows.Forms.Label m_LabelShader;
        private System.Windows.Forms.ComboBox m_ComboShader;
        private System.Windows.Forms.Label m_LabelModels;
        private System.Windows.Forms.ListBox m_ListModels;
        private System.Windows.Forms.Button m_ButtonModelAdd;
        private System.Windows.Forms.Button m_ButtonModelRemove;
        private System.Windows.Forms.Label m_LabelBehaviors;
        private System.Windows.Forms.ListBox m_ListBehaviors;
        private System.Windows.Forms.ComboBox m_ComboBehaviorDefs;
        private System.Windows.Forms.Button m_ButtonBehaviorAdd;
        private System.Windows.Forms.Button m_ButtonBehaviorDelete;
        private System.Windows.Forms.Button m_ButtonBehaviorValidate;
        private System.Windows.Forms.Label m_LabelPtxKeyframes;
        private System.Windows.Forms.ListBox m_ListPtxKeyframes;
        private System.Windows.Forms.Button m_ButtonProfileGlobal;
        private System.Windows.Forms.Label m_LabelProfile;
        private System.Windows.Forms.ListBox m_ListProfile;
        private System.Windows.Forms.Label m_LabelProfilePtx;
        private System.Windows.Forms.ListBox m_ListProfilePtx;
        private System.Windows.Forms.ToolStripMenuItem m_MenuFile;
        private System.Windows.Forms.ToolStripMenuItem m_MenuConnect;
        private System.Windows.Forms.ToolStripMenuItem m_MenuDisconnect;
        private System.Windows.Forms.ToolStripMenuItem m_MenuBatchLoad;
        private System.Windows.Forms.ToolStripMenuItem m_MenuLoadEffectList;
        private System.Windows.Forms.ToolStripMenuItem m_MenuSaveEffectList;
        private System.Windows.Forms.ToolStripMenuItem m_MenuSaveAll;
        private System.Windows.Forms.ToolStripMenuItem m_MenuExit;
        private System.Windows.Forms.ToolStripMenuItem m_MenuWindow;
        private System.Windows.Forms.ToolStripMenuItem m_MenuPlayControl;

        public main()
        {
            // InitializeComponent must run first, because it creates m_TcpClient, which DataCon
            // receives in its constructor.
            InitializeComponent();
            m_WindowID = "main";
            Persistant = false;
            m_MainForm = this;
            m_DataCon = new DataCon(this, m_TcpClient);
            // Both helper windows start hidden: the Window menu shows the play control window and
            // Save All shows the popup.
            m_PlayControlForm = new PlayControlForm();
            m_SavingPopup = new SavingPopup();
        }

        #region Connection
        public void Connect()
        {
            // Address and Port come from the Connection section of the config file, falling back
            // to the client's current values. The Port string goes through int.Parse, so a
            // non-numeric value there throws FormatException before Start is reached.
            m_TcpClient.Address = m_ConfigFile.IniReadValueDefault("Connection", "Address", m_TcpClient.Address);
            m_TcpClient.Port = int.Parse(m_ConfigFile.IniReadValueDefault("Connection", "Port", m_TcpClient.Port.ToString()));
            m_TcpClient.Start();
            // Only failure is reported here; the connected message is set in
            // m_TcpClient_OnConnect.
            if (!m_TcpClient.IsConnected())
                m_LabelStatus.Text = "Could not connect to " + m_TcpClient.Address + ":" + m_TcpClient.Port;
        }

        public void Disconnect()
        {
            m_TcpClient.Stop();
        }

        private void m_TcpClient_OnConnect(tcpComClient obj)
        {
            m_LabelStatus.Text = "Connected to " + obj.Address + ":" + obj.Port;
            // First request after connecting: it asks the game for its rule lists.
            m_DataCon.RequestLists();
        }

        private void m_TcpClient_OnDisconnect(tcpComClient obj)
        {
            m_LabelStatus.Text = "Disconnected";
            TrackViewerFormBase.DisableAllForms();
        }

        private void m_MenuConnect_Click(object sender, EventArgs e)
        {
            Connect();
        }

        private void m_MenuDisconnect_Click(object sender, EventArgs e)
        {
            Disconnect();
        }

        private void m_MenuExit_Click(object sender, EventArgs e)
        {
            // Close raises FormClosed, and that handler then closes the play control window.
            Close();
        }

        //persistent windows only hide, so close them as non-persistent to save their settings
        private void main_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Clearing the flag has to come before Close, since the flag decides how that Close is
            // handled.
            m_PlayControlForm.Persistant = false;
            m_PlayControlForm.Close();
        }
        #endregion

        #region Prompts
        /// <summary>
        /// Asks for one line of text; null when cancelled.
        /// </summary>
        protected virtual string Prompt(string caption, string value)
        {
            // Builds a fresh modal dialog on each call, with a text box seeded with value and an
            // OK button. The OK button carries DialogResult.OK, so clicking it ends ShowDialog,
            // and as AcceptButton it makes Enter do the same. Closing the dialog any other way
            // returns null.
            Form dlg = new Form();
            TextBox text = new TextBox();
            Button ok = new Button();
            text.SetBounds(8, 8, 272, 20);
            text.Text = value;
            ok.SetBounds(208, 36, 72, 23);
            ok.Text = "OK";
            ok.DialogResult = DialogResult.OK;
            dlg.Text = caption;
            dlg.ClientSize = new System.Drawing.Size(288, 68);
            dlg.FormBorderStyle = FormBorderStyle.FixedDialog;
            dlg.StartPosition = FormStartPosition.CenterParent;
            dlg.Controls.AddRange(new Control[] { text, ok });
            dlg.AcceptButton = ok;
            // An empty entry counts as cancel: clearing the box and pressing Enter returns null,
            // so callers never receive an empty name.
            return dlg.ShowDialog(this) == DialogResult.OK && text.Text.Length > 0 ? text.Text : null;
        }

        /// <summary>
        /// Asks for files to open, or for one to save; null when cancelled.
        /// </summary>
        protected virtual string[] AskFiles(string caption, bool save, bool multiselect)
        {
            // SaveFileDialog is used when save is true, and multiselect then has no effect.
            // FileNames holds the chosen paths. Callers read files[0], and only batch load reads
            // more than one.
            FileDialog dlg = save ? (FileDialog)new SaveFileDialog() : new OpenFileDialog() { Multiselect = multiselect };
            dlg.Title = caption;
            return dlg.ShowDialog(this) == DialogResult.OK ? dlg.FileNames : null;
        }
        #endregion

        #region Lists
        private void FillList(ListBox box, List<DataMod.dtaObject> list)
        {
            // The selected name is kept so it can be reselected after the refill; if that name is
            // gone from the new list, nothing stays selected.
            string selected = box.SelectedItem as string;
            // The flag stops the selection handlers from requesting rule info while Clear and the
            // reselect change the selection. It is a plain flag, not a counter, and these helpers
            // end by setting it false, so calling one from inside another m_Updating block ends
            // that block early.
            m_Updating = true;
            box.BeginUpdate();
            box.Items.Clear();
            foreach (DataMod.dtaObject o in list)
                box.Items.Add(o.m_Name);
            box.SelectedItem = selected;
            box.EndUpdate();
            m_Updating = false;
            TrackViewerFormBase.FindAndCloseUnusedForms();
        }

        private void FillCombo(ComboBox combo, List<string> items)
        {
            // Clear drops any selection and fires SelectedIndexChanged, and the flag makes the
            // field handlers return. The previous selection is not restored; the Display methods
            // set it again.
            m_Updating = true;
            combo.Items.Clear();
            combo.Items.AddRange(items.ToArray());
            m_Updating = false;
        }

        private void SelectByName(ListBox box, string name)
        {
            // Guarded so that selecting a rule from code does not fire the list handler. Without
            // the guard, that handler would request the rule's info again and lead back to this
            // display.
            m_Updating = true;
            box.SelectedItem = name;
            m_Updating = false;
        }

        private void FillKeyframes(ListBox box, DataMod.dtaRule rule, int ruleType)
        {
            // Builds one KeyframeSpec per keyframe prop of the rule, tagged with the rule's name
            // and type, so a double click hands ShowKeyframeFromListBox a spec naming its rule.
            // EventIdx and EvoIdx are not set here. These lists have no selection handler, so no
            // m_Updating guard is needed.
            box.Items.Clear();
            foreach (DataMod.dtaPtxKeyframeProp p in rule.m_KeyframeProps)
            {
                DataMod.KeyframeSpec ks = new DataMod.KeyframeSpec();
                ks.DefnName = p.m_Name;
                ks.RuleName = rule.m_Name;
                ks.RuleType = ruleType;
                ks.PropertyId = p.m_PropID;
                box.Items.Add(ks);
            }
        }

        public void BuildEffectList()
        {
            // Each rule list rebuild keeps the current selection by name through FillList.
            FillList(m_ListEffects, m_DataCon.m_DataModel.m_EffectRuleList);
        }

        public void BuildEmitterList()
        {
            FillList(m_ListEmitters, m_DataCon.m_DataModel.m_EmitRuleList);
        }

        public void BuildPtxList()
        {
            FillList(m_ListPtxRules, m_DataCon.m_DataModel.m_PtxRuleList);
        }

        public void BuildDomainTypeList()
        {
            // Each combo's items are replaced and its selection cleared; DisplayEmitter sets the
            // selections again.
            FillCombo(m_ComboEmitterDomain, DataMod.m_SDataMod.m_EmitterDomainTypes);
            FillCombo(m_ComboVelocityDomain, DataMod.m_SDataMod.m_VelocityDomainTypes);
            FillCombo(m_ComboAttractorDomain, DataMod.m_SDataMod.m_AttractorDomainTypes);
        }

        public void BuildBlendSetList()
        {
            FillCombo(m_ComboBlendSet, DataMod.m_SDataMod.m_BlendSetList);
        }

        public void BuildDrawTypeList()
        {
            FillCombo(m_ComboDrawType, m_DataCon.m_DataModel.m_DrawTypeList);
            // The behaviour combo is filled directly because it has no change handler. It holds
            // the definition objects that m_ButtonBehaviorAdd_Click casts back to
            // dtaBehaviorDefinition.
            m_ComboBehaviorDefs.Items.Clear();
            m_ComboBehaviorDefs.Items.AddRange(m_DataCon.m_DataModel.m_UpdateBehaviorDefList.ToArray());
        }

        public void UpdateDrawListNames()
        {
            FillCombo(m_ComboDrawList, m_DataCon.m_DataModel.m_DrawListNames);
        }

        public void UpdateDataVolumeTypeNames()
        {
            FillCombo(m_ComboDataVolume, m_DataCon.m_DataModel.m_DataVolumeTypeNames);
            // Item i of the flag list pairs with index i of each effect rule's
            // m_GameSpecificBools, both in DisplayEffect and in the ItemCheck handler.
            m_Updating = true;
            m_CheckedListGameFlags.Items.Clear();
            m_CheckedListGameFlags.Items.AddRange(m_DataCon.m_DataModel.m_GameSpecificDataEffectRuleBoolList.ToArray());
            m_Updating = false;
        }

        private void KeyframeList_DoubleClick(object sender, EventArgs e)
        {
            // Shared by the effect, emitter, particle and evolution keyframe lists, whose items
            // are all KeyframeSpec objects.
            TrackViewerFormBase.ShowKeyframeFromListBox(sender as ListBox);
        }

        private void OnRemoveResponse(tcpByteBuffer response)
        {
            // Reads one bool from the reply. This handler is shared by the remove buttons of all
            // three tabs, and only a false answer changes the status text.
            if (!response.Read_bool())
                m_LabelStatus.Text = "The game did not remove the rule";
        }

        private string AskRename(string name)
        {
            // An empty name means nothing is selected, so no prompt appears; otherwise the prompt
            // starts with the current name.
            return name.Length == 0 ? null : Prompt("Rename " + name, name);
        }

        private void LoadRule(int ruleType)
        {
            string[] files = AskFiles("Load rule", false, false);
            if (files == null)
                return;

            // The chosen file is split into its folder and its name without extension; for
            // example, a/fx/fire.ext gives folder a/fx and name fire.
            string path = Path.GetDirectoryName(files[0]);
            string name = Path.GetFileNameWithoutExtension(files[0]);
            if (ruleType == kRuleEffect)
                m_DataCon.RequestLoadEffectRule(path, name);
            else if (ruleType == kRuleEmitter)
                m_DataCon.RequestLoadEmitRule(path, name);
            else
                m_DataCon.RequestLoadPtxRule(path, name);
        }
        #endregion

        #region Effects
        private void m_ListEffects_SelectedIndexChanged(object sender, EventArgs e)
        {
            // SelectedItem is null when the list is cleared or nothing is selected, and the
            // handler then does nothing.
            string name = m_ListEffects.SelectedItem as string;
            if (m_Updating || name == null)
                return;

            m_CurEffect = name;
            // The play control window gets the new name and the play settings are sent again
            // before the rule info is requested. This handler does not fill the panel;
            // DisplayEffect does that.
            m_PlayControlForm.m_CurEffectName = name;
            m_DataCon.SendPlayControl();
            m_DataCon.RequestEffectInfo(name);
        }

        public void DisplayEffect(string name)
        {
            // Returns without any change when the model has no rule of that name.
            DataMod.dtaEffectRule rule = DataMod.GetEffectRule(name);
            if (rule == null)
                return;

            // Selects the row without firing the list handler, so displaying does not request the
            // info again.
            SelectByName(m_ListEffects, name);
            m_CurEffect = name;
            m_PlayControlForm.m_CurEffectName = name;

            m_Updating = true;
            m_ComboDrawList.SelectedItem = rule.m_DrawListName;
            // An index past the end of the combo's items shows no selection; for example, a type
            // of 3 with two names gives -1.
            m_ComboDataVolume.SelectedIndex = rule.m_DataVolumeType < m_ComboDataVolume.Items.Count ? rule.m_DataVolumeType : -1;
            for (int i = 0; i < m_CheckedListGameFlags.Items.Count; ++i)
                m_CheckedListGameFlags.SetItemChecked(i, i < rule.m_GameSpecificBools.Count && rule.m_GameSpecificBools[i]);
            FillKeyframes(m_ListEffectKeyframes, rule, kRuleEffect);

            m_ListEvents.Items.Clear();
            m_ListEvents.Items.AddRange(rule.m_Events.ToArray());

            // The evolution list holds dtaEvolution objects. The old selected index is reapplied
            // when it is still in range, so the same position stays selected when the rule is
            // redisplayed. With no previous selection, -1 is reapplied and nothing is selected.
            int evo = m_ListEvolutions.SelectedIndex;
            m_ListEvolutions.Items.Clear();
            m_ListEvolutions.Items.AddRange(rule.m_Evolutions.ToArray());
            if (evo < m_ListEvolutions.Items.Count)
                m_ListEvolutions.SelectedIndex = evo;
            m_Updating = false;

            // Called outside the m_Updating block: the evolution selection handler skipped the
            // changes made above, so the prop list is refreshed here.
            ShowEvolutionProps();
        }

        private void EffectField_Changed(object sender, EventArgs e)
        {
            // The model rule is changed in place and then sent by name. Both combos share this
            // handler, so a change to either one writes both fields. No draw list is stored as an
            // empty string, and no data volume as -1.
            DataMod.dtaEffectRule rule = DataMod.GetEffectRule(m_CurEffect);
            if (m_Updating || rule == null)
                return;

            rule.m_DrawListName = m_ComboDrawList.SelectedItem as string ?? "";
            rule.m_DataVolumeType = m_ComboDataVolume.SelectedIndex;
            m_DataCon.SendEffectRule(m_CurEffect);
        }

        private void m_CheckedListGameFlags_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            DataMod.dtaEffectRule rule = DataMod.GetEffectRule(m_CurEffect);
            if (m_Updating || rule == null)
                return;

            // ItemCheck fires before the check state changes, so the new state comes from
            // e.NewValue. The bool list is first padded with false up to the item count so that
            // e.Index is in range; with three flags and one bool, two falses are added.
            while (rule.m_GameSpecificBools.Count < m_CheckedListGameFlags.Items.Count)
                rule.m_GameSpecificBools.Add(false);
            rule.m_GameSpecificBools[e.Index] = e.NewValue == CheckState.Checked;
            m_DataCon.SendEffectRule(m_CurEffect);
        }

        private void m_ButtonEffectNew_Click(object sender, EventArgs e)
        {
            m_DataCon.SendCreateNewEffectRuleEvent(true);
        }

        private void m_ButtonEffectRename_Click(object sender, EventArgs e)
        {
            string newname = AskRename(m_CurEffect);
            if (newname != null)
                m_DataCon.SendRenameEffectRule(m_CurEffect, newname);
        }

        private void m_ButtonEffectRemove_Click(object sender, EventArgs e)
        {
            // Removal targets the highlighted row, not m_CurEffect, and the reply goes to
            // OnRemoveResponse.
            if (m_ListEffects.SelectedItem != null)
                m_DataCon.RequestRemoveEffect((string)m_ListEffects.SelectedItem, new DataCon.RequestResponse(OnRemoveResponse));
        }

        private void m_ButtonEffectSave_Click(object sender, EventArgs e)
        {
            m_DataCon.RequestSave(kRuleEffect, m_CurEffect, false);
        }

        private void m_ButtonEffectSaveDeps_Click(object sender, EventArgs e)
        {
            // Same request as Save but with the last argument true, for the button labelled Save
            // With Dependents.
            m_DataCon.RequestSave(kRuleEffect, m_CurEffect, true);
        }

        private void m_ButtonEffectLoad_Click(object sender, EventArgs e)
        {
            LoadRule(kRuleEffect);
        }

        private void m_ButtonEffectProfile_Click(object sender, EventArgs e)
        {
            m_DataCon.RequestProfilingEffect(m_CurEffect);
        }

        private void m_MenuBatchLoad_Click(object sender, EventArgs e)
        {
            string[] files = AskFiles("Batch load effects", false, true);
            if (files == null)
                return;

            List<string> names = new List<string>();
            foreach (string f in files)
                names.Add(Path.GetFileNameWithoutExtension(f));
            // Every name is sent with the folder of the first file; picking a.ext and b.ext in one
            // folder sends that folder with a and b.
            m_DataCon.RequestBatchLoadEffectRule(Path.GetDirectoryName(files[0]), names);
        }

        private void m_MenuLoadEffectList_Click(object sender, EventArgs e)
        {
            string[] files = AskFiles("Load effect list", false, false);
            if (files != null)
                m_DataCon.RequestLoadEffectList(Path.GetDirectoryName(files[0]), Path.GetFileNameWithoutExtension(files[0]));
        }

        private void m_MenuSaveEffectList_Click(object sender, EventArgs e)
        {
            string[] files = AskFiles("Save effect list", true, false);
            if (files != null)
                m_DataCon.RequestSaveEffectList(Path.GetDirectoryName(files[0]), Path.GetFileNameWithoutExtension(files[0]));
        }

        private void m_MenuSaveAll_Click(object sender, EventArgs e)
        {
            // The popup is shown, owned by this window, before the request goes out;
            // LoadFromByteBuffer also shows it if it is hidden.
            m_SavingPopup.Show(this);
            m_DataCon.RequestSaveAll();
        }

        private void m_ButtonEventNew_Click(object sender, EventArgs e)
        {
            m_DataCon.SendCreateNewTimelineEvent(m_CurEffect, 0, true);
        }

        private void m_ButtonEventDelete_Click(object sender, EventArgs e)
        {
            // The index is the row in m_ListEvents, which DisplayEffect fills in the order of the
            // rule's m_Events.
            if (m_ListEvents.SelectedIndex >= 0)
                m_DataCon.SendDeleteTimeLineEvent(m_CurEffect, m_ListEvents.SelectedIndex);
        }

        private void m_ButtonEventReorder_Click(object sender, EventArgs e)
        {
            m_DataCon.SendReorderTimeLineEvents(m_CurEffect);
        }

        private void m_ListEvolutions_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Skipped during a refill, because DisplayEffect calls ShowEvolutionProps itself
            // afterwards.
            if (!m_Updating)
                ShowEvolutionProps();
        }

        private void ShowEvolutionProps()
        {
            // Cleared first, so the list is empty whenever there is no current effect rule or no
            // selected evolution.
            m_ListEvoProps.Items.Clear();
            DataMod.dtaEffectRule rule = DataMod.GetEffectRule(m_CurEffect);
            DataMod.dtaEvolution evo = m_ListEvolutions.SelectedItem as DataMod.dtaEvolution;
            if (rule == null || evo == null)
                return;

            foreach (DataMod.dtaEvolvedProp p in evo.m_Props)
            {
                // The keyframe prop with the same id supplies the shown name. When none matches,
                // the id itself is used, so prop id 12 shows as 12.
                DataMod.dtaPtxKeyframeProp prop = rule.m_KeyframeProps.Find(k => k.m_PropID == p.m_PropID);
                DataMod.KeyframeSpec ks = new DataMod.KeyframeSpec();
                ks.DefnName = prop != null ? prop.m_Name : p.m_PropID.ToString();
                ks.RuleName = m_CurEffect;
                ks.RuleType = kRuleEffect;
                ks.PropertyId = p.m_PropID;
                // Unlike the specs from FillKeyframes, these carry the event index and the index
                // of the selected evolution.
                ks.EventIdx = p.m_EventIdx;
                ks.EvoIdx = m_ListEvolutions.SelectedIndex;
                m_ListEvoProps.Items.Add(ks);
            }
        }

        private void m_ButtonEvoNew_Click(object sender, EventArgs e)
        {
            string name = Prompt("New evolution", "");
            if (name != null)
                m_DataCon.SendCreateEvolutionEvent(m_CurEffect, name);
        }

        private void m_ButtonEvoDelete_Click(object sender, EventArgs e)
        {
            DataMod.dtaEvolution evo = m_ListEvolutions.SelectedItem as DataMod.dtaEvolution;
            if (evo != null)
                m_DataCon.SendDeleteEvolutionEvent(m_CurEffect, evo.m_Name);
        }

        private void m_ButtonEvoAddProp_Click(object sender, EventArgs e)
        {
            DataMod.dtaEffectRule rule = DataMod.GetEffectRule(m_CurEffect);
            DataMod.dtaEvolution evo = m_ListEvolutions.SelectedItem as DataMod.dtaEvolution;
            // The prop to add is the one selected in the effect keyframe list, looked up again in
            // the rule by its id.
            DataMod.KeyframeSpec ks = m_ListEffectKeyframes.SelectedItem as DataMod.KeyframeSpec;
            if (rule == null || evo == null || ks == null)
                return;

            DataMod.dtaPtxKeyframeProp prop = rule.m_KeyframeProps.Find(k => k.m_PropID == ks.PropertyId);
            m_DataCon.SendAddPropEvolutionEvent(m_CurEffect, evo.m_Name, ks.EventIdx, prop);
        }

        private void m_ButtonEvoDelProp_Click(object sender, EventArgs e)
        {
            DataMod.dtaEvolution evo = m_ListEvolutions.SelectedItem as DataMod.dtaEvolution;
            DataMod.KeyframeSpec ks = m_ListEvoProps.SelectedItem as DataMod.KeyframeSpec;
            if (evo == null || ks == null)
                return;

            // The evolution prop list holds KeyframeSpec objects, so a prop is rebuilt from the
            // spec's name and id only. That name may be the numeric id that ShowEvolutionProps
            // falls back to.
            DataMod.dtaPtxKeyframeProp prop = new DataMod.dtaPtxKeyframeProp();
            prop.m_Name = ks.DefnName;
            prop.m_PropID = ks.PropertyId;
            m_DataCon.SendDelPropEvolutionEvent(m_CurEffect, evo.m_Name, ks.EventIdx, prop);
        }

        private void m_ButtonEvoSave_Click(object sender, EventArgs e)
        {
            DataMod.dtaEvolution evo = m_ListEvolutions.SelectedItem as DataMod.dtaEvolution;
            if (evo == null)
                return;

            string[] files = AskFiles("Save evolution", true, false);
            if (files != null)
                m_DataCon.RequestSaveEvolution(m_CurEffect, m_ListEvolutions.SelectedIndex, evo.m_Name, files[0]);
        }

        private void m_ButtonEvoLoad_Click(object sender, EventArgs e)
        {
            string[] files = AskFiles("Load evolution", false, false);
            // Loads into the position of the selected evolution; with none selected, the index
            // passed is -1.
            if (files != null)
                m_DataCon.RequestLoadEvolution(m_CurEffect, m_ListEvolutions.SelectedIndex, files[0]);
        }
        #endregion

        #region Emitters
        private void m_ListEmitters_SelectedIndexChanged(object sender, EventArgs e)
        {
            string name = m_ListEmitters.SelectedItem as string;
            if (m_Updating || name == null)
                return;

            m_CurEmitter = name;
            // Unlike effect selection, nothing is sent to the play control window.
            m_DataCon.RequestEmitterInfo(name);
        }

        public void DisplayEmitter(string name)
        {
            DataMod.dtaEmitRule rule = DataMod.GetEmitRule(name);
            if (rule == null)
                return;

            SelectByName(m_ListEmitters, name);
            m_CurEmitter = name;

            m_Updating = true;
            m_ComboEmitterDomain.SelectedItem = rule.m_EmitterDomainType;
            m_ComboVelocityDomain.SelectedItem = rule.m_VelocityDomainType;
            // The attractor check mirrors whether the rule has an attractor type, and the
            // attractor combo is enabled to match. The check's own handler is skipped here, so
            // displaying sends no toggle.
            m_CheckAttractor.Checked = rule.m_AttractorDomainType.Length > 0;
            m_ComboAttractorDomain.Enabled = m_CheckAttractor.Checked;
            m_ComboAttractorDomain.SelectedItem = rule.m_AttractorDomainType;
            FillKeyframes(m_ListEmitterKeyframes, rule, kRuleEmitter);
            m_Updating = false;
        }

        private void EmitterField_Changed(object sender, EventArgs e)
        {
            DataMod.dtaEmitRule rule = DataMod.GetEmitRule(m_CurEmitter);
            if (m_Updating || rule == null)
                return;

            rule.m_EmitterDomainType = m_ComboEmitterDomain.SelectedItem as string ?? "";
            rule.m_VelocityDomainType = m_ComboVelocityDomain.SelectedItem as string ?? "";
            // The attractor type is written only when the rule already has one and a domain is
            // selected. Turning an attractor on or off goes through the check box and
            // SendToggleAttractorDomain instead.
            if (rule.m_AttractorDomainType.Length > 0 && m_ComboAttractorDomain.SelectedItem != null)
                rule.m_AttractorDomainType = (string)m_ComboAttractorDomain.SelectedItem;
            m_DataCon.SendEmitterRule(m_CurEmitter);
        }

        private void m_CheckAttractor_CheckedChanged(object sender, EventArgs e)
        {
            // Sends only a toggle, without the new state; neither the model nor the combo's
            // enabled state changes here.
            if (!m_Updating)
                m_DataCon.SendToggleAttractorDomain(m_CurEmitter);
        }

        private void m_ButtonEmitterNew_Click(object sender, EventArgs e)
        {
            m_DataCon.SendCreateNewEmitRuleEvent(true);
        }

        private void m_ButtonEmitterRename_Click(object sender, EventArgs e)
        {
            string newname = AskRename(m_CurEmitter);
            if (newname != null)
                m_DataCon.SendRenameEmitterRule(m_CurEmitter, newname);
        }

        private void m_ButtonEmitterRemove_Click(object sender, EventArgs e)
        {
            if (m_ListEmitters.SelectedItem != null)
                m_DataCon.RequestRemoveEmitter((string)m_ListEmitters.SelectedItem, new DataCon.RequestResponse(OnRemoveResponse));
        }

        private void m_ButtonEmitterSave_Click(object sender, EventArgs e)
        {
            m_DataCon.RequestSave(kRuleEmitter, m_CurEmitter, false);
        }

        private void m_ButtonEmitterLoad_Click(object sender, EventArgs e)
        {
            LoadRule(kRuleEmitter);
        }

        private void m_ButtonEmitterProfile_Click(object sender, EventArgs e)
        {
            m_DataCon.RequestProfilingEmitter(m_CurEmitter);
        }
        #endregion

        #region Particle rules
        private void m_ListPtxRules_SelectedIndexChanged(object sender, EventArgs e)
        {
            string name = m_ListPtxRules.SelectedItem as string;
            if (m_Updating || name == null)
                return;

            m_CurPtxRule = name;
            m_DataCon.RequestPtxRuleInfo(name);
        }

        private void ShowTextureFrames(string texture)
        {
            // Sets the current texture on the static PtxClipRegions, then labels the frame range;
            // for example, it shows Frames 0 - 15 when GetCurrTexNumFrames returns 15. The label
            // is empty only when there is no clip region data at all.
            PtxClipRegions.SetCurrTexIndex(texture);
            m_LabelFrames.Text = PtxClipRegions.m_clipRegionData.Count > 0 ? "Frames 0 - " + PtxClipRegions.GetCurrTexNumFrames() : "";
        }

        public void DisplayPtxRule(string name)
        {
            DataMod.dtaPtxRule rule = DataMod.GetPtxRule(name);
            if (rule == null)
                return;

            SelectByName(m_ListPtxRules, name);
            m_CurPtxRule = name;

            m_Updating = true;
            m_ComboBlendSet.SelectedItem = rule.m_BlendSet;
            m_ComboDrawType.SelectedItem = rule.m_DrawType;
            // The texture list is rebuilt from the clip region data on every display, and the
            // rule's texture is then selected from it.
            m_ComboTexture.Items.Clear();
            foreach (PtxClipRegionData d in PtxClipRegions.m_clipRegionData)
                m_ComboTexture.Items.Add(d.m_textureName);
            m_ComboTexture.SelectedItem = rule.m_TextureName;
            ShowTextureFrames(rule.m_TextureName);

            // Shader and behaviours exist only on the dtaPtxRuleBehavior subtype. For other rules
            // the shader combo shows no selection and the behaviour list stays empty.
            DataMod.dtaPtxRuleBehavior beh = rule as DataMod.dtaPtxRuleBehavior;
            m_ComboShader.Items.Clear();
            m_ComboShader.Items.AddRange(DataMod.m_SDataMod.m_ShaderList.ToArray());
            m_ComboShader.SelectedItem = beh != null ? beh.m_Shader.m_Name : null;
            m_ListModels.Items.Clear();
            m_ListModels.Items.AddRange(rule.m_ModelNames.ToArray());
            m_ListBehaviors.Items.Clear();
            if (beh != null)
                m_ListBehaviors.Items.AddRange(beh.m_Behaviors.ToArray());
            FillKeyframes(m_ListPtxKeyframes, rule, kRulePtx);
            m_Updating = false;
        }

        private void PtxField_Changed(object sender, EventArgs e)
        {
            DataMod.dtaPtxRule rule = DataMod.GetPtxRule(m_CurPtxRule);
            if (m_Updating || rule == null)
                return;

            // The three combos share this handler, so a change to any of them writes all three
            // fields, storing no selection as an empty string. It then refreshes the frame label
            // before sending.
            rule.m_BlendSet = m_ComboBlendSet.SelectedItem as string ?? "";
            rule.m_DrawType = m_ComboDrawType.SelectedItem as string ?? "";
            rule.m_TextureName = m_ComboTexture.SelectedItem as string ?? "";
            ShowTextureFrames(rule.m_TextureName);
            m_DataCon.SendPtxRule(m_CurPtxRule);
        }

        private void m_ComboShader_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The shader change is sent as an event by name; the model rule is not changed here.
            if (!m_Updating && m_ComboShader.SelectedItem != null)
                m_DataCon.SendShaderChangedEvent(m_CurPtxRule, (string)m_ComboShader.SelectedItem);
        }

        private void m_ButtonPtxNew_Click(object sender, EventArgs e)
        {
            m_DataCon.SendCreateNewPtxRuleEvent(0, true);
        }

        private void m_ButtonPtxClone_Click(object sender, EventArgs e)
        {
            // Clone, like Remove, acts on the highlighted row rather than on m_CurPtxRule.
            if (m_ListPtxRules.SelectedItem != null)
                m_DataCon.SendClonePtxRuleEvent((string)m_ListPtxRules.SelectedItem);
        }

        private void m_ButtonPtxRename_Click(object sender, EventArgs e)
        {
            string newname = AskRename(m_CurPtxRule);
            if (newname != null)
                m_DataCon.SendRenamePtxRule(m_CurPtxRule, newname);
        }

        private void m_ButtonPtxRemove_Click(object sender, EventArgs e)
        {
            if (m_ListPtxRules.SelectedItem != null)
                m_DataCon.RequestRemovePtxRule((string)m_ListPtxRules.SelectedItem, new DataCon.RequestResponse(OnRemoveResponse));
        }

        private void m_ButtonPtxSave_Click(object sender, EventArgs e)
        {
            m_DataCon.RequestSave(kRulePtx, m_CurPtxRule, false);
        }

        private void m_ButtonPtxLoad_Click(object sender, EventArgs e)
        {
            LoadRule(kRulePtx);
        }

        private void m_ButtonPtxProfile_Click(object sender, EventArgs e)
        {
            m_DataCon.RequestProfilingPtx(m_CurPtxRule);
        }

        private void m_ButtonModelAdd_Click(object sender, EventArgs e)
        {
            string[] files = AskFiles("Add model", false, false);
            if (files != null)
                m_DataCon.SendPtxRuleAddModelEvent(m_CurPtxRule, Path.GetDirectoryName(files[0]), Path.GetFileNameWithoutExtension(files[0]));
        }

        private void m_ButtonModelRemove_Click(object sender, EventArgs e)
        {
            if (m_ListModels.SelectedItem != null)
                m_DataCon.SendPtxRuleRemoveModelEvent(m_CurPtxRule, (string)m_ListModels.SelectedItem);
        }

        private void m_ButtonBehaviorAdd_Click(object sender, EventArgs e)
        {
            // The combo holds the definition objects from m_UpdateBehaviorDefList, and the game's
            // yes-or-no answer goes to OnAddBehaviorResponse.
            DataMod.dtaBehaviorDefinition def = m_ComboBehaviorDefs.SelectedItem as DataMod.dtaBehaviorDefinition;
            if (def != null)
                m_DataCon.SendAddBehaviorPtxRuleEvent(m_CurPtxRule, def.m_Name, new DataCon.RequestResponse(OnAddBehaviorResponse));
        }

        private void OnAddBehaviorResponse(tcpByteBuffer response)
        {
            if (!response.Read_bool())
                m_LabelStatus.Text = "The game did not add the behaviour";
        }

        private void m_ButtonBehaviorDelete_Click(object sender, EventArgs e)
        {
            if (m_ListBehaviors.SelectedItem != null)
                m_DataCon.SendDelBehaviorPtxRuleEvent(m_CurPtxRule, m_ListBehaviors.SelectedItem.ToString());
        }

        private void m_ButtonBehaviorValidate_Click(object sender, EventArgs e)
        {
            DataMod.dtaPtxBehavior beh = m_ListBehaviors.SelectedItem as DataMod.dtaPtxBehavior;
            if (beh != null)
                m_DataCon.SendValidateBehaviorEvent(beh, m_CurEffect);
        }
        #endregion

        #region Play control and profiles
        private void m_MenuPlayControl_Click(object sender, EventArgs e)
        {
            // Activate brings the window forward when it is already shown.
            m_PlayControlForm.Show();
            m_PlayControlForm.Activate();
        }

        private void m_ButtonProfileGlobal_Click(object sender, EventArgs e)
        {
            m_DataCon.RequestProfilingGlobal();
        }

        private void AddProfileLines(ListBox box, string title, DataMod.dtaProfile profile)
        {
            // A profile with no labels adds nothing, not even its title. m_Values is read at each
            // label's index, so it needs at least as many entries as m_Labels.
            if (profile.m_Labels.Count == 0)
                return;

            box.Items.Add(title);
            for (int i = 0; i < profile.m_Labels.Count; ++i)
                box.Items.Add("    " + profile.m_Labels[i] + ": " + profile.m_Values[i].ToString("0.###"));
        }

        public void UpdateProfile()
        {
            m_ListProfile.Items.Clear();
            // The list is rebuilt from scratch on each call, and the titles use the effect and
            // emitter names current at the time of the call.
            AddProfileLines(m_ListProfile, "Game", DataMod.m_SDataMod.m_ProfileGlobal);
            AddProfileLines(m_ListProfile, "Effect " + m_CurEffect, DataMod.m_SDataMod.m_ProfileEffect);
            AddProfileLines(m_ListProfile, "Emitter " + m_CurEmitter, DataMod.m_SDataMod.m_ProfileEmitter);
        }

        public void UpdateProfilePtx()
        {
            m_ListProfilePtx.Items.Clear();
            AddProfileLines(m_ListProfilePtx, "Particle rule " + m_CurPtxRule, DataMod.m_SDataMod.m_ProfilePtx);
        }
        #endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// Mostly layout, plus the handler wiring: every list, combo and button handler above is
        /// attached here, and the tcp client's OnConnect and OnDisconnect near the end.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_Menu = new System.Windows.Forms.MenuStrip();
            this.m_Status = new System.Windows.Forms.StatusStrip();
            this.m_LabelStatus = new System.Windows.Forms.ToolStripStatusLabel();
            this.m_TcpClient = new ParticleEditor.tcpComClient();
            this.m_Tabs = new System.Windows.Forms.TabControl();
            this.m_TabEffects = new System.Windows.Forms.TabPage();
            this.m_TabEmitters = new System.Windows.Forms.TabPage();
            this.m_TabPtxRules = new System.Windows.Forms.TabPage();
            this.m_TabProfile = new System.Windows.Forms.TabPage();
            this.m_SectionEffects = new ParticleEditor.ptxSubSection();
            this.m_ListEffects = new System.Windows.Forms.ListBox();
            this.m_PanelEffectsButtons = new System.Windows.Forms.FlowLayoutPanel();
            this.m_ButtonEffectNew = new System.Windows.Forms.Button();
            this.m_ButtonEffectRename = new System.Windows.Forms.Button();
            this.m_ButtonEffectRemove = new System.Windows.Forms.Button();
            this.m_ButtonEffectSave = new System.Windows.Forms.Button();
            this.m_ButtonEffectSaveDeps = new System.Windows.Forms.Button();
            this.m_ButtonEffectLoad = new System.Windows.Forms.Button();
            this.m_ButtonEffectProfile = new System.Windows.Forms.Button();
            this.m_PanelEffectsDetails = new System.Windows.Forms.Panel();
            this.m_LabelDrawList = new System.Windows.Forms.Label();
            this.m_ComboDrawList = new System.Windows.Forms.ComboBox();
            this.m_LabelDataVolume = new System.Windows.Forms.Label();
            this.m_ComboDataVolume = new System.Windows.Forms.ComboBox();
            this.m_LabelGameFlags = new System.Windows.Forms.Label();
            this.m_CheckedListGameFlags = new System.Windows.Forms.CheckedListBox();
            this.m_LabelEffectKeyframes = new System.Windows.Forms.Label();
            this.m_ListEffectKeyframes = new System.Windows.Forms.ListBox();
            this.m_LabelEvents = new System.Windows.Forms.Label();
            this.m_ListEvents = new System.Windows.Forms.ListBox();
            this.m_ButtonEventNew = new System.Windows.Forms.Button();
            this.m_ButtonEventDelete = new System.Windows.Forms.Button();
            this.m_ButtonEventReorder = new System.Windows.Forms.Button();
            this.m_LabelEvolutions = new System.Windows.Forms.Label();
            this.m_ListEvolutions = new System.Windows.Forms.ListBox();
            this.m_ButtonEvoNew = new System.Windows.Forms.Button();
            this.m_ButtonEvoDelete = new System.Windows.Forms.Button();
            this.m_ButtonEvoSave = new System.Windows.Forms.Button();
            this.m_ButtonEvoLoad = new System.Windows.Forms.Button();
            this.m_ListEvoProps = new System.Windows.Forms.ListBox();
            this.m_ButtonEvoAddProp = new System.Windows.Forms.Button();
            this.m_ButtonEvoDelProp = new System.Windows.Forms.Button();
            this.m_SectionEmitters = new ParticleEditor.ptxSubSection();
            this.m_ListEmitters = new System.Windows.Forms.ListBox();
            this.m_PanelEmittersButtons = new System.Windows.Forms.FlowLayoutPanel();
            this.m_ButtonEmitterNew = new System.Windows.Forms.Button();
            this.m_ButtonEmitterRename = new System.Windows.Forms.Button();
            this.m_ButtonEmitterRemove = new System.Windows.Forms.Button();
            this.m_ButtonEmitterSave = new System.Windows.Forms.Button();
            this.m_ButtonEmitterLoad = new System.Windows.Forms.Button();
            this.m_ButtonEmitterProfile = new System.Windows.Forms.Button();
            this.m_PanelEmittersDetails = new System.Windows.Forms.Panel();
            this.m_LabelEmitterDomain = new System.Windows.Forms.Label();
            this.m_ComboEmitterDomain = new System.Windows.Forms.ComboBox();
            this.m_LabelVelocityDomain = new System.Windows.Forms.Label();
            this.m_ComboVelocityDomain = new System.Windows.Forms.ComboBox();
            this.m_CheckAttractor = new System.Windows.Forms.CheckBox();
            this.m_ComboAttractorDomain = new System.Windows.Forms.ComboBox();
            this.m_LabelEmitterKeyframes = new System.Windows.Forms.Label();
            this.m_ListEmitterKeyframes = new System.Windows.Forms.ListBox();
            this.m_SectionPtxRules = new ParticleEditor.ptxSubSection();
            this.m_ListPtxRules = new System.Windows.Forms.ListBox();
            this.m_PanelPtxRulesButtons = new System.Windows.Forms.FlowLayoutPanel();
            this.m_ButtonPtxNew = new System.Windows.Forms.Button();
            this.m_ButtonPtxClone = new System.Windows.Forms.Button();
            this.m_ButtonPtxRename = new System.Windows.Forms.Button();
            this.m_ButtonPtxRemove = new System.Windows.Forms.Button();
            this.m_ButtonPtxSave = new System.Windows.Forms.Button();
            this.m_ButtonPtxLoad = new System.Windows.Forms.Button();
            this.m_ButtonPtxProfile = new System.Windows.Forms.Button();
            this.m_PanelPtxRulesDetails = new System.Windows.Forms.Panel();
            this.m_LabelBlendSet = new System.Windows.Forms.Label();
            this.m_ComboBlendSet = new System.Windows.Forms.ComboBox();
            this.m_LabelDrawType = new System.Windows.Forms.Label();
            this.m_ComboDrawType = new System.Windows.Forms.ComboBox();
            this.m_LabelTexture = new System.Windows.Forms.Label();
            this.m_ComboTexture = new System.Windows.Forms.ComboBox();
            this.m_LabelFrames = new System.Windows.Forms.Label();
            this.m_LabelShader = new System.Windows.Forms.Label();
            this.m_ComboShader = new System.Windows.Forms.ComboBox();
            this.m_LabelModels = new System.Windows.Forms.Label();
            this.m_ListModels = new System.Windows.Forms.ListBox();
            this.m_ButtonModelAdd = new System.Windows.Forms.Button();
            this.m_ButtonModelRemove = new System.Windows.Forms.Button();
            this.m_LabelBehaviors = new System.Windows.Forms.Label();
            this.m_ListBehaviors = new System.Windows.Forms.ListBox();
            this.m_ComboBehaviorDefs = new System.Windows.Forms.ComboBox();
            this.m_ButtonBehaviorAdd = new System.Windows.Forms.Button();
            this.m_ButtonBehaviorDelete = new System.Windows.Forms.Button();
            this.m_ButtonBehaviorValidate = new System.Windows.Forms.Button();
            this.m_LabelPtxKeyframes = new System.Windows.Forms.Label();
            this.m_ListPtxKeyframes = new System.Windows.Forms.ListBox();
            this.m_ButtonProfileGlobal = new System.Windows.Forms.Button();
            this.m_LabelProfile = new System.Windows.Forms.Label();
            this.m_ListProfile = new System.Windows.Forms.ListBox();
            this.m_LabelProfilePtx = new System.Windows.Forms.Label();
            this.m_ListProfilePtx = new System.Windows.Forms.ListBox();
            this.m_MenuFile = new System.Windows.Forms.ToolStripMenuItem();
            this.m_MenuConnect = new System.Windows.Forms.ToolStripMenuItem();
            this.m_MenuDisconnect = new System.Windows.Forms.ToolStripMenuItem();
            this.m_MenuBatchLoad = new System.Windows.Forms.ToolStripMenuItem();
            this.m_MenuLoadEffectList = new System.Windows.Forms.ToolStripMenuItem();
            this.m_MenuSaveEffectList = new System.Windows.Forms.ToolStripMenuItem();
            this.m_MenuSaveAll = new System.Windows.Forms.ToolStripMenuItem();
            this.m_MenuExit = new System.Windows.Forms.ToolStripMenuItem();
            this.m_MenuWindow = new System.Windows.Forms.ToolStripMenuItem();
            this.m_MenuPlayControl = new System.Windows.Forms.ToolStripMenuItem();
            this.m_Menu.SuspendLayout();
            this.m_Status.SuspendLayout();
            this.m_Tabs.SuspendLayout();
            this.m_TabEffects.SuspendLayout();
            this.m_TabEmitters.SuspendLayout();
            this.m_TabPtxRules.SuspendLayout();
            this.m_TabProfile.SuspendLayout();
            this.m_SectionEffects.SuspendLayout();
            this.m_PanelEffectsButtons.SuspendLayout();
            this.m_PanelEffectsDetails.SuspendLayout();
            this.m_SectionEmitters.SuspendLayout();
            this.m_PanelEmittersButtons.SuspendLayout();
            this.m_PanelEmittersDetails.SuspendLayout();
            this.m_SectionPtxRules.SuspendLayout();
            this.m_PanelPtxRulesButtons.SuspendLayout();
            this.m_PanelPtxRulesDetails.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_Menu
            // 
            this.m_Menu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_MenuFile, this.m_MenuWindow});
            this.m_Menu.Name = "m_Menu";
            // 
            // m_Status
            // 
            this.m_Status.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_LabelStatus});
            this.m_Status.Name = "m_Status";
            // 
            // m_LabelStatus
            // 
            this.m_LabelStatus.Text = "Disconnected";
            this.m_LabelStatus.Name = "m_LabelStatus";
            // 
            // m_TcpClient
            // 
            this.m_TcpClient.Location = new System.Drawing.Point(0, 0);
            this.m_TcpClient.Name = "m_TcpClient";
            this.m_TcpClient.TabIndex = 0;
            // 
            // m_Tabs
            // 
            this.m_Tabs.Controls.Add(this.m_TabEffects);
            this.m_Tabs.Controls.Add(this.m_TabEmitters);
            this.m_Tabs.Controls.Add(this.m_TabPtxRules);
            this.m_Tabs.Controls.Add(this.m_TabProfile);
            this.m_Tabs.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_Tabs.Name = "m_Tabs";
            this.m_Tabs.TabIndex = 1;
            // 
            // m_TabEffects
            // 
            this.m_TabEffects.Controls.Add(this.m_PanelEffectsDetails);
            this.m_TabEffects.Controls.Add(this.m_SectionEffects);
            this.m_TabEffects.Text = "Effects";
            this.m_TabEffects.Name = "m_TabEffects";
            this.m_TabEffects.TabIndex = 2;
            // 
            // m_TabEmitters
            // 
            this.m_TabEmitters.Controls.Add(this.m_PanelEmittersDetails);
            this.m_TabEmitters.Controls.Add(this.m_SectionEmitters);
            this.m_TabEmitters.Text = "Emitters";
            this.m_TabEmitters.Name = "m_TabEmitters";
            this.m_TabEmitters.TabIndex = 3;
            // 
            // m_TabPtxRules
            // 
            this.m_TabPtxRules.Controls.Add(this.m_PanelPtxRulesDetails);
            this.m_TabPtxRules.Controls.Add(this.m_SectionPtxRules);
            this.m_TabPtxRules.Text = "Particle Rules";
            this.m_TabPtxRules.Name = "m_TabPtxRules";
            this.m_TabPtxRules.TabIndex = 4;
            // 
            // m_TabProfile
            // 
            this.m_TabProfile.Controls.Add(this.m_ButtonProfileGlobal);
            this.m_TabProfile.Controls.Add(this.m_LabelProfile);
            this.m_TabProfile.Controls.Add(this.m_ListProfile);
            this.m_TabProfile.Controls.Add(this.m_LabelProfilePtx);
            this.m_TabProfile.Controls.Add(this.m_ListProfilePtx);
            this.m_TabProfile.Text = "Profile";
            this.m_TabProfile.Name = "m_TabProfile";
            this.m_TabProfile.TabIndex = 5;
            // 
            // m_SectionEffects
            // 
            this.m_SectionEffects.Controls.Add(this.m_ListEffects);
            this.m_SectionEffects.Controls.Add(this.m_PanelEffectsButtons);
            this.m_SectionEffects.Dock = System.Windows.Forms.DockStyle.Top;
            this.m_SectionEffects.Size = new System.Drawing.Size(752, 170);
            this.m_SectionEffects.Name = "m_SectionEffects";
            this.m_SectionEffects.TabIndex = 6;
            // 
            // m_ListEffects
            // 
            this.m_ListEffects.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_ListEffects.IntegralHeight = false;
            this.m_ListEffects.Name = "m_ListEffects";
            this.m_ListEffects.TabIndex = 7;
            this.m_ListEffects.SelectedIndexChanged += new System.EventHandler(this.m_ListEffects_SelectedIndexChanged);
            // 
            // m_PanelEffectsButtons
            // 
            this.m_PanelEffectsButtons.Controls.Add(this.m_ButtonEffectNew);
            this.m_PanelEffectsButtons.Controls.Add(this.m_ButtonEffectRename);
            this.m_PanelEffectsButtons.Controls.Add(this.m_ButtonEffectRemove);
            this.m_PanelEffectsButtons.Controls.Add(this.m_ButtonEffectSave);
            this.m_PanelEffectsButtons.Controls.Add(this.m_ButtonEffectSaveDeps);
            this.m_PanelEffectsButtons.Controls.Add(this.m_ButtonEffectLoad);
            this.m_PanelEffectsButtons.Controls.Add(this.m_ButtonEffectProfile);
            this.m_PanelEffectsButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.m_PanelEffectsButtons.Size = new System.Drawing.Size(752, 32);
            this.m_PanelEffectsButtons.Name = "m_PanelEffectsButtons";
            this.m_PanelEffectsButtons.TabIndex = 8;
            // 
            // m_ButtonEffectNew
            // 
            this.m_ButtonEffectNew.Text = "New";
            this.m_ButtonEffectNew.AutoSize = true;
            this.m_ButtonEffectNew.Name = "m_ButtonEffectNew";
            this.m_ButtonEffectNew.TabIndex = 9;
            this.m_ButtonEffectNew.Click += new System.EventHandler(this.m_ButtonEffectNew_Click);
            // 
            // m_ButtonEffectRename
            // 
            this.m_ButtonEffectRename.Text = "Rename";
            this.m_ButtonEffectRename.AutoSize = true;
            this.m_ButtonEffectRename.Name = "m_ButtonEffectRename";
            this.m_ButtonEffectRename.TabIndex = 10;
            this.m_ButtonEffectRename.Click += new System.EventHandler(this.m_ButtonEffectRename_Click);
            // 
            // m_ButtonEffectRemove
            // 
            this.m_ButtonEffectRemove.Text = "Remove";
            this.m_ButtonEffectRemove.AutoSize = true;
            this.m_ButtonEffectRemove.Name = "m_ButtonEffectRemove";
            this.m_ButtonEffectRemove.TabIndex = 11;
            this.m_ButtonEffectRemove.Click += new System.EventHandler(this.m_ButtonEffectRemove_Click);
            // 
            // m_ButtonEffectSave
            // 
            this.m_ButtonEffectSave.Text = "Save";
            this.m_ButtonEffectSave.AutoSize = true;
            this.m_ButtonEffectSave.Name = "m_ButtonEffectSave";
            this.m_ButtonEffectSave.TabIndex = 12;
            this.m_ButtonEffectSave.Click += new System.EventHandler(this.m_ButtonEffectSave_Click);
            // 
            // m_ButtonEffectSaveDeps
            // 
            this.m_ButtonEffectSaveDeps.Text = "Save With Dependents";
            this.m_ButtonEffectSaveDeps.AutoSize = true;
            this.m_ButtonEffectSaveDeps.Name = "m_ButtonEffectSaveDeps";
            this.m_ButtonEffectSaveDeps.TabIndex = 13;
            this.m_ButtonEffectSaveDeps.Click += new System.EventHandler(this.m_ButtonEffectSaveDeps_Click);
            // 
            // m_ButtonEffectLoad
            // 
            this.m_ButtonEffectLoad.Text = "Load";
            this.m_ButtonEffectLoad.AutoSize = true;
            this.m_ButtonEffectLoad.Name = "m_ButtonEffectLoad";
            this.m_ButtonEffectLoad.TabIndex = 14;
            this.m_ButtonEffectLoad.Click += new System.EventHandler(this.m_ButtonEffectLoad_Click);
            // 
            // m_ButtonEffectProfile
            // 
            this.m_ButtonEffectProfile.Text = "Profile";
            this.m_ButtonEffectProfile.AutoSize = true;
            this.m_ButtonEffectProfile.Name = "m_ButtonEffectProfile";
            this.m_ButtonEffectProfile.TabIndex = 15;
            this.m_ButtonEffectProfile.Click += new System.EventHandler(this.m_ButtonEffectProfile_Click);
            // 
            // m_PanelEffectsDetails
            // 
            this.m_PanelEffectsDetails.Controls.Add(this.m_LabelDrawList);
            this.m_PanelEffectsDetails.Controls.Add(this.m_ComboDrawList);
            this.m_PanelEffectsDetails.Controls.Add(this.m_LabelDataVolume);
            this.m_PanelEffectsDetails.Controls.Add(this.m_ComboDataVolume);
            this.m_PanelEffectsDetails.Controls.Add(this.m_LabelGameFlags);
            this.m_PanelEffectsDetails.Controls.Add(this.m_CheckedListGameFlags);
            this.m_PanelEffectsDetails.Controls.Add(this.m_LabelEffectKeyframes);
            this.m_PanelEffectsDetails.Controls.Add(this.m_ListEffectKeyframes);
            this.m_PanelEffectsDetails.Controls.Add(this.m_LabelEvents);
            this.m_PanelEffectsDetails.Controls.Add(this.m_ListEvents);
            this.m_PanelEffectsDetails.Controls.Add(this.m_ButtonEventNew);
            this.m_PanelEffectsDetails.Controls.Add(this.m_ButtonEventDelete);
            this.m_PanelEffectsDetails.Controls.Add(this.m_ButtonEventReorder);
            this.m_PanelEffectsDetails.Controls.Add(this.m_LabelEvolutions);
            this.m_PanelEffectsDetails.Controls.Add(this.m_ListEvolutions);
            this.m_PanelEffectsDetails.Controls.Add(this.m_ButtonEvoNew);
            this.m_PanelEffectsDetails.Controls.Add(this.m_ButtonEvoDelete);
            this.m_PanelEffectsDetails.Controls.Add(this.m_ButtonEvoSave);
            this.m_PanelEffectsDetails.Controls.Add(this.m_ButtonEvoLoad);
            this.m_PanelEffectsDetails.Controls.Add(this.m_ListEvoProps);
            this.m_PanelEffectsDetails.Controls.Add(this.m_ButtonEvoAddProp);
            this.m_PanelEffectsDetails.Controls.Add(this.m_ButtonEvoDelProp);
            this.m_PanelEffectsDetails.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_PanelEffectsDetails.AutoScroll = true;
            this.m_PanelEffectsDetails.Name = "m_PanelEffectsDetails";
            this.m_PanelEffectsDetails.TabIndex = 16;
            // 
            // m_LabelDrawList
            // 
            this.m_LabelDrawList.Text = "Draw list";
            this.m_LabelDrawList.Location = new System.Drawing.Point(8, 10);
            this.m_LabelDrawList.Size = new System.Drawing.Size(90, 16);
            this.m_LabelDrawList.Name = "m_LabelDrawList";
            this.m_LabelDrawList.TabIndex = 17;
            // 
            // m_ComboDrawList
            // 
            this.m_ComboDrawList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_ComboDrawList.Location = new System.Drawing.Point(100, 8);
            this.m_ComboDrawList.Size = new System.Drawing.Size(150, 21);
            this.m_ComboDrawList.Name = "m_ComboDrawList";
            this.m_ComboDrawList.TabIndex = 18;
            this.m_ComboDrawList.SelectedIndexChanged += new System.EventHandler(this.EffectField_Changed);
            // 
            // m_LabelDataVolume
            // 
            this.m_LabelDataVolume.Text = "Data volume";
            this.m_LabelDataVolume.Location = new System.Drawing.Point(8, 38);
            this.m_LabelDataVolume.Size = new System.Drawing.Size(90, 16);
            this.m_LabelDataVolume.Name = "m_LabelDataVolume";
            this.m_LabelDataVolume.TabIndex = 19;
            // 
            // m_ComboDataVolume
            // 
            this.m_ComboDataVolume.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_ComboDataVolume.Location = new System.Drawing.Point(100, 36);
            this.m_ComboDataVolume.Size = new System.Drawing.Size(150, 21);
            this.m_ComboDataVolume.Name = "m_ComboDataVolume";
            this.m_ComboDataVolume.TabIndex = 20;
            this.m_ComboDataVolume.SelectedIndexChanged += new System.EventHandler(this.EffectField_Changed);
            // 
            // m_LabelGameFlags
            // 
            this.m_LabelGameFlags.Text = "Game flags";
            this.m_LabelGameFlags.Location = new System.Drawing.Point(8, 66);
            this.m_LabelGameFlags.Size = new System.Drawing.Size(90, 16);
            this.m_LabelGameFlags.Name = "m_LabelGameFlags";
            this.m_LabelGameFlags.TabIndex = 21;
            // 
            // m_CheckedListGameFlags
            // 
            this.m_CheckedListGameFlags.Location = new System.Drawing.Point(100, 64);
            this.m_CheckedListGameFlags.Size = new System.Drawing.Size(150, 70);
            this.m_CheckedListGameFlags.IntegralHeight = false;
            this.m_CheckedListGameFlags.CheckOnClick = true;
            this.m_CheckedListGameFlags.Name = "m_CheckedListGameFlags";
            this.m_CheckedListGameFlags.TabIndex = 22;
            this.m_CheckedListGameFlags.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.m_CheckedListGameFlags_ItemCheck);
            // 
            // m_LabelEffectKeyframes
            // 
            this.m_LabelEffectKeyframes.Text = "Keyframes";
            this.m_LabelEffectKeyframes.Location = new System.Drawing.Point(8, 142);
            this.m_LabelEffectKeyframes.Size = new System.Drawing.Size(90, 16);
            this.m_LabelEffectKeyframes.Name = "m_LabelEffectKeyframes";
            this.m_LabelEffectKeyframes.TabIndex = 23;
            // 
            // m_ListEffectKeyframes
            // 
            this.m_ListEffectKeyframes.Location = new System.Drawing.Point(8, 160);
            this.m_ListEffectKeyframes.Size = new System.Drawing.Size(242, 150);
            this.m_ListEffectKeyframes.IntegralHeight = false;
            this.m_ListEffectKeyframes.Name = "m_ListEffectKeyframes";
            this.m_ListEffectKeyframes.TabIndex = 24;
            this.m_ListEffectKeyframes.DoubleClick += new System.EventHandler(this.KeyframeList_DoubleClick);
            // 
            // m_LabelEvents
            // 
            this.m_LabelEvents.Text = "Timeline events";
            this.m_LabelEvents.Location = new System.Drawing.Point(264, 10);
            this.m_LabelEvents.Size = new System.Drawing.Size(120, 16);
            this.m_LabelEvents.Name = "m_LabelEvents";
            this.m_LabelEvents.TabIndex = 25;
            // 
            // m_ListEvents
            // 
            this.m_ListEvents.Location = new System.Drawing.Point(264, 28);
            this.m_ListEvents.Size = new System.Drawing.Size(230, 110);
            this.m_ListEvents.IntegralHeight = false;
            this.m_ListEvents.Name = "m_ListEvents";
            this.m_ListEvents.TabIndex = 26;
            // 
            // m_ButtonEventNew
            // 
            this.m_ButtonEventNew.Text = "New";
            this.m_ButtonEventNew.Location = new System.Drawing.Point(264, 142);
            this.m_ButtonEventNew.Size = new System.Drawing.Size(72, 23);
            this.m_ButtonEventNew.Name = "m_ButtonEventNew";
            this.m_ButtonEventNew.TabIndex = 27;
            this.m_ButtonEventNew.Click += new System.EventHandler(this.m_ButtonEventNew_Click);
            // 
            // m_ButtonEventDelete
            // 
            this.m_ButtonEventDelete.Text = "Delete";
            this.m_ButtonEventDelete.Location = new System.Drawing.Point(340, 142);
            this.m_ButtonEventDelete.Size = new System.Drawing.Size(72, 23);
            this.m_ButtonEventDelete.Name = "m_ButtonEventDelete";
            this.m_ButtonEventDelete.TabIndex = 28;
            this.m_ButtonEventDelete.Click += new System.EventHandler(this.m_ButtonEventDelete_Click);
            // 
            // m_ButtonEventReorder
            // 
            this.m_ButtonEventReorder.Text = "Reorder";
            this.m_ButtonEventReorder.Location = new System.Drawing.Point(416, 142);
            this.m_ButtonEventReorder.Size = new System.Drawing.Size(78, 23);
            this.m_ButtonEventReorder.Name = "m_ButtonEventReorder";
            this.m_ButtonEventReorder.TabIndex = 29;
            this.m_ButtonEventReorder.Click += new System.EventHandler(this.m_ButtonEventReorder_Click);
            // 
            // m_LabelEvolutions
            // 
            this.m_LabelEvolutions.Text = "Evolutions";
            this.m_LabelEvolutions.Location = new System.Drawing.Point(504, 10);
            this.m_LabelEvolutions.Size = new System.Drawing.Size(120, 16);
            this.m_LabelEvolutions.Name = "m_LabelEvolutions";
            this.m_LabelEvolutions.TabIndex = 30;
            // 
            // m_ListEvolutions
            // 
            this.m_ListEvolutions.Location = new System.Drawing.Point(504, 28);
            this.m_ListEvolutions.Size = new System.Drawing.Size(240, 80);
            this.m_ListEvolutions.IntegralHeight = false;
            this.m_ListEvolutions.Name = "m_ListEvolutions";
            this.m_ListEvolutions.TabIndex = 31;
            this.m_ListEvolutions.SelectedIndexChanged += new System.EventHandler(this.m_ListEvolutions_SelectedIndexChanged);
            // 
            // m_ButtonEvoNew
            // 
            this.m_ButtonEvoNew.Text = "New";
            this.m_ButtonEvoNew.Location = new System.Drawing.Point(504, 112);
            this.m_ButtonEvoNew.Size = new System.Drawing.Size(58, 23);
            this.m_ButtonEvoNew.Name = "m_ButtonEvoNew";
            this.m_ButtonEvoNew.TabIndex = 32;
            this.m_ButtonEvoNew.Click += new System.EventHandler(this.m_ButtonEvoNew_Click);
            // 
            // m_ButtonEvoDelete
            // 
            this.m_ButtonEvoDelete.Text = "Delete";
            this.m_ButtonEvoDelete.Location = new System.Drawing.Point(564, 112);
            this.m_ButtonEvoDelete.Size = new System.Drawing.Size(58, 23);
            this.m_ButtonEvoDelete.Name = "m_ButtonEvoDelete";
            this.m_ButtonEvoDelete.TabIndex = 33;
            this.m_ButtonEvoDelete.Click += new System.EventHandler(this.m_ButtonEvoDelete_Click);
            // 
            // m_ButtonEvoSave
            // 
            this.m_ButtonEvoSave.Text = "Save";
            this.m_ButtonEvoSave.Location = new System.Drawing.Point(624, 112);
            this.m_ButtonEvoSave.Size = new System.Drawing.Size(58, 23);
            this.m_ButtonEvoSave.Name = "m_ButtonEvoSave";
            this.m_ButtonEvoSave.TabIndex = 34;
            this.m_ButtonEvoSave.Click += new System.EventHandler(this.m_ButtonEvoSave_Click);
            // 
            // m_ButtonEvoLoad
            // 
            this.m_ButtonEvoLoad.Text = "Load";
            this.m_ButtonEvoLoad.Location = new System.Drawing.Point(684, 112);
            this.m_ButtonEvoLoad.Size = new System.Drawing.Size(58, 23);
            this.m_ButtonEvoLoad.Name = "m_ButtonEvoLoad";
            this.m_ButtonEvoLoad.TabIndex = 35;
            this.m_ButtonEvoLoad.Click += new System.EventHandler(this.m_ButtonEvoLoad_Click);
            // 
            // m_ListEvoProps
            // 
            this.m_ListEvoProps.Location = new System.Drawing.Point(504, 142);
            this.m_ListEvoProps.Size = new System.Drawing.Size(240, 120);
            this.m_ListEvoProps.IntegralHeight = false;
            this.m_ListEvoProps.Name = "m_ListEvoProps";
            this.m_ListEvoProps.TabIndex = 36;
            this.m_ListEvoProps.DoubleClick += new System.EventHandler(this.KeyframeList_DoubleClick);
            // 
            // m_ButtonEvoAddProp
            // 
            this.m_ButtonEvoAddProp.Text = "Add Prop";
            this.m_ButtonEvoAddProp.Location = new System.Drawing.Point(504, 266);
            this.m_ButtonEvoAddProp.Size = new System.Drawing.Size(118, 23);
            this.m_ButtonEvoAddProp.Name = "m_ButtonEvoAddProp";
            this.m_ButtonEvoAddProp.TabIndex = 37;
            this.m_ButtonEvoAddProp.Click += new System.EventHandler(this.m_ButtonEvoAddProp_Click);
            // 
            // m_ButtonEvoDelProp
            // 
            this.m_ButtonEvoDelProp.Text = "Del Prop";
            this.m_ButtonEvoDelProp.Location = new System.Drawing.Point(626, 266);
            this.m_ButtonEvoDelProp.Size = new System.Drawing.Size(118, 23);
            this.m_ButtonEvoDelProp.Name = "m_ButtonEvoDelProp";
            this.m_ButtonEvoDelProp.TabIndex = 38;
            this.m_ButtonEvoDelProp.Click += new System.EventHandler(this.m_ButtonEvoDelProp_Click);
            // 
            // m_SectionEmitters
            // 
            this.m_SectionEmitters.Controls.Add(this.m_ListEmitters);
            this.m_SectionEmitters.Controls.Add(this.m_PanelEmittersButtons);
            this.m_SectionEmitters.Dock = System.Windows.Forms.DockStyle.Top;
            this.m_SectionEmitters.Size = new System.Drawing.Size(752, 170);
            this.m_SectionEmitters.Name = "m_SectionEmitters";
            this.m_SectionEmitters.TabIndex = 39;
            // 
            // m_ListEmitters
            // 
            this.m_ListEmitters.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_ListEmitters.IntegralHeight = false;
            this.m_ListEmitters.Name = "m_ListEmitters";
            this.m_ListEmitters.TabIndex = 40;
            this.m_ListEmitters.SelectedIndexChanged += new System.EventHandler(this.m_ListEmitters_SelectedIndexChanged);
            // 
            // m_PanelEmittersButtons
            // 
            this.m_PanelEmittersButtons.Controls.Add(this.m_ButtonEmitterNew);
            this.m_PanelEmittersButtons.Controls.Add(this.m_ButtonEmitterRename);
            this.m_PanelEmittersButtons.Controls.Add(this.m_ButtonEmitterRemove);
            this.m_PanelEmittersButtons.Controls.Add(this.m_ButtonEmitterSave);
            this.m_PanelEmittersButtons.Controls.Add(this.m_ButtonEmitterLoad);
            this.m_PanelEmittersButtons.Controls.Add(this.m_ButtonEmitterProfile);
            this.m_PanelEmittersButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.m_PanelEmittersButtons.Size = new System.Drawing.Size(752, 32);
            this.m_PanelEmittersButtons.Name = "m_PanelEmittersButtons";
            this.m_PanelEmittersButtons.TabIndex = 41;
            // 
            // m_ButtonEmitterNew
            // 
            this.m_ButtonEmitterNew.Text = "New";
            this.m_ButtonEmitterNew.AutoSize = true;
            this.m_ButtonEmitterNew.Name = "m_ButtonEmitterNew";
            this.m_ButtonEmitterNew.TabIndex = 42;
            this.m_ButtonEmitterNew.Click += new System.EventHandler(this.m_ButtonEmitterNew_Click);
            // 
            // m_ButtonEmitterRename
            // 
            this.m_ButtonEmitterRename.Text = "Rename";
            this.m_ButtonEmitterRename.AutoSize = true;
            this.m_ButtonEmitterRename.Name = "m_ButtonEmitterRename";
            this.m_ButtonEmitterRename.TabIndex = 43;
            this.m_ButtonEmitterRename.Click += new System.EventHandler(this.m_ButtonEmitterRename_Click);
            // 
            // m_ButtonEmitterRemove
            // 
            this.m_ButtonEmitterRemove.Text = "Remove";
            this.m_ButtonEmitterRemove.AutoSize = true;
            this.m_ButtonEmitterRemove.Name = "m_ButtonEmitterRemove";
            this.m_ButtonEmitterRemove.TabIndex = 44;
            this.m_ButtonEmitterRemove.Click += new System.EventHandler(this.m_ButtonEmitterRemove_Click);
            // 
            // m_ButtonEmitterSave
            // 
            this.m_ButtonEmitterSave.Text = "Save";
            this.m_ButtonEmitterSave.AutoSize = true;
            this.m_ButtonEmitterSave.Name = "m_ButtonEmitterSave";
            this.m_ButtonEmitterSave.TabIndex = 45;
            this.m_ButtonEmitterSave.Click += new System.EventHandler(this.m_ButtonEmitterSave_Click);
            // 
            // m_ButtonEmitterLoad
            // 
            this.m_ButtonEmitterLoad.Text = "Load";
            this.m_ButtonEmitterLoad.AutoSize = true;
            this.m_ButtonEmitterLoad.Name = "m_ButtonEmitterLoad";
            this.m_ButtonEmitterLoad.TabIndex = 46;
            this.m_ButtonEmitterLoad.Click += new System.EventHandler(this.m_ButtonEmitterLoad_Click);
            // 
            // m_ButtonEmitterProfile
            // 
            this.m_ButtonEmitterProfile.Text = "Profile";
            this.m_ButtonEmitterProfile.AutoSize = true;
            this.m_ButtonEmitterProfile.Name = "m_ButtonEmitterProfile";
            this.m_ButtonEmitterProfile.TabIndex = 47;
            this.m_ButtonEmitterProfile.Click += new System.EventHandler(this.m_ButtonEmitterProfile_Click);
            // 
            // m_PanelEmittersDetails
            // 
            this.m_PanelEmittersDetails.Controls.Add(this.m_LabelEmitterDomain);
            this.m_PanelEmittersDetails.Controls.Add(this.m_ComboEmitterDomain);
            this.m_PanelEmittersDetails.Controls.Add(this.m_LabelVelocityDomain);
            this.m_PanelEmittersDetails.Controls.Add(this.m_ComboVelocityDomain);
            this.m_PanelEmittersDetails.Controls.Add(this.m_CheckAttractor);
            this.m_PanelEmittersDetails.Controls.Add(this.m_ComboAttractorDomain);
            this.m_PanelEmittersDetails.Controls.Add(this.m_LabelEmitterKeyframes);
            this.m_PanelEmittersDetails.Controls.Add(this.m_ListEmitterKeyframes);
            this.m_PanelEmittersDetails.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_PanelEmittersDetails.AutoScroll = true;
            this.m_PanelEmittersDetails.Name = "m_PanelEmittersDetails";
            this.m_PanelEmittersDetails.TabIndex = 48;
            // 
            // m_LabelEmitterDomain
            // 
            this.m_LabelEmitterDomain.Text = "Emitter domain";
            this.m_LabelEmitterDomain.Location = new System.Drawing.Point(8, 10);
            this.m_LabelEmitterDomain.Size = new System.Drawing.Size(100, 16);
            this.m_LabelEmitterDomain.Name = "m_LabelEmitterDomain";
            this.m_LabelEmitterDomain.TabIndex = 49;
            // 
            // m_ComboEmitterDomain
            // 
            this.m_ComboEmitterDomain.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_ComboEmitterDomain.Location = new System.Drawing.Point(110, 8);
            this.m_ComboEmitterDomain.Size = new System.Drawing.Size(150, 21);
            this.m_ComboEmitterDomain.Name = "m_ComboEmitterDomain";
            this.m_ComboEmitterDomain.TabIndex = 50;
            this.m_ComboEmitterDomain.SelectedIndexChanged += new System.EventHandler(this.EmitterField_Changed);
            // 
            // m_LabelVelocityDomain
            // 
            this.m_LabelVelocityDomain.Text = "Velocity domain";
            this.m_LabelVelocityDomain.Location = new System.Drawing.Point(8, 38);
            this.m_LabelVelocityDomain.Size = new System.Drawing.Size(100, 16);
            this.m_LabelVelocityDomain.Name = "m_LabelVelocityDomain";
            this.m_LabelVelocityDomain.TabIndex = 51;
            // 
            // m_ComboVelocityDomain
            // 
            this.m_ComboVelocityDomain.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_ComboVelocityDomain.Location = new System.Drawing.Point(110, 36);
            this.m_ComboVelocityDomain.Size = new System.Drawing.Size(150, 21);
            this.m_ComboVelocityDomain.Name = "m_ComboVelocityDomain";
            this.m_ComboVelocityDomain.TabIndex = 52;
            this.m_ComboVelocityDomain.SelectedIndexChanged += new System.EventHandler(this.EmitterField_Changed);
            // 
            // m_CheckAttractor
            // 
            this.m_CheckAttractor.Text = "Attractor";
            this.m_CheckAttractor.Location = new System.Drawing.Point(8, 64);
            this.m_CheckAttractor.Size = new System.Drawing.Size(100, 20);
            this.m_CheckAttractor.Name = "m_CheckAttractor";
            this.m_CheckAttractor.TabIndex = 53;
            this.m_CheckAttractor.CheckedChanged += new System.EventHandler(this.m_CheckAttractor_CheckedChanged);
            // 
            // m_ComboAttractorDomain
            // 
            this.m_ComboAttractorDomain.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_ComboAttractorDomain.Location = new System.Drawing.Point(110, 64);
            this.m_ComboAttractorDomain.Size = new System.Drawing.Size(150, 21);
            this.m_ComboAttractorDomain.Name = "m_ComboAttractorDomain";
            this.m_ComboAttractorDomain.TabIndex = 54;
            this.m_ComboAttractorDomain.SelectedIndexChanged += new System.EventHandler(this.EmitterField_Changed);
            // 
            // m_LabelEmitterKeyframes
            // 
            this.m_LabelEmitterKeyframes.Text = "Keyframes";
            this.m_LabelEmitterKeyframes.Location = new System.Drawing.Point(280, 10);
            this.m_LabelEmitterKeyframes.Size = new System.Drawing.Size(90, 16);
            this.m_LabelEmitterKeyframes.Name = "m_LabelEmitterKeyframes";
            this.m_LabelEmitterKeyframes.TabIndex = 55;
            // 
            // m_ListEmitterKeyframes
            // 
            this.m_ListEmitterKeyframes.Location = new System.Drawing.Point(280, 28);
            this.m_ListEmitterKeyframes.Size = new System.Drawing.Size(240, 200);
            this.m_ListEmitterKeyframes.IntegralHeight = false;
            this.m_ListEmitterKeyframes.Name = "m_ListEmitterKeyframes";
            this.m_ListEmitterKeyframes.TabIndex = 56;
            this.m_ListEmitterKeyframes.DoubleClick += new System.EventHandler(this.KeyframeList_DoubleClick);
            // 
            // m_SectionPtxRules
            // 
            this.m_SectionPtxRules.Controls.Add(this.m_ListPtxRules);
            this.m_SectionPtxRules.Controls.Add(this.m_PanelPtxRulesButtons);
            this.m_SectionPtxRules.Dock = System.Windows.Forms.DockStyle.Top;
            this.m_SectionPtxRules.Size = new System.Drawing.Size(752, 170);
            this.m_SectionPtxRules.Name = "m_SectionPtxRules";
            this.m_SectionPtxRules.TabIndex = 57;
            // 
            // m_ListPtxRules
            // 
            this.m_ListPtxRules.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_ListPtxRules.IntegralHeight = false;
            this.m_ListPtxRules.Name = "m_ListPtxRules";
            this.m_ListPtxRules.TabIndex = 58;
            this.m_ListPtxRules.SelectedIndexChanged += new System.EventHandler(this.m_ListPtxRules_SelectedIndexChanged);
            // 
            // m_PanelPtxRulesButtons
            // 
            this.m_PanelPtxRulesButtons.Controls.Add(this.m_ButtonPtxNew);
            this.m_PanelPtxRulesButtons.Controls.Add(this.m_ButtonPtxClone);
            this.m_PanelPtxRulesButtons.Controls.Add(this.m_ButtonPtxRename);
            this.m_PanelPtxRulesButtons.Controls.Add(this.m_ButtonPtxRemove);
            this.m_PanelPtxRulesButtons.Controls.Add(this.m_ButtonPtxSave);
            this.m_PanelPtxRulesButtons.Controls.Add(this.m_ButtonPtxLoad);
            this.m_PanelPtxRulesButtons.Controls.Add(this.m_ButtonPtxProfile);
            this.m_PanelPtxRulesButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.m_PanelPtxRulesButtons.Size = new System.Drawing.Size(752, 32);
            this.m_PanelPtxRulesButtons.Name = "m_PanelPtxRulesButtons";
            this.m_PanelPtxRulesButtons.TabIndex = 59;
            // 
            // m_ButtonPtxNew
            // 
            this.m_ButtonPtxNew.Text = "New";
            this.m_ButtonPtxNew.AutoSize = true;
            this.m_ButtonPtxNew.Name = "m_ButtonPtxNew";
            this.m_ButtonPtxNew.TabIndex = 60;
            this.m_ButtonPtxNew.Click += new System.EventHandler(this.m_ButtonPtxNew_Click);
            // 
            // m_ButtonPtxClone
            // 
            this.m_ButtonPtxClone.Text = "Clone";
            this.m_ButtonPtxClone.AutoSize = true;
            this.m_ButtonPtxClone.Name = "m_ButtonPtxClone";
            this.m_ButtonPtxClone.TabIndex = 61;
            this.m_ButtonPtxClone.Click += new System.EventHandler(this.m_ButtonPtxClone_Click);
            // 
            // m_ButtonPtxRename
            // 
            this.m_ButtonPtxRename.Text = "Rename";
            this.m_ButtonPtxRename.AutoSize = true;
            this.m_ButtonPtxRename.Name = "m_ButtonPtxRename";
            this.m_ButtonPtxRename.TabIndex = 62;
            this.m_ButtonPtxRename.Click += new System.EventHandler(this.m_ButtonPtxRename_Click);
            // 
            // m_ButtonPtxRemove
            // 
            this.m_ButtonPtxRemove.Text = "Remove";
            this.m_ButtonPtxRemove.AutoSize = true;
            this.m_ButtonPtxRemove.Name = "m_ButtonPtxRemove";
            this.m_ButtonPtxRemove.TabIndex = 63;
            this.m_ButtonPtxRemove.Click += new System.EventHandler(this.m_ButtonPtxRemove_Click);
            // 
            // m_ButtonPtxSave
            // 
            this.m_ButtonPtxSave.Text = "Save";
            this.m_ButtonPtxSave.AutoSize = true;
            this.m_ButtonPtxSave.Name = "m_ButtonPtxSave";
            this.m_ButtonPtxSave.TabIndex = 64;
            this.m_ButtonPtxSave.Click += new System.EventHandler(this.m_ButtonPtxSave_Click);
            // 
            // m_ButtonPtxLoad
            // 
            this.m_ButtonPtxLoad.Text = "Load";
            this.m_ButtonPtxLoad.AutoSize = true;
            this.m_ButtonPtxLoad.Name = "m_ButtonPtxLoad";
            this.m_ButtonPtxLoad.TabIndex = 65;
            this.m_ButtonPtxLoad.Click += new System.EventHandler(this.m_ButtonPtxLoad_Click);
            // 
            // m_ButtonPtxProfile
            // 
            this.m_ButtonPtxProfile.Text = "Profile";
            this.m_ButtonPtxProfile.AutoSize = true;
            this.m_ButtonPtxProfile.Name = "m_ButtonPtxProfile";
            this.m_ButtonPtxProfile.TabIndex = 66;
            this.m_ButtonPtxProfile.Click += new System.EventHandler(this.m_ButtonPtxProfile_Click);
            // 
            // m_PanelPtxRulesDetails
            // 
            this.m_PanelPtxRulesDetails.Controls.Add(this.m_LabelBlendSet);
            this.m_PanelPtxRulesDetails.Controls.Add(this.m_ComboBlendSet);
            this.m_PanelPtxRulesDetails.Controls.Add(this.m_LabelDrawType);
            this.m_PanelPtxRulesDetails.Controls.Add(this.m_ComboDrawType);
            this.m_PanelPtxRulesDetails.Controls.Add(this.m_LabelTexture);
            this.m_PanelPtxRulesDetails.Controls.Add(this.m_ComboTexture);
            this.m_PanelPtxRulesDetails.Controls.Add(this.m_LabelFrames);
            this.m_PanelPtxRulesDetails.Controls.Add(this.m_LabelShader);
            this.m_PanelPtxRulesDetails.Controls.Add(this.m_ComboShader);
            this.m_PanelPtxRulesDetails.Controls.Add(this.m_LabelModels);
            this.m_PanelPtxRulesDetails.Controls.Add(this.m_ListModels);
            this.m_PanelPtxRulesDetails.Controls.Add(this.m_ButtonModelAdd);
            this.m_PanelPtxRulesDetails.Controls.Add(this.m_ButtonModelRemove);
            this.m_PanelPtxRulesDetails.Controls.Add(this.m_LabelBehaviors);
            this.m_PanelPtxRulesDetails.Controls.Add(this.m_ListBehaviors);
            this.m_PanelPtxRulesDetails.Controls.Add(this.m_ComboBehaviorDefs);
            this.m_PanelPtxRulesDetails.Controls.Add(this.m_ButtonBehaviorAdd);
            this.m_PanelPtxRulesDetails.Controls.Add(this.m_ButtonBehaviorDelete);
            this.m_PanelPtxRulesDetails.Controls.Add(this.m_ButtonBehaviorValidate);
            this.m_PanelPtxRulesDetails.Controls.Add(this.m_LabelPtxKeyframes);
            this.m_PanelPtxRulesDetails.Controls.Add(this.m_ListPtxKeyframes);
            this.m_PanelPtxRulesDetails.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_PanelPtxRulesDetails.AutoScroll = true;
            this.m_PanelPtxRulesDetails.Name = "m_PanelPtxRulesDetails";
            this.m_PanelPtxRulesDetails.TabIndex = 67;
            // 
            // m_LabelBlendSet
            // 
            this.m_LabelBlendSet.Text = "Blend set";
            this.m_LabelBlendSet.Location = new System.Drawing.Point(8, 10);
            this.m_LabelBlendSet.Size = new System.Drawing.Size(80, 16);
            this.m_LabelBlendSet.Name = "m_LabelBlendSet";
            this.m_LabelBlendSet.TabIndex = 68;
            // 
            // m_ComboBlendSet
            // 
            this.m_ComboBlendSet.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_ComboBlendSet.Location = new System.Drawing.Point(90, 8);
            this.m_ComboBlendSet.Size = new System.Drawing.Size(150, 21);
            this.m_ComboBlendSet.Name = "m_ComboBlendSet";
            this.m_ComboBlendSet.TabIndex = 69;
            this.m_ComboBlendSet.SelectedIndexChanged += new System.EventHandler(this.PtxField_Changed);
            // 
            // m_LabelDrawType
            // 
            this.m_LabelDrawType.Text = "Draw type";
            this.m_LabelDrawType.Location = new System.Drawing.Point(8, 38);
            this.m_LabelDrawType.Size = new System.Drawing.Size(80, 16);
            this.m_LabelDrawType.Name = "m_LabelDrawType";
            this.m_LabelDrawType.TabIndex = 70;
            // 
            // m_ComboDrawType
            // 
            this.m_ComboDrawType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_ComboDrawType.Location = new System.Drawing.Point(90, 36);
            this.m_ComboDrawType.Size = new System.Drawing.Size(150, 21);
            this.m_ComboDrawType.Name = "m_ComboDrawType";
            this.m_ComboDrawType.TabIndex = 71;
            this.m_ComboDrawType.SelectedIndexChanged += new System.EventHandler(this.PtxField_Changed);
            // 
            // m_LabelTexture
            // 
            this.m_LabelTexture.Text = "Texture";
            this.m_LabelTexture.Location = new System.Drawing.Point(8, 66);
            this.m_LabelTexture.Size = new System.Drawing.Size(80, 16);
            this.m_LabelTexture.Name = "m_LabelTexture";
            this.m_LabelTexture.TabIndex = 72;
            // 
            // m_ComboTexture
            // 
            this.m_ComboTexture.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_ComboTexture.Location = new System.Drawing.Point(90, 64);
            this.m_ComboTexture.Size = new System.Drawing.Size(150, 21);
            this.m_ComboTexture.Name = "m_ComboTexture";
            this.m_ComboTexture.TabIndex = 73;
            this.m_ComboTexture.SelectedIndexChanged += new System.EventHandler(this.PtxField_Changed);
            // 
            // m_LabelFrames
            // 
            this.m_LabelFrames.Text = "";
            this.m_LabelFrames.Location = new System.Drawing.Point(90, 90);
            this.m_LabelFrames.Size = new System.Drawing.Size(150, 16);
            this.m_LabelFrames.Name = "m_LabelFrames";
            this.m_LabelFrames.TabIndex = 74;
            // 
            // m_LabelShader
            // 
            this.m_LabelShader.Text = "Shader";
            this.m_LabelShader.Location = new System.Drawing.Point(8, 112);
            this.m_LabelShader.Size = new System.Drawing.Size(80, 16);
            this.m_LabelShader.Name = "m_LabelShader";
            this.m_LabelShader.TabIndex = 75;
            // 
            // m_ComboShader
            // 
            this.m_ComboShader.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_ComboShader.Location = new System.Drawing.Point(90, 110);
            this.m_ComboShader.Size = new System.Drawing.Size(150, 21);
            this.m_ComboShader.Name = "m_ComboShader";
            this.m_ComboShader.TabIndex = 76;
            this.m_ComboShader.SelectedIndexChanged += new System.EventHandler(this.m_ComboShader_SelectedIndexChanged);
            // 
            // m_LabelModels
            // 
            this.m_LabelModels.Text = "Models";
            this.m_LabelModels.Location = new System.Drawing.Point(8, 140);
            this.m_LabelModels.Size = new System.Drawing.Size(80, 16);
            this.m_LabelModels.Name = "m_LabelModels";
            this.m_LabelModels.TabIndex = 77;
            // 
            // m_ListModels
            // 
            this.m_ListModels.Location = new System.Drawing.Point(90, 140);
            this.m_ListModels.Size = new System.Drawing.Size(150, 80);
            this.m_ListModels.IntegralHeight = false;
            this.m_ListModels.Name = "m_ListModels";
            this.m_ListModels.TabIndex = 78;
            // 
            // m_ButtonModelAdd
            // 
            this.m_ButtonModelAdd.Text = "Add";
            this.m_ButtonModelAdd.Location = new System.Drawing.Point(90, 224);
            this.m_ButtonModelAdd.Size = new System.Drawing.Size(72, 23);
            this.m_ButtonModelAdd.Name = "m_ButtonModelAdd";
            this.m_ButtonModelAdd.TabIndex = 79;
            this.m_ButtonModelAdd.Click += new System.EventHandler(this.m_ButtonModelAdd_Click);
            // 
            // m_ButtonModelRemove
            // 
            this.m_ButtonModelRemove.Text = "Remove";
            this.m_ButtonModelRemove.Location = new System.Drawing.Point(168, 224);
            this.m_ButtonModelRemove.Size = new System.Drawing.Size(72, 23);
            this.m_ButtonModelRemove.Name = "m_ButtonModelRemove";
            this.m_ButtonModelRemove.TabIndex = 80;
            this.m_ButtonModelRemove.Click += new System.EventHandler(this.m_ButtonModelRemove_Click);
            // 
            // m_LabelBehaviors
            // 
            this.m_LabelBehaviors.Text = "Behaviours";
            this.m_LabelBehaviors.Location = new System.Drawing.Point(256, 10);
            this.m_LabelBehaviors.Size = new System.Drawing.Size(90, 16);
            this.m_LabelBehaviors.Name = "m_LabelBehaviors";
            this.m_LabelBehaviors.TabIndex = 81;
            // 
            // m_ListBehaviors
            // 
            this.m_ListBehaviors.Location = new System.Drawing.Point(256, 28);
            this.m_ListBehaviors.Size = new System.Drawing.Size(200, 130);
            this.m_ListBehaviors.IntegralHeight = false;
            this.m_ListBehaviors.Name = "m_ListBehaviors";
            this.m_ListBehaviors.TabIndex = 82;
            // 
            // m_ComboBehaviorDefs
            // 
            this.m_ComboBehaviorDefs.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_ComboBehaviorDefs.Location = new System.Drawing.Point(256, 162);
            this.m_ComboBehaviorDefs.Size = new System.Drawing.Size(200, 21);
            this.m_ComboBehaviorDefs.Name = "m_ComboBehaviorDefs";
            this.m_ComboBehaviorDefs.TabIndex = 83;
            // 
            // m_ButtonBehaviorAdd
            // 
            this.m_ButtonBehaviorAdd.Text = "Add";
            this.m_ButtonBehaviorAdd.Location = new System.Drawing.Point(256, 190);
            this.m_ButtonBehaviorAdd.Size = new System.Drawing.Size(64, 23);
            this.m_ButtonBehaviorAdd.Name = "m_ButtonBehaviorAdd";
            this.m_ButtonBehaviorAdd.TabIndex = 84;
            this.m_ButtonBehaviorAdd.Click += new System.EventHandler(this.m_ButtonBehaviorAdd_Click);
            // 
            // m_ButtonBehaviorDelete
            // 
            this.m_ButtonBehaviorDelete.Text = "Delete";
            this.m_ButtonBehaviorDelete.Location = new System.Drawing.Point(324, 190);
            this.m_ButtonBehaviorDelete.Size = new System.Drawing.Size(64, 23);
            this.m_ButtonBehaviorDelete.Name = "m_ButtonBehaviorDelete";
            this.m_ButtonBehaviorDelete.TabIndex = 85;
            this.m_ButtonBehaviorDelete.Click += new System.EventHandler(this.m_ButtonBehaviorDelete_Click);
            // 
            // m_ButtonBehaviorValidate
            // 
            this.m_ButtonBehaviorValidate.Text = "Validate";
            this.m_ButtonBehaviorValidate.Location = new System.Drawing.Point(392, 190);
            this.m_ButtonBehaviorValidate.Size = new System.Drawing.Size(64, 23);
            this.m_ButtonBehaviorValidate.Name = "m_ButtonBehaviorValidate";
            this.m_ButtonBehaviorValidate.TabIndex = 86;
            this.m_ButtonBehaviorValidate.Click += new System.EventHandler(this.m_ButtonBehaviorValidate_Click);
            // 
            // m_LabelPtxKeyframes
            // 
            this.m_LabelPtxKeyframes.Text = "Keyframes";
            this.m_LabelPtxKeyframes.Location = new System.Drawing.Point(472, 10);
            this.m_LabelPtxKeyframes.Size = new System.Drawing.Size(90, 16);
            this.m_LabelPtxKeyframes.Name = "m_LabelPtxKeyframes";
            this.m_LabelPtxKeyframes.TabIndex = 87;
            // 
            // m_ListPtxKeyframes
            // 
            this.m_ListPtxKeyframes.Location = new System.Drawing.Point(472, 28);
            this.m_ListPtxKeyframes.Size = new System.Drawing.Size(240, 200);
            this.m_ListPtxKeyframes.IntegralHeight = false;
            this.m_ListPtxKeyframes.Name = "m_ListPtxKeyframes";
            this.m_ListPtxKeyframes.TabIndex = 88;
            this.m_ListPtxKeyframes.DoubleClick += new System.EventHandler(this.KeyframeList_DoubleClick);
            // 
            // m_ButtonProfileGlobal
            // 
            this.m_ButtonProfileGlobal.Text = "Profile Game";
            this.m_ButtonProfileGlobal.Location = new System.Drawing.Point(8, 8);
            this.m_ButtonProfileGlobal.Size = new System.Drawing.Size(100, 23);
            this.m_ButtonProfileGlobal.Name = "m_ButtonProfileGlobal";
            this.m_ButtonProfileGlobal.TabIndex = 89;
            this.m_ButtonProfileGlobal.Click += new System.EventHandler(this.m_ButtonProfileGlobal_Click);
            // 
            // m_LabelProfile
            // 
            this.m_LabelProfile.Text = "Game, effect and emitter";
            this.m_LabelProfile.Location = new System.Drawing.Point(8, 40);
            this.m_LabelProfile.Size = new System.Drawing.Size(200, 16);
            this.m_LabelProfile.Name = "m_LabelProfile";
            this.m_LabelProfile.TabIndex = 90;
            // 
            // m_ListProfile
            // 
            this.m_ListProfile.Location = new System.Drawing.Point(8, 58);
            this.m_ListProfile.Size = new System.Drawing.Size(360, 300);
            this.m_ListProfile.IntegralHeight = false;
            this.m_ListProfile.Name = "m_ListProfile";
            this.m_ListProfile.TabIndex = 91;
            // 
            // m_LabelProfilePtx
            // 
            this.m_LabelProfilePtx.Text = "Particle rule";
            this.m_LabelProfilePtx.Location = new System.Drawing.Point(380, 40);
            this.m_LabelProfilePtx.Size = new System.Drawing.Size(200, 16);
            this.m_LabelProfilePtx.Name = "m_LabelProfilePtx";
            this.m_LabelProfilePtx.TabIndex = 92;
            // 
            // m_ListProfilePtx
            // 
            this.m_ListProfilePtx.Location = new System.Drawing.Point(380, 58);
            this.m_ListProfilePtx.Size = new System.Drawing.Size(360, 300);
            this.m_ListProfilePtx.IntegralHeight = false;
            this.m_ListProfilePtx.Name = "m_ListProfilePtx";
            this.m_ListProfilePtx.TabIndex = 93;
            // 
            // m_MenuFile
            // 
            this.m_MenuFile.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_MenuConnect, this.m_MenuDisconnect, new System.Windows.Forms.ToolStripSeparator(), this.m_MenuBatchLoad, this.m_MenuLoadEffectList, this.m_MenuSaveEffectList, this.m_MenuSaveAll, new System.Windows.Forms.ToolStripSeparator(), this.m_MenuExit});
            this.m_MenuFile.Name = "m_MenuFile";
            this.m_MenuFile.Text = "&File";
            // 
            // m_MenuConnect
            // 
            this.m_MenuConnect.Name = "m_MenuConnect";
            this.m_MenuConnect.Text = "&Connect";
            this.m_MenuConnect.Click += new System.EventHandler(this.m_MenuConnect_Click);
            // 
            // m_MenuDisconnect
            // 
            this.m_MenuDisconnect.Name = "m_MenuDisconnect";
            this.m_MenuDisconnect.Text = "&Disconnect";
            this.m_MenuDisconnect.Click += new System.EventHandler(this.m_MenuDisconnect_Click);
            // 
            // m_MenuBatchLoad
            // 
            this.m_MenuBatchLoad.Name = "m_MenuBatchLoad";
            this.m_MenuBatchLoad.Text = "&Batch Load Effects...";
            this.m_MenuBatchLoad.Click += new System.EventHandler(this.m_MenuBatchLoad_Click);
            // 
            // m_MenuLoadEffectList
            // 
            this.m_MenuLoadEffectList.Name = "m_MenuLoadEffectList";
            this.m_MenuLoadEffectList.Text = "&Load Effect List...";
            this.m_MenuLoadEffectList.Click += new System.EventHandler(this.m_MenuLoadEffectList_Click);
            // 
            // m_MenuSaveEffectList
            // 
            this.m_MenuSaveEffectList.Name = "m_MenuSaveEffectList";
            this.m_MenuSaveEffectList.Text = "Sa&ve Effect List...";
            this.m_MenuSaveEffectList.Click += new System.EventHandler(this.m_MenuSaveEffectList_Click);
            // 
            // m_MenuSaveAll
            // 
            this.m_MenuSaveAll.Name = "m_MenuSaveAll";
            this.m_MenuSaveAll.Text = "Save &All";
            this.m_MenuSaveAll.Click += new System.EventHandler(this.m_MenuSaveAll_Click);
            // 
            // m_MenuExit
            // 
            this.m_MenuExit.Name = "m_MenuExit";
            this.m_MenuExit.Text = "E&xit";
            this.m_MenuExit.Click += new System.EventHandler(this.m_MenuExit_Click);
            // 
            // m_MenuWindow
            // 
            this.m_MenuWindow.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_MenuPlayControl});
            this.m_MenuWindow.Name = "m_MenuWindow";
            this.m_MenuWindow.Text = "&Window";
            // 
            // m_MenuPlayControl
            // 
            this.m_MenuPlayControl.Name = "m_MenuPlayControl";
            this.m_MenuPlayControl.Text = "&Play Control";
            this.m_MenuPlayControl.Click += new System.EventHandler(this.m_MenuPlayControl_Click);
            // 
            // main
            // 
            this.ClientSize = new System.Drawing.Size(760, 560);
            this.Controls.Add(this.m_Tabs);
            this.Controls.Add(this.m_Menu);
            this.Controls.Add(this.m_Status);
            this.Controls.Add(this.m_TcpClient);
            this.MainMenuStrip = this.m_Menu;
            this.Name = "main";
            this.Text = "Particle Editor";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.main_FormClosed);
            this.m_TcpClient.OnConnect += new ParticleEditor.tcpComClient.tcpComClientEventDelegate(this.m_TcpClient_OnConnect);
            this.m_TcpClient.OnDisconnect += new ParticleEditor.tcpComClient.tcpComClientEventDelegate(this.m_TcpClient_OnDisconnect);
            this.m_PanelPtxRulesDetails.ResumeLayout(false);
            this.m_PanelPtxRulesButtons.ResumeLayout(false);
            this.m_SectionPtxRules.ResumeLayout(false);
            this.m_PanelEmittersDetails.ResumeLayout(false);
            this.m_PanelEmittersButtons.ResumeLayout(false);
            this.m_SectionEmitters.ResumeLayout(false);
            this.m_PanelEffectsDetails.ResumeLayout(false);
            this.m_PanelEffectsButtons.ResumeLayout(false);
            this.m_SectionEffects.ResumeLayout(false);
            this.m_TabProfile.ResumeLayout(false);
            this.m_TabPtxRules.ResumeLayout(false);
            this.m_TabEmitters.ResumeLayout(false);
            this.m_TabEffects.ResumeLayout(false);
            this.m_Tabs.ResumeLayout(false);
            this.m_Status.ResumeLayout(false);
            this.m_Menu.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
