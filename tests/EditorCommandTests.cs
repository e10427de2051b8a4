using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using MessageHandling;
using ParticleEditor;
using Xunit;

namespace Tests
{
	public class EditorCommandTests
	{
		/// <summary>
		/// Returns a list box's entries as strings held in an object array, so they can be compared
		/// with SequenceEqual against object arrays of strings, or searched with Contains.
		/// </summary>
		static object[] Items(ListBox box)
		{
			return box.Items.Cast<object>().Select(o => (object)o.ToString()).ToArray();
		}

		[Fact]
		public void RuleListCommandsCreateRenameRemoveSaveAndLoadRules()
		{
			using (Session s = new Session())
			{
				TestMain ed = s.m_Editor;
				ListBox effects = ed.Get<ListBox>("m_ListEffects");
				ComboBox drawList = ed.Get<ComboBox>("m_ComboDrawList");
				s.Select("m_ListEffects", "fire", () => (drawList.SelectedItem as string) == "default");

				ed.Click("m_ButtonEffectNew");
				// The new effect is named effect_1 and starts with no events. fire is still
				// present, so New adds an effect instead of replacing the selected one.
				Session.Until(() => (effects.SelectedItem as string) == "effect_1" && ed.Get<ListBox>("m_ListEvents").Items.Count == 0);
				Assert.NotNull(DataMod.GetEffectRule("fire"));

				ed.m_Answers.Enqueue("blaze");
				ed.Click("m_ButtonEffectRename");
				Session.Until(() => (effects.SelectedItem as string) == "blaze");
				ed.Click("m_ButtonEffectRemove");
				Session.Until(() => effects.Items.Count == 2);
				Assert.Equal(new[] { "fire", "smoke" }, s.m_Game.m_Effects.Select(e => e.m_Name));

				s.Select("m_ListEffects", "fire", () => true);
				ed.Click("m_ButtonEffectSave");
				Session.Until(() => File.Exists(Path.Combine(s.m_DataDir, "fire.effectrule")));
				// A plain Save writes only the effect rule and not the emitter it uses. Save Deps
				// also writes the rules the effect depends on, smoke_sprite among them.
				Assert.False(File.Exists(Path.Combine(s.m_DataDir, "fire_emit.emitrule")));
				ed.Click("m_ButtonEffectSaveDeps");
				Session.Until(() => File.Exists(Path.Combine(s.m_DataDir, "smoke_sprite.ptxrule")) && File.Exists(Path.Combine(s.m_DataDir, "fire_emit.emitrule")));

				// fire is selected directly, removed, and then loaded back from the file just
				// saved. It must come back selected, with its two events.
				effects.SelectedItem = "fire";
				ed.Click("m_ButtonEffectRemove");
				Session.Until(() => effects.Items.Count == 1);
				ed.m_Files.Enqueue(new[] { Path.Combine(s.m_DataDir, "fire.effectrule") });
				ed.Click("m_ButtonEffectLoad");
				Session.Until(() => (effects.SelectedItem as string) == "fire" && ed.Get<ListBox>("m_ListEvents").Items.Count == 2);

				s.m_Game.m_Effects.RemoveAll(e => e.m_Name == "fire");
				ed.m_Files.Enqueue(new[] { Path.Combine(s.m_DataDir, "fire.effectrule") });
				ed.Click("m_MenuBatchLoad");
				// The stand-in logs a message before it applies it.
				Session.Until(() => s.Log.Contains("kMSG_BATCHLOADEFFECTRULE fire") && s.m_Game.m_Effects.Count == 2);

				ed.Click("m_ButtonEffectProfile");
				Session.Until(() => Items(ed.Get<ListBox>("m_ListProfile")).Contains("    Events: 2"));

				ListBox ptx = ed.Get<ListBox>("m_ListPtxRules");
				s.Select("m_ListPtxRules", "fire_sprite", () => ed.Get<ListBox>("m_ListBehaviors").Items.Count == 1);
				ed.Click("m_ButtonPtxClone");
				// A clone's name begins with the source name followed by _clone, and a new rule's
				// name begins with ptxrule_. The rest of the name is not fixed, so StartsWith is
				// used.
				Session.Until(() => ((ptx.SelectedItem as string) ?? "").StartsWith("fire_sprite_clone"));
				ed.Click("m_ButtonPtxNew");
				Session.Until(() => ptx.Items.Count == 4 && ((ptx.SelectedItem as string) ?? "").StartsWith("ptxrule_"));
				ed.m_Answers.Enqueue("spark");
				ed.Click("m_ButtonPtxRename");
				Session.Until(() => (ptx.SelectedItem as string) == "spark");
				// Clone and New each added one rule to the two starting ones, and the rename added
				// none.
				Assert.Equal(4, s.m_Game.m_PtxRules.Count);
			}
		}

