using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using MessageHandling;
using ParticleEditor;
using Xunit;

namespace Tests
{
	public class ParticleEditorTests
	{
		[Fact]
		public void EditorConnectsShowsTheGamesRulesAndSendsAnEdit()
		{
			using (Session s = new Session())
			{
				TestMain ed = s.m_Editor;
				Assert.Equal(new object[] { "fire", "smoke" }, ed.Get<ListBox>("m_ListEffects").Items.Cast<object>());
				Assert.Equal(new object[] { "fire_emit", "smoke_emit" }, ed.Get<ListBox>("m_ListEmitters").Items.Cast<object>());
				// Session's constructor waits only for the effect list, the ptx list and the clip
				// regions, so these combos may still be filling and are polled rather than
				// asserted.
				Session.Until(() => ed.Get<ComboBox>("m_ComboBlendSet").Items.Count == 3 && ed.Get<ComboBox>("m_ComboDrawList").Items.Count == 2
					&& ed.Get<ComboBox>("m_ComboEmitterDomain").Items.Count == 3 && ed.Get<ComboBox>("m_ComboAttractorDomain").Items.Count == 3
					&& ed.Get<ComboBox>("m_ComboDrawType").Items.Count == 3 && ed.Get<CheckedListBox>("m_CheckedListGameFlags").Items.Count == 2);

				ComboBox drawList = ed.Get<ComboBox>("m_ComboDrawList");
				// The effect's details arrive asynchronously; the draw list showing "default"
				// marks that they have been applied.
				s.Select("m_ListEffects", "fire", () => (drawList.SelectedItem as string) == "default");
				Assert.Equal(2, ed.Get<ListBox>("m_ListEvents").Items.Count);
				Assert.Equal(new[] { "Colour Tint", "Zoom" }, ed.Get<ListBox>("m_ListEffectKeyframes").Items.Cast<object>().Select(o => o.ToString()));

				ed.Get<ComboBox>("m_ComboDataVolume").SelectedItem = "box";
				Session.Until(() => s.Log.Contains("kMSG_SEND_EFFECTINFO fire drawlist=default volume=2"));

				ComboBox texture = ed.Get<ComboBox>("m_ComboTexture");
				s.Select("m_ListPtxRules", "smoke_sprite", () => (texture.SelectedItem as string) == "smoke_tex");
				Assert.Equal("Frames 0 - 3", ed.Get<Label>("m_LabelFrames").Text);
				texture.SelectedItem = "fire_tex";
				// The edit is checked on the game's own rule list rather than in the log.
				Session.Until(() => s.m_Game.m_PtxRules.Find(r => r.m_Name == "smoke_sprite").m_TextureName == "fire_tex");

				ed.m_PlayControlForm.m_TimeScalar.Value = 2.5m;
				// The time scalar is sent together with the currently selected effect, here
				// "fire".
				Session.Until(() => s.Log.Contains("kMSG_SEND_PLAY_CONTROL_INFO effect=fire timescale=2.5"));

				// Reconnecting fills the lists anew; the clip regions come after the domain types.
				ed.Disconnect();
				// Clearing the static list means the count of 2 below can only come from the new
				// connection.
				PtxClipRegions.m_clipRegionData.Clear();
				ed.Click("m_MenuConnect");
				Session.Until(() => PtxClipRegions.m_clipRegionData.Count == 2);
				Assert.Equal(new[] { "box", "sphere", "cylinder", "vortex" }, DataMod.m_SDataMod.m_DomainTypes);
			}
		}

