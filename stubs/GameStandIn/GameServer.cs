// Stand-in for the game that the particle editor connects to over TCP: not a game. It listens on
// 127.0.0.1, serves one editor at a time, prints one line for each message it receives, and keeps
// a small scene of rules that the editor's requests read and change. It reads and writes with the
// editor's own MessageHandling.tcpByteBuffer and DataMod rule classes, so both sides share one
// format, and takes the message ids from DataCon. It creates no DataMod or DataCon of its own.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using MessageHandling;
using ParticleEditor;

namespace GameStandIn
{
    public class GameServer
    {
        private const int BUFFER_SIZE = 64 * 1024;
        private const string kPtxRuleType = "ptxparticlerule";

        // Rule kinds as the editor sends them.
        private const int kEffect = 0;
        private const int kEmitter = 1;
        private const int kPtx = 2;

        private static readonly string[] s_Extensions = { ".effectrule", ".emitrule", ".ptxrule" };

        private Dictionary<uint, string> m_MessageNames = new Dictionary<uint, string>();
        private float m_Version;
        private string m_DataDir;
        private TcpListener m_Listener;
        private Socket m_Socket;
        private readonly object m_Lock = new object();
        private volatile bool m_CancelSaveAll = false;
        private int m_NewCount = 0;

        public TextWriter m_Log = Console.Out;
        public int m_SaveAllPauseMs = 150;

        public List<DataMod.dtaEffectRuleStd> m_Effects = new List<DataMod.dtaEffectRuleStd>();
        public List<DataMod.dtaStdEmitRule> m_Emitters = new List<DataMod.dtaStdEmitRule>();
        public List<DataMod.dtaPtxRuleBehavior> m_PtxRules = new List<DataMod.dtaPtxRuleBehavior>();
        public Dictionary<string, DataMod.KeyframeData> m_Keyframes = new Dictionary<string, DataMod.KeyframeData>();

        public List<KeyValuePair<string, byte>> m_DomainTypes = new List<KeyValuePair<string, byte>>();
        public List<string> m_BlendSets = new List<string>() { "normal", "add", "subtract" };
        public List<string> m_Shaders = new List<string>() { "ptfx_sprite", "ptfx_model" };
        public List<string> m_DrawTypes = new List<string>() { "sprite", "model", "trail" };
        public List<KeyValuePair<string, string>> m_Behaviors = new List<KeyValuePair<string, string>>();
        public List<string> m_DrawLists = new List<string>() { "default", "water" };
        public List<string> m_GameFlags = new List<string>() { "castShadows", "useCulling" };
        public List<string> m_VolumeTypes = new List<string>() { "none", "sphere", "box" };
        public List<PtxClipRegionData> m_ClipRegions = new List<PtxClipRegionData>();

        public GameServer(float version, string dataDir)
        {
            m_Version = version;
            m_DataDir = dataDir;
            foreach (FieldInfo f in typeof(DataCon).GetFields(BindingFlags.NonPublic | BindingFlags.Static))
            {
                if (f.Name.StartsWith("kMSG_"))
                    m_MessageNames[(uint)f.GetValue(null)] = f.Name;
            }
            BuildScene();
        }

        #region Scene
        private static DataMod.dtaPtxKeyframeProp Prop(string name, uint id)
        {
            DataMod.dtaPtxKeyframeProp p = new DataMod.dtaPtxKeyframeProp();
            p.m_Name = name;
            p.m_PropID = id;
            return p;
        }

        private DataMod.dtaEffectRuleStd NewEffect(string name)
        {
            DataMod.dtaEffectRuleStd e = new DataMod.dtaEffectRuleStd();
            e.m_Name = name;
            e.m_KeyframeProps.Add(Prop("Colour Tint", 1));
            e.m_KeyframeProps.Add(Prop("Zoom", 2));
            e.m_DrawListName = m_DrawLists[0];
            e.m_GameSpecificBools.AddRange(m_GameFlags.Select(f => false));
            return e;
        }

        private DataMod.dtaStdEmitRule NewEmitter(string name)
        {
            DataMod.dtaStdEmitRule e = new DataMod.dtaStdEmitRule();
            e.m_Name = name;
            e.m_KeyframeProps.Add(Prop("Spawn Rate", 10));
            e.m_KeyframeProps.Add(Prop("Life", 11));
            e.m_EmitterDomainType = "box";
            e.m_VelocityDomainType = "sphere";
            return e;
        }

        private DataMod.dtaPtxRuleBehavior NewPtxRule(string name)
        {
            DataMod.dtaPtxRuleBehavior r = new DataMod.dtaPtxRuleBehavior();
            r.m_Name = name;
            r.m_KeyframeProps.Add(Prop("Colour", 20));
            r.m_KeyframeProps.Add(Prop("Size", 21));
            r.m_BlendSet = m_BlendSets[0];
            r.m_DrawType = m_DrawTypes[0];
            r.m_TextureName = m_ClipRegions[0].m_textureName;
            r.m_Shader.m_Name = m_Shaders[0];
            return r;
        }

        private static DataMod.dtaTimelineEvent Event(string emitter, string ptx, float start)
        {
            DataMod.dtaTimelineEvent e = new DataMod.dtaTimelineEvent();
            e.m_EmitRuleName = emitter;
            e.m_PtxRuleName = ptx;
            e.m_StartTime = start;
            return e;
        }

        private void AddBehavior(DataMod.dtaPtxRuleBehavior rule, string id)
        {
            DataMod.dtaPtxBehavior b = new DataMod.dtaPtxBehavior();
            b.m_PtxRule = rule;
            b.m_BehaviorId = id;
            rule.m_Behaviors.Add(b);
        }