		[Fact]
		public void EffectListsSaveAllAndItsCancel()
		{
			using (Session s = new Session())
			{
				TestMain ed = s.m_Editor;
				// The same file path is used both to save and to load the effect list.
				string list = Path.Combine(s.m_DataDir, "all.effectlist");
				ed.m_Files.Enqueue(new[] { list });
				ed.Click("m_MenuSaveEffectList");
				Session.Until(() => File.Exists(list) && File.Exists(Path.Combine(s.m_DataDir, "smoke.effectrule")));

				// smoke is removed only from the game, so loading the list must put it back there.
				// The count and the order confirm this.
				s.m_Game.m_Effects.RemoveAll(e => e.m_Name == "smoke");
				ed.m_Files.Enqueue(new[] { list });
				ed.Click("m_MenuLoadEffectList");
				Session.Until(() => s.Log.Contains("kMSG_REQUEST_LOAD_EFFECTLIST"));
				Session.Until(() => ed.Get<ListBox>("m_ListEffects").Items.Count == 2 && s.m_Game.m_Effects.Count == 2);
				Assert.Equal(new[] { "fire", "smoke" }, s.m_Game.m_Effects.Select(e => e.m_Name));

				// The saving popup's private name label is read by reflection, so the test can
				// follow the progress text.
				Label label = (Label)typeof(SavingPopup).GetField("m_LabelName", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ed.m_SavingPopup);
				// The data directory is deleted before Save All, and the six files found
				// afterwards show that the command writes every rule into a new directory.
				Directory.Delete(s.m_DataDir, true);
				s.m_Game.m_SaveAllPauseMs = 50;
				ed.Click("m_MenuSaveAll");
				Session.Until(() => label.Text.Contains("of 6"));
				Session.Until(() => !ed.m_SavingPopup.Visible);
				Assert.Contains("save all complete: 6 rules", s.Log);
				Assert.Equal(6, Directory.GetFiles(s.m_DataDir).Length);

				// A longer pause keeps the first rule in progress while Cancel is pressed, and the
				// log then reports one of six rules saved.
				s.m_Game.m_SaveAllPauseMs = 400;
				ed.Click("m_MenuSaveAll");
				Session.Until(() => label.Text.StartsWith("Saving fire "));
				((Button)typeof(SavingPopup).GetField("m_ButtonCancel", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ed.m_SavingPopup)).PerformClick();
				Session.Until(() => !ed.m_SavingPopup.Visible);
				Assert.Contains("save all cancelled after 1 of 6", s.Log);
			}
		}