		/// <summary>
		/// Calls the base client's Update with itself as sender, so a test can run one step of the
		/// client by hand.
		/// </summary>
		class TickClient : tcpComClient
		{
			public void Tick()
			{
				Update(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Ticks the client, without the message loop, until cond holds; returns what a tick threw.
		/// </summary>
		static Exception TickUntil(TickClient client, Func<bool> cond)
		{
			// Every exception a tick throws is caught so the loop keeps running until the
			// deadline, and only the last one is kept.
			Exception thrown = null;
			DateTime end = DateTime.Now.AddSeconds(10);
			while (!cond() && DateTime.Now < end)
			{
				try { client.Tick(); }
				catch (Exception e) { thrown = e; }
				System.Threading.Thread.Sleep(5);
			}
			// Fails the test when the ten seconds ran out before cond held.
			Assert.True(cond());
			return thrown;
		}

		[Fact]
		public void ClientKeepsItsOwnConnectionAndDropsFailedAndBrokenPackets()
		{
			// Port 0 lets the system pick a free port, which is read back from the endpoint.
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			TickClient client = new TickClient() { Address = "127.0.0.1", Port = port };
			TickClient other = new TickClient() { Address = "127.0.0.1", Port = port };
			try
			{
				client.Start();
				// Blocks until the client's connection arrives; game is the server-side socket
				// used to send raw frames.
				Socket game = listener.AcceptSocket();

				// Another client that disconnects leaves this one connected.
				other.Start();
				// The other client's connection is never accepted, and stopping it must not
				// disturb the first client.
				other.Stop();
				Assert.True(client.IsConnected());

				// A message whose handler throws is not handled again.
				int handled = 0;
				client.OnCompleteBuffer += delegate { handled++; throw new InvalidOperationException("bad message"); };
				// A length prefix of 4 followed by a four-byte body, forming one complete frame.
				game.Send(new byte[] { 4, 0, 0, 0, 99, 0, 0, 0 });
				TickUntil(client, () => handled > 0);
				// Two more ticks show that the failed buffer was dropped rather than retried.
				client.Tick();
				client.Tick();
				Assert.Equal(1, handled);

				// The game closing in the middle of a message disconnects the client.
				game.Send(new byte[] { 10, 0, 0, 0, 99, 0, 0 });
				game.Close();
				// Null means that no tick threw while the client noticed the close.
				Assert.Null(TickUntil(client, () => !client.IsConnected()));
			}
			finally
			{
				client.Stop();
				client.Dispose();
				other.Dispose();
				listener.Stop();
			}
		}

		[Fact]
		public void VersionCheckDisconnectsOnAMismatchAndKeepsGen9Runtimes()
		{
			// The test expects a negated interface version to be accepted as a Gen9 runtime and to
			// stay connected.
			using (Session s = new Session(-DataMod.kInterfaceVersion))
			{
				Assert.True(s.m_Editor.m_DataCon.m_RunningGen9);
				Assert.True(s.m_Editor.m_DataCon.IsConnected());
			}

			// connect is false because the constructor would otherwise wait for lists that never
			// fill after a mismatch.
			using (Session s = new Session(DataMod.kInterfaceVersion + 1, false))
			{
				// This WinForms timer ticks on the UI thread, so every 50 ms it closes any form
				// whose type name contains MessageBox; a modal box shown on the mismatch would
				// otherwise stall the test.
				Timer closer = new Timer() { Interval = 50 };
				closer.Tick += delegate
				{
					foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name.Contains("MessageBox")).ToList())
						f.Close();
				};
				closer.Start();
				s.m_Editor.Click("m_MenuConnect");
				// Waits for both sides: the editor has dropped the link and the game has logged
				// the disconnect.
				Session.Until(() => !s.m_Editor.m_DataCon.IsConnected() && s.Log.Contains("editor disconnected"));
				closer.Stop();
				Assert.Equal("Disconnected", s.m_Editor.Get<ToolStripStatusLabel>("m_LabelStatus").Text);
				Assert.False(s.m_Editor.m_DataCon.m_RunningGen9);
			}
		}

		[Fact]
		public void ByteBufferFramesLittleEndianAndReadsBackWhatItWrote()
		{
			tcpByteBuffer msg = new tcpByteBuffer(64);
			msg.BeginTCPBuffer();
			msg.Write_u32(0x30);
			msg.Write_s32(-2);
			msg.Write_float(1.5f);
			msg.Write_bool(true);
			msg.Write_u8(7);
			msg.Write_const_char("h\u00e9");
			msg.EndTCPBuffer();

			// The 22 bytes are a 4-byte prefix plus 4 + 4 + 4 + 1 + 1 + 4, where the string is
			// 'h', é as two UTF-8 bytes and a terminating 0; the prefix holds 18, the length after
			// itself.
			Assert.Equal(22, msg.GetLength());
			// -2 is FE FF FF FF in two's complement, and 1.5f is 0x3FC00000 stored low byte first.
			Assert.Equal(new byte[] { 18, 0, 0, 0, 0x30, 0, 0, 0, 0xFE, 0xFF, 0xFF, 0xFF, 0, 0, 0xC0, 0x3F, 1, 7, (byte)'h', 0xC3, 0xA9, 0 },
				msg.m_Storage.Take(22).ToArray());

			// tcpComClient reads the length, then fills a buffer of length + 4 that is ready when full.
			tcpByteBuffer packet = new tcpByteBuffer((int)msg.Read_u32() + 4);
			Array.Copy(msg.m_Storage, packet.m_Storage, 22);
			packet.SetLength(21);
			// One byte short of full is not ready.
			Assert.False(packet.IsReady());
			packet.SetLength(22);
			Assert.True(packet.IsReady());

			// Skips the 4-byte length prefix.
			packet.SetReadPos(4);
			Assert.Equal(0x30u, packet.Read_u32());
			Assert.Equal(-2, packet.Read_s32());
			Assert.Equal(1.5f, packet.Read_float());
			Assert.True(packet.Read_bool());
			Assert.Equal(7, packet.Read_u8());
			Assert.Equal("h\u00e9", packet.Read_const_char());
		}