        private void BuildScene()
        {
            m_DomainTypes.Add(new KeyValuePair<string, byte>("box", 0x7));
            m_DomainTypes.Add(new KeyValuePair<string, byte>("sphere", 0x7));
            m_DomainTypes.Add(new KeyValuePair<string, byte>("cylinder", 0x3));
            m_DomainTypes.Add(new KeyValuePair<string, byte>("vortex", 0x4));
            m_Behaviors.Add(new KeyValuePair<string, string>("ptxu_Age", "Age"));
            m_Behaviors.Add(new KeyValuePair<string, string>("ptxu_Velocity", "Velocity"));
            m_Behaviors.Add(new KeyValuePair<string, string>("ptxu_Colour", "Colour"));
            m_Behaviors.Add(new KeyValuePair<string, string>("ptxd_Sprite", "Sprite Draw"));
            m_ClipRegions.Add(new PtxClipRegionData() { m_textureName = "fire_tex", m_numTexCols = 4, m_numTexRows = 4 });
            m_ClipRegions.Add(new PtxClipRegionData() { m_textureName = "smoke_tex", m_numTexCols = 2, m_numTexRows = 2 });

            foreach (string n in new[] { "fire", "smoke" })
            {
                m_Emitters.Add(NewEmitter(n + "_emit"));
                DataMod.dtaPtxRuleBehavior ptx = NewPtxRule(n + "_sprite");
                ptx.m_TextureName = n + "_tex";
                AddBehavior(ptx, "ptxu_Age");
                m_PtxRules.Add(ptx);
            }

            DataMod.dtaEffectRuleStd fire = NewEffect("fire");
            fire.m_Events.Add(Event("fire_emit", "fire_sprite", 0.5f));
            fire.m_Events.Add(Event("smoke_emit", "smoke_sprite", 0.0f));
            DataMod.dtaEvolution evo = new DataMod.dtaEvolution();
            evo.m_Name = "intensity";
            evo.m_Props.Add(new DataMod.dtaEvolvedProp() { m_EventIdx = -1, m_PropID = 1 });
            fire.m_Evolutions.Add(evo);
            m_Effects.Add(fire);

            DataMod.dtaEffectRuleStd smoke = NewEffect("smoke");
            smoke.m_Events.Add(Event("smoke_emit", "smoke_sprite", 0.0f));
            m_Effects.Add(smoke);
        }

        private DataMod.dtaRule FindRule(int type, string name)
        {
            if (type == kEffect)
                return m_Effects.Find(r => r.m_Name == name);
            if (type == kEmitter)
                return m_Emitters.Find(r => r.m_Name == name);
            return m_PtxRules.Find(r => r.m_Name == name);
        }

        private string UniqueName(int type, string stem)
        {
            string name;
            do
            {
                name = stem + "_" + (++m_NewCount);
            } while (FindRule(type, name) != null);
            return name;
        }

        /// <summary>
        /// Replaces the rule of the same name in its place, or adds the rule at the end.
        /// </summary>
        private void PutRule(int type, DataMod.dtaRule rule)
        {
            if (type == kEffect)
                Put(m_Effects, (DataMod.dtaEffectRuleStd)rule);
            else if (type == kEmitter)
                Put(m_Emitters, (DataMod.dtaStdEmitRule)rule);
            else
                Put(m_PtxRules, (DataMod.dtaPtxRuleBehavior)rule);
        }

        private static void Put<T>(List<T> list, T rule) where T : DataMod.dtaRule
        {
            int index = list.FindIndex(r => r.m_Name == rule.m_Name);
            if (index >= 0)
                list[index] = rule;
            else
                list.Add(rule);
        }

        private static DataMod.dtaRule CreateRule(int type)
        {
            if (type == kEffect)
                return new DataMod.dtaEffectRuleStd();
            if (type == kEmitter)
                return new DataMod.dtaStdEmitRule();
            return new DataMod.dtaPtxRuleBehavior();
        }
        #endregion

        #region Connection
        /// <summary>
        /// Listens on 127.0.0.1 (a free port when port is 0) and returns the port.
        /// </summary>
        public int Start(int port)
        {
            m_Listener = new TcpListener(IPAddress.Loopback, port);
            m_Listener.Start();
            Thread t = new Thread(Serve);
            t.IsBackground = true;
            t.Start();
            return ((IPEndPoint)m_Listener.LocalEndpoint).Port;
        }

        public void Stop()
        {
            m_Listener.Stop();
            Socket s = m_Socket;
            if (s != null)
                s.Close();
        }