		[Fact]
		public void TimelineEventsAndEvolutionsOfAnEffect()
		{
			using (Session s = new Session())
			{
				TestMain ed = s.m_Editor;
				ListBox events = ed.Get<ListBox>("m_ListEvents");
				ListBox evos = ed.Get<ListBox>("m_ListEvolutions");
				ListBox evoProps = ed.Get<ListBox>("m_ListEvoProps");
				DataMod.dtaEffectRuleStd fire = s.m_Game.m_Effects[0];
				s.Select("m_ListEffects", "fire", () => events.Items.Count == 2);

				ed.Click("m_ButtonEventNew");
				Session.Until(() => events.Items.Count == 3);
				// The new event is the third one, at index 2.
				events.SelectedIndex = 2;
				ed.Click("m_ButtonEventDelete");
				Session.Until(() => events.Items.Count == 2);
				ed.Click("m_ButtonEventReorder");
				Session.Until(() => events.Items[0].ToString().StartsWith("smoke_emit"));
				// Reorder moves smoke_emit to the front, both in the list and in the game's own
				// event order.
				Assert.Equal("smoke_emit", fire.m_Events[0].m_EmitRuleName);

				// The queued answer names the new evolution, which appears second in the list.
				ed.m_Answers.Enqueue("heat");
				ed.Click("m_ButtonEvoNew");
				Session.Until(() => evos.Items.Count == 2);
				evos.SelectedIndex = 1;
				ed.Get<ListBox>("m_ListEffectKeyframes").SelectedIndex = 1;
				ed.Click("m_ButtonEvoAddProp");
				Session.Until(() => Items(evoProps).SequenceEqual(new object[] { "Zoom" }));
				// The entry at index 1 of the effect keyframe list becomes the first prop of the
				// selected evolution, heat.
				Assert.Equal(2u, fire.m_Evolutions[1].m_Props[0].m_PropID);
				evoProps.SelectedIndex = 0;
				ed.Click("m_ButtonEvoDelProp");
				// The prop must be gone from the game's evolution first, and then from the list.
				Session.Until(() => fire.m_Evolutions[1].m_Props.Count == 0);
				Session.Until(() => evoProps.Items.Count == 0);

				// intensity is the first evolution. It is saved, deleted so that only heat is
				// left, and then loaded back after heat.
				string file = Path.Combine(s.m_DataDir, "intensity.evo");
				evos.SelectedIndex = 0;
				ed.m_Files.Enqueue(new[] { file });
				ed.Click("m_ButtonEvoSave");
				Session.Until(() => File.Exists(file));
				ed.Click("m_ButtonEvoDelete");
				Session.Until(() => Items(evos).SequenceEqual(new object[] { "heat" }));
				evos.SelectedIndex = -1;
				ed.m_Files.Enqueue(new[] { file });
				ed.Click("m_ButtonEvoLoad");
				Session.Until(() => Items(evos).SequenceEqual(new object[] { "heat", "intensity" }));
				// Index 1 now holds the reloaded intensity, and its prop comes back from the file.
				Assert.Equal(1u, fire.m_Evolutions[1].m_Props[0].m_PropID);
			}
		}

		[Fact]
		public void EmitterAttractorAndParticleRuleParts()
		{
			using (Session s = new Session())
			{
				TestMain ed = s.m_Editor;
				CheckBox attractor = ed.Get<CheckBox>("m_CheckAttractor");
				ComboBox attractorDomain = ed.Get<ComboBox>("m_ComboAttractorDomain");
				s.Select("m_ListEmitters", "fire_emit", () => (ed.Get<ComboBox>("m_ComboEmitterDomain").SelectedItem as string) == "box");
				// Turning the attractor on enables its domain box with the box type, and the
				// game's emitter takes the same type. Turning it off clears the game's type to
				// empty.
				attractor.Checked = true;
				Session.Until(() => attractorDomain.Enabled && (attractorDomain.SelectedItem as string) == "box");
				Assert.Equal("box", s.m_Game.m_Emitters[0].m_AttractorDomainType);
				attractor.Checked = false;
				Session.Until(() => !attractorDomain.Enabled && s.m_Game.m_Emitters[0].m_AttractorDomainType == "");

				DataMod.dtaPtxRuleBehavior rule = s.m_Game.m_PtxRules[0];
				ListBox models = ed.Get<ListBox>("m_ListModels");
				ListBox behaviors = ed.Get<ListBox>("m_ListBehaviors");
				s.Select("m_ListPtxRules", "fire_sprite", () => behaviors.Items.Count == 1);
				ed.Get<ComboBox>("m_ComboShader").SelectedItem = "ptfx_model";
				Session.Until(() => rule.m_Shader.m_Name == "ptfx_model");

				// The queued path is the model file that gets chosen, and the list shows it
				// without its folder or extension.
				ed.m_Files.Enqueue(new[] { "/models/rock.mdl" });
				ed.Click("m_ButtonModelAdd");
				Session.Until(() => Items(models).SequenceEqual(new object[] { "rock" }));
				models.SelectedIndex = 0;
				ed.Click("m_ButtonModelRemove");
				Session.Until(() => models.Items.Count == 0 && rule.m_ModelNames.Count == 0);

				ComboBox defs = ed.Get<ComboBox>("m_ComboBehaviorDefs");
				// Definition index 1 adds Velocity after the rule's Age. Adding it a second time
				// is refused, and the refusal is reported in the status bar.
				defs.SelectedIndex = 1;
				ed.Click("m_ButtonBehaviorAdd");
				Session.Until(() => Items(behaviors).SequenceEqual(new object[] { "Age", "Velocity" }));
				ed.Click("m_ButtonBehaviorAdd");
				Session.Until(() => ed.Get<ToolStripStatusLabel>("m_LabelStatus").Text == "The game did not add the behaviour");
				behaviors.SelectedIndex = 1;
				ed.Click("m_ButtonBehaviorDelete");
				Session.Until(() => behaviors.Items.Count == 1 && rule.m_Behaviors.Count == 1);
				behaviors.SelectedIndex = 0;
				ed.Click("m_ButtonBehaviorValidate");
				Session.Until(() => s.Log.Contains("kMSG_REQUEST_VALIDATE_BEHAVIOR_PTXRULE fire_sprite ptxu_Age valid"));
			}
		}

