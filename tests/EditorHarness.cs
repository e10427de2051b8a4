using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using GameStandIn;
using ParticleEditor;

namespace Tests
{
	/// <summary>
	/// The real main window, with its prompts and file dialogs answered from queues.
	/// </summary>
	public class TestMain : main
	{
		public Queue<string> m_Answers = new Queue<string>();
		public Queue<string[]> m_Files = new Queue<string[]>();

		protected override string Prompt(string caption, string value)
		{
			return m_Answers.Dequeue();
		}

		protected override string[] AskFiles(string caption, bool save, bool multiselect)
		{
			return m_Files.Dequeue();
		}

		public T Get<T>(string field)
		{
			return (T)typeof(main).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(this);
		}

		public void Click(string button)
		{
			object o = typeof(main).GetField(button, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(this);
			if (o is ToolStripMenuItem)
			{
				((ToolStripMenuItem)o).PerformClick();
				return;
			}
			// A button can only be clicked on the tab that is showing.
			Control page = (Control)o;
			while (!(page is TabPage))
				page = page.Parent;
			Get<TabControl>("m_Tabs").SelectedTab = (TabPage)page;
			((Button)o).PerformClick();
		}
	}

	/// <summary>
	/// The game stand-in started in-process on a free loopback port, and the editor's main window
	/// connected to it through the port written into rmptfx.ini.
	/// </summary>
	public sealed class Session : IDisposable
	{
		public GameServer m_Game;
		public TestMain m_Editor;
		public StringWriter m_GameLog = new StringWriter();
		public string m_DataDir = Path.Combine(Path.GetTempPath(), "standin-" + Guid.NewGuid().ToString("N"));

		public Session(float version = DataMod.kInterfaceVersion, bool connect = true)
		{
			m_Game = new GameServer(version, m_DataDir);
			m_Game.m_Log = m_GameLog;
			int port = m_Game.Start(0);
			ptxForm.m_ConfigFile.IniWriteValue("Connection", "Address", "127.0.0.1");
			ptxForm.m_ConfigFile.IniWriteValue("Connection", "Port", port.ToString());

			m_Editor = new TestMain();
			m_Editor.Show();
			if (!connect)
				return;

			m_Editor.Click("m_MenuConnect");
			ListBox effects = m_Editor.Get<ListBox>("m_ListEffects");
			ListBox ptx = m_Editor.Get<ListBox>("m_ListPtxRules");
			Until(() => effects.Items.Count == 2 && ptx.Items.Count == 2 && PtxClipRegions.m_clipRegionData.Count == 2);
		}

		public string Log
		{
			get { lock (m_GameLog) { return m_GameLog.ToString(); } }
		}

		/// <summary>
		/// Runs the window's message loop until cond holds.
		/// </summary>
		public static void Until(Func<bool> cond, int timeoutMs = 10000)
		{
			Stopwatch sw = Stopwatch.StartNew();
			while (!cond())
			{
				if (sw.ElapsedMilliseconds > timeoutMs)
					throw new TimeoutException("condition not met");
				Application.DoEvents();
				Thread.Sleep(5);
			}
		}

		/// <summary>
		/// Selects a rule in one of the lists and waits until its details are shown.
		/// </summary>
		public void Select(string list, string name, Func<bool> shown)
		{
			m_Editor.Get<ListBox>(list).SelectedItem = name;
			Until(shown);
		}

		public void Dispose()
		{
			m_Editor.Disconnect();
			m_Editor.Close();
			m_Editor.Dispose();
			m_Game.Stop();
			if (Directory.Exists(m_DataDir))
				Directory.Delete(m_DataDir, true);
		}
	}
}