		[Fact]
		public void DataConDropsIdZeroAndFiresAResponderOnce()
		{
			using (Session s = new Session(connect: false))
			{
				DataCon con = s.m_Editor.m_DataCon;
				// The private OnCompleteBuffer handler is invoked directly, so frames reach
				// dispatch without a network connection.
				MethodInfo dispatch = typeof(DataCon).GetMethod("OnCompleteBuffer", BindingFlags.NonPublic | BindingFlags.Instance);
				// Each frame holds a u32 id followed by a bool.
				Func<uint, tcpByteBuffer> frame = id =>
				{
					tcpByteBuffer b = new tcpByteBuffer(16);
					b.BeginTCPBuffer();
					b.Write_u32(id);
					b.Write_bool(true);
					b.EndTCPBuffer();
					return b;
				};

				int zeroCalls = 0;
				tcpComObj zero = new tcpComObj(0);
				zero.OnRecieveData += delegate { zeroCalls++; };
				con.AddComObj(zero);
				dispatch.Invoke(con, new object[] { frame(0) });
				// A frame with id 0 is not dispatched, not even to a com object registered under
				// id 0.
				Assert.Equal(0, zeroCalls);

				int calls = 0;
				bool answer = false;
				uint responder = con.AddResponder(b => { calls++; answer = b.Read_bool(); });
				uint next = con.AddResponder(b => { });
				// Responder ids are handed out consecutively.
				Assert.Equal(responder + 1, next);
				dispatch.Invoke(con, new object[] { frame(responder) });
				dispatch.Invoke(con, new object[] { frame(responder) });
				// The same id sent twice calls the responder only once.
				Assert.Equal(1, calls);
				Assert.True(answer);
			}
		}

		[Fact]
		public void IniFileKeysIgnoreCaseAndSurviveAReload()
		{
			string path = System.IO.Path.GetTempFileName();
			Ini.IniFile ini = new Ini.IniFile(path);
			ini.IniWriteValue("main", "Left", "40");
			ini.IniWriteValue("Main", "TOP", "30");

			// A second instance reads the file from disk, so this checks what was written, not
			// what was cached.
			Ini.IniFile again = new Ini.IniFile(path);
			Assert.Equal("40", again.IniReadValueDefault("MAIN", "LEFT", "0"));
			Assert.Equal("30", again.IniReadValueDefault("main", "top", "0"));
			Assert.Equal("7", again.IniReadValueDefault("main", "WIDTH", "7"));
			// A key under another section is not found, so the default comes back.
			Assert.Equal("7", again.IniReadValueDefault("other", "TOP", "7"));
			System.IO.File.Delete(path);
		}

		[Fact]
		public void MainWindowPositionAndSectionHeightsPersist()
		{
			using (Session s = new Session(connect: false))
			{
				s.m_Editor.Left = 61;
				s.m_Editor.Get<ptxSubSection>("m_SectionEffects").Height = 123;
				// Gives the play control form a known left before it is opened.
				ptxForm.m_ConfigFile.IniWriteValue("PlayControl", "LEFT", "0");
				s.m_Editor.Click("m_MenuPlayControl");
				s.m_Editor.m_PlayControlForm.Left = 47;
				s.m_Editor.m_PlayControlForm.Close();
			}
			// The first session's Dispose closed the windows, and this session expects their
			// positions and sizes back from the config file.
			using (Session s = new Session(connect: false))
			{
				Assert.Equal(61, s.m_Editor.Left);
				Assert.Equal(123, s.m_Editor.Get<ptxSubSection>("m_SectionEffects").Height);
				s.m_Editor.Click("m_MenuPlayControl");
				Assert.Equal(47, s.m_Editor.m_PlayControlForm.Left);
			}
		}

		[Fact]
		public void ClipRegionsKeepTheIndexOnAnUnknownTextureAndCountFrames()
		{
			PtxClipRegions.m_clipRegionData.Clear();
			PtxClipRegions.m_clipRegionData.Add(new PtxClipRegionData() { m_textureName = "a", m_numTexCols = 4, m_numTexRows = 4 });
			PtxClipRegions.m_clipRegionData.Add(new PtxClipRegionData() { m_textureName = "b", m_numTexCols = 2, m_numTexRows = 3 });

			PtxClipRegions.SetCurrTexIndex("b");
			// b has 2 × 3 = 6 cells and reports 5 frames; a with 4 × 4 = 16 reports 15.
			Assert.Equal(5, PtxClipRegions.GetCurrTexNumFrames());
			PtxClipRegions.SetCurrTexIndex("missing");
			// An unknown name leaves the index on b, which was selected last.
			Assert.Equal(1, PtxClipRegions.m_currTexIndex);
			PtxClipRegions.SetCurrTexIndex("a");
			Assert.Equal(15, PtxClipRegions.GetCurrTexNumFrames());
		}
	}
}