		[Fact]
		public void PlayCommandsAndProfiling()
		{
			using (Session s = new Session())
			{
				TestMain ed = s.m_Editor;
				PlayControlForm play = ed.m_PlayControlForm;
				ed.Click("m_MenuPlayControl");
				s.Select("m_ListEffects", "smoke", () => ed.Get<ListBox>("m_ListEvents").Items.Count == 1);
				// The play buttons act on the selected effect, smoke.
				play.m_ButtonStart.PerformClick();
				play.m_ButtonReset.PerformClick();
				play.m_ButtonFreezeScale.PerformClick();
				play.m_ButtonResetAll.PerformClick();
				play.m_CheckShowNames.Checked = true;
				Session.Until(() => s.Log.Contains("kMSG_SEND_SHOW_EFFECT_NAMES True"));
				// Line endings in the log are normalised to \n before matching. The newline after
				// smoke makes sure the name is exactly smoke, and the second check requires the
				// reset, freeze-scale and reset-all messages on consecutive lines.
				Assert.Contains("kMSG_SEND_STARTEFFECT smoke\n", s.Log.Replace("\r", ""));
				Assert.Contains("kMSG_SEND_RESET_EVENT smoke\nkMSG_SEND_FREEZESCALE smoke\nkMSG_SEND_RESET_EVENT all", s.Log.Replace("\r", ""));

				ListBox profile = ed.Get<ListBox>("m_ListProfile");
				ed.Click("m_ButtonProfileGlobal");
				Session.Until(() => Items(profile).Contains("    Effects: 2"));
				s.Select("m_ListEmitters", "smoke_emit", () => true);
				ed.Click("m_ButtonEmitterProfile");
				Session.Until(() => Items(profile).Contains("Emitter smoke_emit"));
				Assert.Contains("    Used by events: 2", Items(profile));
				s.Select("m_ListPtxRules", "smoke_sprite", () => ed.Get<ListBox>("m_ListBehaviors").Items.Count == 1);
				ed.Click("m_ButtonPtxProfile");
				Session.Until(() => Items(ed.Get<ListBox>("m_ListProfilePtx")).Contains("    Behaviours: 1"));
			}
		}

		/// <summary>
		/// A keyframe window that keeps the UI data passed to ConfigureEditor instead of building
		/// an editor, so a test can see whether the game reconfigured it and with what data.
		/// </summary>
		class ProbeKeyframeForm : TrackViewerFormBase
		{
			public DataMod.KeyframeUiData m_Configured;