        private void Serve()
        {
            try
            {
                while (true)
                {
                    m_Socket = m_Listener.AcceptSocket();
                    Log("editor connected");
                    Send("kMSG_SYSINFO", b => b.Write_float(m_Version));
                    try
                    {
                        while (true)
                        {
                            tcpByteBuffer msg = ReadFrame();
                            lock (m_Lock)
                            {
                                Handle(msg);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        if (!(e is IOException || e is SocketException || e is ObjectDisposedException))
                            Log("error: " + e);
                    }
                    m_Socket.Close();
                    m_CancelSaveAll = true;
                    Log("editor disconnected");
                }
            }
            catch (SocketException)
            {
                // The listener was stopped.
            }
            catch (ObjectDisposedException)
            {
            }
        }

        private void ReadExact(byte[] data, int offset, int count)
        {
            while (count > 0)
            {
                int read = m_Socket.Receive(data, offset, count, SocketFlags.None);
                if (read <= 0)
                    throw new IOException("closed");
                offset += read;
                count -= read;
            }
        }

        private tcpByteBuffer ReadFrame()
        {
            tcpByteBuffer head = new tcpByteBuffer(4);
            ReadExact(head.m_Storage, 0, 4);
            int length = (int)head.Read_u32();
            tcpByteBuffer msg = new tcpByteBuffer(length + 4);
            Array.Copy(head.m_Storage, msg.m_Storage, 4);
            ReadExact(msg.m_Storage, 4, length);
            msg.SetLength(length + 4);
            msg.SetReadPos(4);
            return msg;
        }

        private void Log(string line)
        {
            lock (m_Log)
            {
                m_Log.WriteLine(line);
                m_Log.Flush();
            }
        }

        private uint Id(string name)
        {
            return m_MessageNames.First(kv => kv.Value == name).Key;
        }

        private void Send(string name, Action<tcpByteBuffer> write)
        {
            Send(Id(name), write);
        }

        private void Send(uint id, Action<tcpByteBuffer> write)
        {
            tcpByteBuffer msg = new tcpByteBuffer(BUFFER_SIZE);
            msg.BeginTCPBuffer();
            msg.Write_u32(id);
            write(msg);
            msg.EndTCPBuffer();
            lock (m_Lock)
            {
                m_Socket.Send(msg.m_Storage, msg.GetLength(), SocketFlags.None);
            }
        }
        #endregion

        #region Replies
        private void SendList(int type)
        {
            IEnumerable<DataMod.dtaRule> rules = type == kEffect ? m_Effects.Cast<DataMod.dtaRule>()
                : type == kEmitter ? m_Emitters.Cast<DataMod.dtaRule>() : m_PtxRules.Cast<DataMod.dtaRule>();
            string[] names = { "kMSG_EFFECTLIST", "kMSG_EMITTERLIST", "kMSG_PTXTLIST" };
            Send(names[type], b =>
            {
                b.Write_u32((uint)rules.Count());
                foreach (DataMod.dtaRule r in rules)
                {
                    b.Write_const_char(r.m_Name);
                    b.Write_u32((uint)r.m_Name.GetHashCode());
                }
            });
        }

        private void SendInfo(int type, string name)
        {
            DataMod.dtaRule rule = FindRule(type, name);
            if (rule == null)
                return;

            string[] names = { "kMSG_EFFECTINFO", "kMSG_EMITINFO", "kMSG_PTXRULEINFO" };
            Send(names[type], b =>
            {
                b.Write_const_char(name);
                if (type == kPtx)
                    b.Write_const_char(kPtxRuleType);
                rule.WriteToByteBuffer(b);
            });
        }

        private void SendListAndInfo(int type, string name)
        {
            SendList(type);
            SendInfo(type, name);
        }

        private static string KeyframeId(string rule, int type, uint prop, int eventIdx, int evoIdx)
        {
            return TrackViewerFormBase.GetKeyframeId(rule, type, prop, eventIdx, evoIdx);
        }

        private DataMod.KeyframeUiData KeyframeUi(int type, string ruleName, uint propId)
        {
            DataMod.dtaRule rule = FindRule(type, ruleName);
            DataMod.dtaPtxKeyframeProp prop = rule == null ? null : rule.m_KeyframeProps.Find(p => p.m_PropID == propId);
            DataMod.KeyframeUiData ui = new DataMod.KeyframeUiData();
            if (prop != null && prop.m_Name.StartsWith("Colour"))
            {
                ui.Labels.AddRange(new[] { "R", "G", "B", "A" });
            }
            else
            {
                ui.Labels.AddRange(new[] { "Value", "", "", "" });
                ui.YMax = 10.0f;
            }
            return ui;
        }

        private DataMod.KeyframeData Keyframe(string id)
        {
            DataMod.KeyframeData data;
            if (!m_Keyframes.TryGetValue(id, out data))
            {
                data = new DataMod.KeyframeData();
                DataMod.KeyframeData.Key k = new DataMod.KeyframeData.Key();
                k.Data = new float[] { 1, 1, 1, 1 };
                data.m_KeyData.Add(k);
                m_Keyframes[id] = data;
            }
            return data;
        }

        private bool KeyframeExists(string ruleName, int type, uint propId, int eventIdx, int evoIdx)
        {
            DataMod.dtaRule rule = FindRule(type, ruleName);
            if (rule == null)
                return false;
            DataMod.dtaEffectRule effect = rule as DataMod.dtaEffectRule;
            if (evoIdx >= 0)
                return effect != null && evoIdx < effect.m_Evolutions.Count && effect.m_Evolutions[evoIdx].m_Props.Exists(p => p.m_PropID == propId && p.m_EventIdx == eventIdx);
            return rule.m_KeyframeProps.Exists(p => p.m_PropID == propId);
        }

        private void SendKeyframeUpdate(string ruleName, int type, uint propId, int eventIdx, int evoIdx)
        {
            Send("kMSG_REQUEST_UPDATE_KEYFRAME_UI", b =>
            {
                b.Write_const_char(ruleName);
                b.Write_s32(type);
                b.Write_u32(propId);
                b.Write_s32(eventIdx);
                b.Write_s32(evoIdx);
                DataMod.SaveXmlStruct(b, "KeyframeUiData", KeyframeUi(type, ruleName, propId));
                DataMod.SaveXmlStruct(b, "rage__ptxKeyframe", Keyframe(KeyframeId(ruleName, type, propId, eventIdx, evoIdx)));
            });
        }

        private void SendProfile(uint id, params object[] labelsAndValues)
        {
            Send(id, b =>
            {
                b.Write_u32((uint)(labelsAndValues.Length / 2));
                for (int i = 0; i < labelsAndValues.Length; i += 2)
                {
                    b.Write_const_char((string)labelsAndValues[i]);
                    b.Write_float(Convert.ToSingle(labelsAndValues[i + 1]));
                }
            });
        }
        #endregion

        #region Files
        private string DataPath(string fileName)
        {
            Directory.CreateDirectory(m_DataDir);
            return Path.Combine(m_DataDir, Path.GetFileName(fileName));
        }

        private void SaveRule(int type, DataMod.dtaRule rule)
        {
            tcpByteBuffer b = new tcpByteBuffer(BUFFER_SIZE);
            rule.WriteToByteBuffer(b);
            File.WriteAllBytes(DataPath(rule.m_Name + s_Extensions[type]), b.m_Storage.Take(b.GetLength()).ToArray());
        }

        /// <summary>
        /// Reads a rule written by SaveRule into the scene; false when there is no such file.
        /// </summary>
        private bool LoadRule(int type, string name)
        {
            string path = DataPath(name + s_Extensions[type]);
            if (!File.Exists(path))
            {
                Log("  no file " + path);
                return false;
            }
            byte[] bytes = File.ReadAllBytes(path);
            tcpByteBuffer b = new tcpByteBuffer(bytes.Length);
            Array.Copy(bytes, b.m_Storage, bytes.Length);
            DataMod.dtaRule rule = CreateRule(type);
            rule.LoadFromByteBuffer(b);
            PutRule(type, rule);
            return true;
        }

        private void LoadRuleAndUpdate(int type, string name)
        {
            if (!LoadRule(type, name))
                return;
            SendListAndInfo(type, name);
            foreach (DataMod.dtaPtxKeyframeProp p in FindRule(type, name).m_KeyframeProps)
                SendKeyframeUpdate(name, type, p.m_PropID, -1, -1);
        }

        private void SaveAll()
        {
            List<KeyValuePair<int, DataMod.dtaRule>> all = new List<KeyValuePair<int, DataMod.dtaRule>>();
            lock (m_Lock)
            {
                all.AddRange(m_Effects.Select(r => new KeyValuePair<int, DataMod.dtaRule>(kEffect, r)));
                all.AddRange(m_Emitters.Select(r => new KeyValuePair<int, DataMod.dtaRule>(kEmitter, r)));
                all.AddRange(m_PtxRules.Select(r => new KeyValuePair<int, DataMod.dtaRule>(kPtx, r)));
            }
            try
            {
                for (int i = 0; i < all.Count; ++i)
                {
                    Thread.Sleep(m_SaveAllPauseMs);
                    if (m_CancelSaveAll)
                    {
                        Log("  save all cancelled after " + i + " of " + all.Count);
                        Send("kMSG_CANCEL_SAVE_ALL", b => { });
                        return;
                    }
                    lock (m_Lock)
                    {
                        SaveRule(all[i].Key, all[i].Value);
                    }
                    int saved = i + 1;
                    Send("kMSG_SAVE_ALL_PROGRESS", b =>
                    {
                        b.Write_s32(saved);
                        b.Write_s32(all.Count);
                        b.Write_const_char(all[saved - 1].Value.m_Name);
                    });
                }
                Log("  save all complete: " + all.Count + " rules");
                Send("kMSG_SAVE_ALL_COMPLETE", b => { });
            }
            catch (Exception e)
            {
                if (!(e is SocketException || e is ObjectDisposedException))
                    Log("error: " + e);
            }
        }
        #endregion

        #region Messages
        private void Handle(tcpByteBuffer msg)
        {
            uint id = msg.Read_u32();
            if (id == 0)
            {
                Log("ping");
                return;
            }

            string name;
            if (!m_MessageNames.TryGetValue(id, out name))
            {
                Log("unknown message 0x" + id.ToString("X"));
                return;
            }

            string line = name;
            Action after = null;
            switch (name)
            {
                case "kMSG_EFFECTLIST": after = () => SendList(kEffect); break;
                case "kMSG_EMITTERLIST": after = () => SendList(kEmitter); break;
                case "kMSG_PTXTLIST": after = () => SendList(kPtx); break;
                case "kMSG_DOMAIN_LIST":
                    after = () => Send(name, b =>
                    {
                        b.Write_u32((uint)m_DomainTypes.Count);
                        foreach (KeyValuePair<string, byte> d in m_DomainTypes)
                        {
                            b.Write_const_char(d.Key);
                            b.Write_u8(d.Value);
                        }
                    });
                    break;
                case "kMSG_BLENDSET_LIST":
                case "kMSG_SHADER_LIST":
                    List<string> names = name == "kMSG_BLENDSET_LIST" ? m_BlendSets : m_Shaders;
                    after = () => Send(name, b =>
                    {
                        b.Write_u8((byte)names.Count);
                        names.ForEach(b.Write_const_char);
                    });
                    break;
                case "kMSG_SEND_GAME_SPECIFIC_DATA":
                    after = () => Send(name, b =>
                    {
                        b.Write_s32(m_GameFlags.Count);
                        m_GameFlags.ForEach(b.Write_const_char);
                        b.Write_s32(m_VolumeTypes.Count);
                        m_VolumeTypes.ForEach(b.Write_const_char);
                    });
                    break;
                case "kMSG_SEND_BEHAVIOR_LIST":
                    after = () => Send(name, b =>
                    {
                        b.Write_u32((uint)m_DrawTypes.Count);
                        m_DrawTypes.ForEach(b.Write_const_char);
                        b.Write_u32((uint)m_Behaviors.Count);
                        foreach (KeyValuePair<string, string> d in m_Behaviors)
                        {
                            b.Write_const_char(d.Key);
                            b.Write_const_char(d.Value);
                        }
                    });
                    break;
                case "kMSG_REQUEST_DRAW_LISTS":
                    after = () => Send(name, b =>
                    {
                        b.Write_u32((uint)m_DrawLists.Count);
                        m_DrawLists.ForEach(b.Write_const_char);
                    });
                    break;
                case "kMSG_REQUEST_CLIP_REGION_DATA":
                    after = () => Send(name, b =>
                    {
                        b.Write_u32((uint)m_ClipRegions.Count);
                        foreach (PtxClipRegionData c in m_ClipRegions)
                        {
                            b.Write_const_char(c.m_textureName);
                            b.Write_s32(c.m_numTexCols);
                            b.Write_s32(c.m_numTexRows);
                        }
                    });
                    break;
                case "kMSG_EFFECTINFO":
                case "kMSG_EMITINFO":
                case "kMSG_PTXRULEINFO":
                    {
                        int type = name == "kMSG_EFFECTINFO" ? kEffect : name == "kMSG_EMITINFO" ? kEmitter : kPtx;
                        string rule = msg.Read_const_char();
                        line += " " + rule;
                        after = () => SendInfo(type, rule);
                    }
                    break;
                case "kMSG_SEND_EFFECTINFO":
                case "kMSG_SEND_EMITINFO":
                case "kMSG_SEND_PTXRULE":
                    {
                        int type = name == "kMSG_SEND_EFFECTINFO" ? kEffect : name == "kMSG_SEND_EMITINFO" ? kEmitter : kPtx;
                        DataMod.dtaRule rule = CreateRule(type);
                        rule.LoadFromByteBuffer(msg);
                        if (FindRule(type, rule.m_Name) != null)
                            PutRule(type, rule);
                        line += " " + Describe(rule);
                    }
                    break;
                default:
                    line += HandleChange(name, msg, out after);
                    break;
            }
            Log(line);
            if (after != null)
                after();
        }

        private static string Describe(DataMod.dtaRule rule)
        {
            DataMod.dtaEffectRule effect = rule as DataMod.dtaEffectRule;
            DataMod.dtaEmitRule emitter = rule as DataMod.dtaEmitRule;
            DataMod.dtaPtxRule ptx = rule as DataMod.dtaPtxRule;
            if (effect != null)
                return effect.m_Name + " drawlist=" + effect.m_DrawListName + " volume=" + effect.m_DataVolumeType + " flags=" + string.Join(",", effect.m_GameSpecificBools);
            if (emitter != null)
                return emitter.m_Name + " emitter=" + emitter.m_EmitterDomainType + " velocity=" + emitter.m_VelocityDomainType + " attractor=" + emitter.m_AttractorDomainType;
            return ptx.m_Name + " blendset=" + ptx.m_BlendSet + " drawtype=" + ptx.m_DrawType + " texture=" + ptx.m_TextureName;
        }

        /// <summary>
        /// The requests that change the scene or ask for data about one rule; returns what the
        /// printed line adds and sets the reply to send after it.
        /// </summary>
        private string HandleChange(string name, tcpByteBuffer msg, out Action after)
        {
            after = null;
            switch (name)
            {
                case "kMSG_REQUEST_KEYFRAME_DATA":
                case "kMSG_REQUEST_KEYFRAME_EXISTS":
                case "kMSG_SET_KEYFRAME_DATA":
                    {
                        string rule = msg.Read_const_char();
                        int type = msg.Read_s32();
                        uint prop = msg.Read_u32();
                        int eventIdx = msg.Read_s32();
                        int evoIdx = msg.Read_s32();
                        string id = KeyframeId(rule, type, prop, eventIdx, evoIdx);
                        if (name == "kMSG_SET_KEYFRAME_DATA")
                        {
                            DataMod.KeyframeData data = new DataMod.KeyframeData();
                            DataMod.LoadXmlStruct(msg, data);
                            m_Keyframes[id] = data;
                            after = () => SendInfo(type, rule);
                            return " " + id + " keys=" + string.Join(" ", data.m_KeyData.Select(k => k.Time.ToString("0.###", CultureInfo.InvariantCulture) + ":" + string.Join(",", k.Data.Select(d => d.ToString("0.###", CultureInfo.InvariantCulture)))));
                        }
                        uint responder = msg.Read_u32();
                        if (name == "kMSG_REQUEST_KEYFRAME_EXISTS")
                        {
                            bool exists = KeyframeExists(rule, type, prop, eventIdx, evoIdx);
                            after = () => Send(responder, b => b.Write_bool(exists));
                            return " " + id + " " + exists;
                        }
                        after = () => Send(responder, b =>
                        {
                            DataMod.SaveXmlStruct(b, "KeyframeUiData", KeyframeUi(type, rule, prop));
                            DataMod.SaveXmlStruct(b, "rage__ptxKeyframe", Keyframe(id));
                        });
                        return " " + id;
                    }
                case "kMSG_SEND_PLAY_CONTROL_INFO":
                    {
                        string effect = msg.Read_const_char();
                        string s = " effect=" + effect + " timescale=" + F(msg.Read_float()) + " repeat=" + msg.Read_bool() + " every=" + F(msg.Read_float());
                        s += " fromcamera=" + msg.Read_bool() + " distance=" + F(msg.Read_float()) + " position=" + F(msg.Read_float()) + "," + F(msg.Read_float()) + "," + F(msg.Read_float());
                        s += " animate=" + msg.Read_bool() + " speed=" + F(msg.Read_float()) + " animdistance=" + F(msg.Read_float()) + " orientation=" + msg.Read_u8();
                        return s;
                    }
                case "kMSG_SEND_STARTEFFECT":
                case "kMSG_SEND_FREEZESCALE":
                    return " " + msg.Read_const_char();
                case "kMSG_SEND_RESET_EVENT":
                    return msg.Read_bool() ? " " + msg.Read_const_char() : " all";
                case "kMSG_SEND_SHOW_EFFECT_NAMES":
                    return " " + msg.Read_bool();
                case "kMSG_REQUEST_PROFILING_GLOBAL":
                    after = () => SendProfile(Id(name), "Effects", m_Effects.Count, "Emitters", m_Emitters.Count, "Particle rules", m_PtxRules.Count, "Keyframes", m_Keyframes.Count);
                    return "";
                case "kMSG_REQUEST_PROFILING_EFFECT":
                    {
                        string rule = msg.Read_const_char();
                        DataMod.dtaEffectRuleStd e = m_Effects.Find(r => r.m_Name == rule);
                        if (e != null)
                            after = () => SendProfile(Id(name), "Events", e.m_Events.Count, "Evolutions", e.m_Evolutions.Count, "Keyframed properties", e.m_KeyframeProps.Count);
                        return " " + rule + (e == null ? " unknown" : "");
                    }
                case "kMSG_REQUEST_PROFILING_EMITTER":
                    {
                        string rule = msg.Read_const_char();
                        DataMod.dtaStdEmitRule e = m_Emitters.Find(r => r.m_Name == rule);
                        if (e != null)
                            after = () => SendProfile(Id(name), "Keyframed properties", e.m_KeyframeProps.Count, "Used by events", m_Effects.Sum(f => f.m_Events.Count(ev => ev.m_EmitRuleName == e.m_Name)));
                        return " " + rule + (e == null ? " unknown" : "");
                    }
                case "kMSG_REQUEST_PROFILING_PTX":
                    {
                        string rule = msg.Read_const_char();
                        DataMod.dtaPtxRuleBehavior p = m_PtxRules.Find(r => r.m_Name == rule);
                        if (p != null)
                            after = () => SendProfile(Id(name), "Behaviours", p.m_Behaviors.Count, "Models", p.m_ModelNames.Count, "Keyframed properties", p.m_KeyframeProps.Count);
                        return " " + rule + (p == null ? " unknown" : "");
                    }
            }
            return HandleRuleCommand(name, msg, out after);
        }

        private static string F(float f)
        {
            return f.ToString("0.###", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Creating, renaming, removing, saving and loading rules, and Save All.
        /// </summary>
        private string HandleRuleCommand(string name, tcpByteBuffer msg, out Action after)
        {
            after = null;
            switch (name)
            {
                case "kMSG_SEND_CREATE_NEW_EFFECTRULE":
                case "kMSG_SEND_CREATE_NEW_EMITRULE":
                case "kMSG_SEND_CREATE_NEW_PTXRULE":
                    {
                        int type = name == "kMSG_SEND_CREATE_NEW_EFFECTRULE" ? kEffect : name == "kMSG_SEND_CREATE_NEW_EMITRULE" ? kEmitter : kPtx;
                        if (type == kPtx)
                            msg.Read_s32();
                        bool autoselect = msg.Read_bool();
                        string rule = UniqueName(type, new[] { "effect", "emitter", "ptxrule" }[type]);
                        PutRule(type, type == kEffect ? (DataMod.dtaRule)NewEffect(rule) : type == kEmitter ? (DataMod.dtaRule)NewEmitter(rule) : NewPtxRule(rule));
                        after = () => { if (autoselect) SendListAndInfo(type, rule); else SendList(type); };
                        return " " + rule;
                    }
                case "kMSG_REQUEST_CLONE_PTXRULE":
                    {
                        DataMod.dtaRule source = FindRule(kPtx, msg.Read_const_char());
                        if (source == null)
                            return " unknown";
                        tcpByteBuffer b = new tcpByteBuffer(BUFFER_SIZE);
                        source.WriteToByteBuffer(b);
                        DataMod.dtaRule clone = CreateRule(kPtx);
                        clone.LoadFromByteBuffer(b);
                        clone.m_Name = UniqueName(kPtx, source.m_Name + "_clone");
                        PutRule(kPtx, clone);
                        after = () => SendListAndInfo(kPtx, clone.m_Name);
                        return " " + source.m_Name + " -> " + clone.m_Name;
                    }
                case "kMSG_SEND_RENAME_EFFECTRULE_EVENT":
                case "kMSG_SEND_RENAME_EMITRULE_EVENT":
                case "kMSG_SEND_RENAME_PTXRULE_EVENT":
                    {
                        int type = name == "kMSG_SEND_RENAME_EFFECTRULE_EVENT" ? kEffect : name == "kMSG_SEND_RENAME_EMITRULE_EVENT" ? kEmitter : kPtx;
                        string oldName = msg.Read_const_char();
                        string newName = msg.Read_const_char();
                        DataMod.dtaRule rule = FindRule(type, oldName);
                        if (rule == null || FindRule(type, newName) != null)
                            return " " + oldName + " -> " + newName + " refused";
                        rule.m_Name = newName;
                        foreach (DataMod.dtaTimelineEvent ev in m_Effects.SelectMany(e => e.m_Events))
                        {
                            if (type == kEmitter && ev.m_EmitRuleName == oldName)
                                ev.m_EmitRuleName = newName;
                            if (type == kPtx && ev.m_PtxRuleName == oldName)
                                ev.m_PtxRuleName = newName;
                        }
                        after = () => SendListAndInfo(type, newName);
                        return " " + oldName + " -> " + newName;
                    }
                case "kMSG_REQUEST_REMOVE_EFFECTRULE":
                case "kMSG_REQUEST_REMOVE_EMITRULE":
                case "kMSG_REQUEST_REMOVE_PTXRULE":
                    {
                        int type = name == "kMSG_REQUEST_REMOVE_EFFECTRULE" ? kEffect : name == "kMSG_REQUEST_REMOVE_EMITRULE" ? kEmitter : kPtx;
                        uint responder = msg.Read_u32();
                        string rule = msg.Read_const_char();
                        int removed = type == kEffect ? m_Effects.RemoveAll(r => r.m_Name == rule)
                            : type == kEmitter ? m_Emitters.RemoveAll(r => r.m_Name == rule) : m_PtxRules.RemoveAll(r => r.m_Name == rule);
                        after = () =>
                        {
                            Send(responder, b => b.Write_bool(removed > 0));
                            SendList(type);
                        };
                        return " " + rule + (removed > 0 ? " removed" : " unknown");
                    }
                case "kMSG_SEND_REQUEST_SAVE":
                    {
                        int type = msg.Read_u8();
                        string rule = msg.Read_const_char();
                        bool dependents = msg.Read_bool();
                        DataMod.dtaRule r = FindRule(type, rule);
                        if (r == null)
                            return " " + rule + " unknown";
                        SaveRule(type, r);
                        DataMod.dtaEffectRule effect = r as DataMod.dtaEffectRule;
                        if (dependents && effect != null)
                        {
                            foreach (DataMod.dtaTimelineEvent ev in effect.m_Events)
                            {
                                DataMod.dtaRule emitter = FindRule(kEmitter, ev.m_EmitRuleName);
                                DataMod.dtaRule ptx = FindRule(kPtx, ev.m_PtxRuleName);
                                if (emitter != null)
                                    SaveRule(kEmitter, emitter);
                                if (ptx != null)
                                    SaveRule(kPtx, ptx);
                            }
                        }
                        return " " + rule + s_Extensions[type] + (dependents ? " with dependents" : "");
                    }
                case "kMSG_LOADEFFECTRULE":
                case "kMSG_LOAD_EMITRULE":
                case "kMSG_LOAD_PTXRULE":
                    {
                        int type = name == "kMSG_LOADEFFECTRULE" ? kEffect : name == "kMSG_LOAD_EMITRULE" ? kEmitter : kPtx;
                        string rule = msg.Read_const_char();
                        string path = msg.Read_const_char();
                        after = () => LoadRuleAndUpdate(type, rule);
                        return " " + rule + " from " + path;
                    }
                case "kMSG_BATCHLOADEFFECTRULE":
                    {
                        string path = msg.Read_const_char();
                        int count = msg.Read_s32();
                        List<string> rules = new List<string>();
                        for (int i = 0; i < count; ++i)
                            rules.Add(msg.Read_const_char());
                        after = () =>
                        {
                            rules.ForEach(r => LoadRule(kEffect, r));
                            SendList(kEffect);
                        };
                        return " " + string.Join(",", rules) + " from " + path;
                    }
                case "kMSG_REQUEST_SAVE_EFFECTLIST":
                case "kMSG_REQUEST_LOAD_EFFECTLIST":
                    {
                        string path = msg.Read_const_char();
                        string list = msg.Read_const_char();
                        string file = DataPath(list + ".effectlist");
                        if (name == "kMSG_REQUEST_SAVE_EFFECTLIST")
                        {
                            File.WriteAllLines(file, m_Effects.Select(e => e.m_Name));
                            m_Effects.ForEach(e => SaveRule(kEffect, e));
                        }
                        else if (File.Exists(file))
                        {
                            foreach (string e in File.ReadAllLines(file))
                                LoadRule(kEffect, e);
                            after = () => SendList(kEffect);
                        }
                        return " " + list + " in " + path;
                    }
                case "kMSG_REQUEST_SAVE_ALL":
                    m_CancelSaveAll = false;
                    new Thread(SaveAll) { IsBackground = true }.Start();
                    return "";
                case "kMSG_CANCEL_SAVE_ALL":
                    m_CancelSaveAll = true;
                    return "";
            }
            return HandlePartCommand(name, msg, out after);
        }

        /// <summary>
        /// Changes to a part of one rule; the rule's info goes back afterwards.
        /// </summary>
        private string HandlePartCommand(string name, tcpByteBuffer msg, out Action after)
        {
            after = null;
            string ruleName = msg.Read_const_char();
            int type = name.Contains("TIMELINE") || name.Contains("EVOLUTION") ? kEffect : name.Contains("ATTRACTOR") ? kEmitter : kPtx;
            DataMod.dtaRule rule = FindRule(type, ruleName);
            if (rule == null)
                return " " + ruleName + " unknown";

            DataMod.dtaEffectRuleStd effect = rule as DataMod.dtaEffectRuleStd;
            DataMod.dtaStdEmitRule emitter = rule as DataMod.dtaStdEmitRule;
            DataMod.dtaPtxRuleBehavior ptx = rule as DataMod.dtaPtxRuleBehavior;
            string s = " " + ruleName;
            after = () => SendInfo(type, ruleName);
            switch (name)
            {
                case "kMSG_SEND_CREATE_NEW_TIMELINE_EVENT":
                    msg.Read_s32();
                    msg.Read_bool();
                    effect.m_Events.Add(Event(m_Emitters.Count > 0 ? m_Emitters[0].m_Name : "", m_PtxRules.Count > 0 ? m_PtxRules[0].m_Name : "", 0.0f));
                    return s + " events=" + effect.m_Events.Count;
                case "kMSG_SEND_DEL_TIMELINE_EVENT":
                    {
                        int index = msg.Read_s32();
                        if (index >= 0 && index < effect.m_Events.Count)
                            effect.m_Events.RemoveAt(index);
                        return s + " event " + index + " events=" + effect.m_Events.Count;
                    }
                case "kMSG_SEND_RESORT_TIMELINE_EVENT":
                    {
                        List<DataMod.dtaTimelineEvent> sorted = effect.m_Events.OrderBy(ev => ev.m_StartTime).ToList();
                        effect.m_Events.Clear();
                        effect.m_Events.AddRange(sorted);
                        return s + " " + string.Join(",", sorted.Select(ev => ev.m_EmitRuleName));
                    }
                case "kMSG_REQUEST_EVOLUTION_CREATE":
                    {
                        DataMod.dtaEvolution evo = new DataMod.dtaEvolution();
                        evo.m_Name = msg.Read_const_char();
                        effect.m_Evolutions.Add(evo);
                        return s + " " + evo.m_Name;
                    }
                case "kMSG_REQUEST_EVOLUTION_DELETE":
                    {
                        string evo = msg.Read_const_char();
                        effect.m_Evolutions.RemoveAll(e => e.m_Name == evo);
                        return s + " " + evo;
                    }
                case "kMSG_PROPERTY_ADD_EVOLUTION":
                case "kMSG_PROPERTY_DEL_EVOLUTION":
                    {
                        string evoName = msg.Read_const_char();
                        DataMod.dtaEvolution evo = effect.m_Evolutions.Find(e => e.m_Name == evoName);
                        int eventIdx = msg.Read_s32();
                        uint prop = msg.Read_u32();
                        if (evo == null)
                            return s + " unknown evolution";
                        evo.m_Props.RemoveAll(p => p.m_EventIdx == eventIdx && p.m_PropID == prop);
                        if (name == "kMSG_PROPERTY_ADD_EVOLUTION")
                            evo.m_Props.Add(new DataMod.dtaEvolvedProp() { m_EventIdx = eventIdx, m_PropID = prop });
                        return s + " " + evo.m_Name + " event " + eventIdx + " prop " + prop + " props=" + evo.m_Props.Count;
                    }
                case "kMSG_SAVE_EVOLUTION":
                case "kMSG_LOAD_EVOLUTION":
                    {
                        int index = msg.Read_s32();
                        if (name == "kMSG_SAVE_EVOLUTION")
                        {
                            msg.Read_const_char();
                            string file = DataPath(msg.Read_const_char());
                            tcpByteBuffer b = new tcpByteBuffer(BUFFER_SIZE);
                            effect.m_Evolutions[index].WriteToByteBuffer(b);
                            File.WriteAllBytes(file, b.m_Storage.Take(b.GetLength()).ToArray());
                            after = null;
                            return s + " " + effect.m_Evolutions[index].m_Name + " to " + file;
                        }
                        string path = DataPath(msg.Read_const_char());
                        if (!File.Exists(path))
                            return s + " no file " + path;
                        byte[] bytes = File.ReadAllBytes(path);
                        tcpByteBuffer buf = new tcpByteBuffer(bytes.Length);
                        Array.Copy(bytes, buf.m_Storage, bytes.Length);
                        DataMod.dtaEvolution loaded = new DataMod.dtaEvolution();
                        loaded.LoadFromByteBuffer(buf);
                        if (index >= 0 && index < effect.m_Evolutions.Count)
                            effect.m_Evolutions[index] = loaded;
                        else
                            effect.m_Evolutions.Add(loaded);
                        int evoIdx = effect.m_Evolutions.IndexOf(loaded);
                        after = () =>
                        {
                            SendInfo(kEffect, ruleName);
                            foreach (DataMod.dtaEvolvedProp p in loaded.m_Props)
                                SendKeyframeUpdate(ruleName, kEffect, p.m_PropID, p.m_EventIdx, evoIdx);
                        };
                        return s + " " + loaded.m_Name + " from " + path;
                    }
                case "kMSG_TOGGLE_ATTRACTOR_DOMAIN":
                    emitter.m_AttractorDomainType = emitter.m_AttractorDomainType.Length > 0 ? "" : m_DomainTypes.First(d => (d.Value & 0x4) != 0).Key;
                    return s + " attractor=" + emitter.m_AttractorDomainType;
                case "kMSG_CHANGE_SHADER_EVENT":
                    {
                        string shader = msg.Read_const_char();
                        string old = msg.Read_const_char();
                        ptx.m_Shader.m_Name = shader;
                        return s + " " + old + " -> " + shader;
                    }
                case "kMSG_PTXRULE_ADD_DEL_MODEL_EVENT":
                    {
                        bool add = msg.Read_bool();
                        string model = msg.Read_const_char();
                        ptx.m_ModelNames.Remove(model);
                        if (add)
                            ptx.m_ModelNames.Add(model);
                        return s + (add ? " add " : " remove ") + model + (add ? " from " + msg.Read_const_char() : "");
                    }
                case "kMSG_REQUEST_ADD_BEHAVIOR_PTXRULE":
                    {
                        string behavior = msg.Read_const_char();
                        uint responder = msg.Read_u32();
                        bool added = !ptx.m_Behaviors.Exists(b => b.m_BehaviorId == behavior) && m_Behaviors.Exists(d => d.Key == behavior);
                        if (added)
                            AddBehavior(ptx, behavior);
                        after = () =>
                        {
                            Send(responder, b => b.Write_bool(added));
                            SendInfo(kPtx, ruleName);
                        };
                        return s + " " + behavior + (added ? " added" : " refused");
                    }
                case "kMSG_REQUEST_DEL_BEHAVIOR_PTXRULE":
                    {
                        string behavior = msg.Read_const_char();
                        ptx.m_Behaviors.RemoveAll(b => b.m_BehaviorId == behavior);
                        return s + " " + behavior;
                    }
                case "kMSG_REQUEST_VALIDATE_BEHAVIOR_PTXRULE":
                    {
                        string behavior = msg.Read_const_char();
                        after = null;
                        return s + " " + behavior + (ptx.m_Behaviors.Exists(b => b.m_BehaviorId == behavior) ? " valid" : " not on this rule");
                    }
            }
            after = null;
            return s + " not handled";
        }
        #endregion
    }
}