			public override void ConfigureEditor(DataMod.KeyframeUiData uidata)
			{
				m_Configured = uidata;
			}
		}

		/// <summary>
		/// The window is added by reflection to TrackViewerFormBase's private static map of open
		/// keyframe windows, under its GetKeyframeId. The id is read after the initializer has set
		/// the rule name, type and property id. Dictionary.Add throws if that id is already in the
		/// map.
		/// </summary>
		static ProbeKeyframeForm OpenProbe(string rule, int type, uint prop)
		{
			ProbeKeyframeForm f = new ProbeKeyframeForm() { m_RuleName = rule, m_RuleType = type, m_PropertyId = prop, Persistant = false };
			Dictionary<string, TrackViewerFormBase> map = (Dictionary<string, TrackViewerFormBase>)typeof(TrackViewerFormBase)
				.GetField("sm_OpenKeyframeMap", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
			map.Add(f.GetKeyframeId(), f);
			f.Show();
			return f;
		}

		[Fact]
		public void KeyframeWindowsFollowTheGameAndKeyframeDataRoundTrips()
		{
			using (Session s = new Session())
			{
				TestMain ed = s.m_Editor;
				ProbeKeyframeForm sprite = OpenProbe("fire_sprite", 2, 20);
				ProbeKeyframeForm smoke = OpenProbe("smoke", 0, 1);
				try
				{
					ed.Disconnect();
					// Disconnecting disables the keyframe window at once, and reconnecting has to
					// enable both windows again.
					Assert.False(sprite.Enabled);
					ed.Click("m_MenuConnect");
					Session.Until(() => sprite.Enabled && smoke.Enabled);

					ed.Get<ListBox>("m_ListEffects").SelectedItem = "smoke";
					// Removing smoke disposes of its keyframe window, while the fire_sprite window
					// stays enabled.
					ed.Click("m_ButtonEffectRemove");
					Session.Until(() => smoke.IsDisposed);
					Assert.True(sprite.Enabled);

					s.Select("m_ListPtxRules", "fire_sprite", () => true);
					// Saving fire_sprite and loading it back makes the probe receive fresh UI
					// data, labelled with four colour channels.
					ed.Click("m_ButtonPtxSave");
					ed.m_Files.Enqueue(new[] { Path.Combine(s.m_DataDir, "fire_sprite.ptxrule") });
					ed.Click("m_ButtonPtxLoad");
					Session.Until(() => sprite.m_Configured != null);
					Assert.Equal(new[] { "R", "G", "B", "A" }, sprite.m_Configured.Labels);

					DataMod.KeyframeData keys = new DataMod.KeyframeData();
					keys.m_KeyData.Add(new DataMod.KeyframeData.Key() { Time = 0.5f, Data = new[] { 0.1f, 0.2f, 0.3f, 0.4f } });
					// Keys are sent for rule fire_sprite with type 2 and property 20, then
					// requested back with the same arguments. The callback parses the one reply
					// into both the UI data and the key data.
					ed.m_DataCon.SendKeyframeData("fire_sprite", 2, 20, -1, -1, keys);
					DataMod.KeyframeData back = null;
					DataMod.KeyframeUiData ui = null;
					ed.m_DataCon.RequestKeyframeData("fire_sprite", 2, 20, -1, -1, b =>
					{
						ui = new DataMod.KeyframeUiData();
						DataMod.LoadXmlStruct(b, ui);
						back = new DataMod.KeyframeData();
						DataMod.LoadXmlStruct(b, back);
					});
					// back is assigned last in the callback, so once it is non-null, ui has been
					// filled as well.
					Session.Until(() => back != null);
					Assert.Equal(1.0f, ui.YMax);
					Assert.Equal(0.5f, back.m_KeyData[0].Time);
					Assert.Equal(new[] { 0.1f, 0.2f, 0.3f, 0.4f }, back.m_KeyData[0].Data);
				}
				finally
				{
					// The probe windows are closed even if a check fails, because OpenProbe opened
					// them rather than the session.
					sprite.Close();
					smoke.Close();
				}
			}
		}
	}
}
