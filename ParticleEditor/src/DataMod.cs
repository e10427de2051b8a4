/*
 * Holds the editor's model of the particle data exchanged with the game over a tcpByteBuffer,
 * together with the wire format of each rule. The constructor registers the instance in
 * m_SDataMod, which every static lookup and dtaPtxBehavior.ToString read. Rules sit in dtaObject
 * entries in the three rule lists and are found by name. Each rule class pairs WriteToByteBuffer
 * with LoadFromByteBuffer over the same sequence of fields, calling the base class first, so a
 * change to one side must be mirrored in the other. SaveXmlStruct and LoadXmlStruct instead carry
 * a whole object as one XML string.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using MessageHandling;

namespace ParticleEditor
{
    /// <summary>
    /// The editor's copy of what the game holds: the rule lists, the option lists the game sends,
    /// and each rule's details once requested. Every rule class writes and reads itself in one
    /// order: its name first, then its fields.
    /// </summary>
    public class DataMod
    {
        public const float kInterfaceVersion = 2.0f;

        /// <summary>
        /// Holds the most recently constructed instance. The static rule lookups dereference it, so
        /// they throw a NullReferenceException if no DataMod has been made.
        /// </summary>
        public static DataMod m_SDataMod = null;

        public float m_InterfaceVersion = kInterfaceVersion;

        public List<dtaObject> m_EffectRuleList = new List<dtaObject>();
        public List<dtaObject> m_EmitRuleList = new List<dtaObject>();
        public List<dtaObject> m_PtxRuleList = new List<dtaObject>();

        public List<string> m_DrawListNames = new List<string>();
        public List<string> m_DataVolumeTypeNames = new List<string>();
        public List<string> m_GameSpecificDataEffectRuleBoolList = new List<string>();
        public List<string> m_DrawTypeList = new List<string>();
        public List<string> m_DomainTypes = new List<string>();
        public List<string> m_EmitterDomainTypes = new List<string>();
        public List<string> m_VelocityDomainTypes = new List<string>();
        public List<string> m_AttractorDomainTypes = new List<string>();
        public List<string> m_BlendSetList = new List<string>();
        public List<string> m_ShaderList = new List<string>();
        /// <summary>
        /// Links behavior ids to display names, for dtaPtxBehavior.ToString and
        /// GetPtxRuleBehaviorDefinitionFromName.
        /// </summary>
        public List<dtaBehaviorDefinition> m_UpdateBehaviorDefList = new List<dtaBehaviorDefinition>();

        /// <summary>
        /// Each profile is refilled in place by its own LoadFromByteBuffer.
        /// </summary>
        public dtaProfile m_ProfileGlobal = new dtaProfile();
        public dtaProfile m_ProfileEffect = new dtaProfile();
        public dtaProfile m_ProfileEmitter = new dtaProfile();
        public dtaProfile m_ProfilePtx = new dtaProfile();

        public DataMod()
        {
            // A later DataMod replaces the earlier one for all static lookups.
            m_SDataMod = this;
        }

        public dtaObject GetObject(List<dtaObject> list, string name)
        {
            // Returns the first entry whose m_Name matches exactly, or null. A duplicate name
            // later in the list is never found.
            return list.Find(o => o.m_Name == name);
        }

        public static dtaEffectRule GetEffectRule(string name)
        {
            dtaObject obj = m_SDataMod.GetObject(m_SDataMod.m_EffectRuleList, name);
            // The result is null both when no entry has the name and when the entry's m_Object is
            // not a dtaEffectRule, since the cast uses as; the emit and ptx lookups below work the
            // same way.
            return obj == null ? null : obj.m_Object as dtaEffectRule;
        }

        public static dtaEmitRule GetEmitRule(string name)
        {
            dtaObject obj = m_SDataMod.GetObject(m_SDataMod.m_EmitRuleList, name);
            return obj == null ? null : obj.m_Object as dtaEmitRule;
        }

        public static dtaPtxRule GetPtxRule(string name)
        {
            dtaObject obj = m_SDataMod.GetObject(m_SDataMod.m_PtxRuleList, name);
            return obj == null ? null : obj.m_Object as dtaPtxRule;
        }

        public static dtaBehaviorDefinition GetPtxRuleBehaviorDefinitionFromName(string name)
        {
            // Looks up by display name, not by m_BehaviorId; the first match wins.
            return m_SDataMod.m_UpdateBehaviorDefList.Find(d => d.m_Name == name);
        }

        /// <summary>
        /// Writes one string: an XML document whose root is rootName and whose children are the
        /// object's public fields.
        /// </summary>
        public static void SaveXmlStruct(tcpByteBuffer buf, string rootName, object obj)
        {
            // The root name is passed in, so the same type can be written under different element
            // names; the reader accepts any of them.
            XmlSerializer ser = new XmlSerializer(obj.GetType(), new XmlRootAttribute(rootName));
            XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
            // Mapping the empty prefix to the empty namespace stops the serializer from adding its
            // default xsi and xsd declarations to the root element.
            ns.Add("", "");
            StringWriter text = new StringWriter();
            // Without the XML declaration, the string begins directly with the root element.
            using (XmlWriter writer = XmlWriter.Create(text, new XmlWriterSettings() { OmitXmlDeclaration = true }))
            {
                ser.Serialize(writer, obj, ns);
            }
            // The whole document travels as a single string field in the buffer.
            buf.Write_const_char(text.ToString());
        }

        /// <summary>
        /// Reads one document written by SaveXmlStruct, whatever its root name, into obj.
        /// </summary>
        public static void LoadXmlStruct(tcpByteBuffer buf, object obj)
        {
            // Reads exactly one string, the counterpart of the single write in SaveXmlStruct.
            string xml = buf.Read_const_char();
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);

            // The serializer is built for the root name found in the document, so it matches
            // whatever name the writer used.
            XmlSerializer ser = new XmlSerializer(obj.GetType(), new XmlRootAttribute(doc.DocumentElement.Name));
            object loaded = ser.Deserialize(new XmlNodeReader(doc));
            // Deserializes into a new object, then copies each public instance field from it into
            // obj, so callers keep their own instance. Public properties are not copied.
            foreach (FieldInfo f in obj.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                f.SetValue(obj, f.GetValue(loaded));
        }

        /// <summary>
        /// An entry of a rule list. Lookups go by m_Name, and m_Object holds the rule itself, which
        /// the Get*Rule methods cast to the expected class.
        /// </summary>
        public class dtaObject
        {
            public string m_Name = "";
            public int m_Hash;
            public string m_ClassName = "";
            public int m_RefCount;
            public object m_Object;
        }

        public class dtaBehaviorDefinition
        {
            public string m_BehaviorId = "";
            public string m_Name = "";

            public void LoadDefinitionFromByteBuffer(tcpByteBuffer buf)
            {
                // Reads the id before the name; reading them the other way round would swap
                // lookups by id and by name.
                m_BehaviorId = buf.Read_const_char();
                m_Name = buf.Read_const_char();
            }

            /// <summary>
            /// Shows the display name instead of the id.
            /// </summary>
            public override string ToString()
            {
                return m_Name;
            }
        }

        /// <summary>
        /// Label and value lines of one profiling reply.
        /// </summary>
        public class dtaProfile
        {
            public List<string> m_Labels = new List<string>();
            public List<float> m_Values = new List<float>();

            public void LoadFromByteBuffer(tcpByteBuffer buf)
            {
                m_Labels.Clear();
                m_Values.Clear();
                // The reply holds a u32 count, then that many label and float pairs. Both lists
                // are cleared first, so a reply replaces the previous one and the two lists stay
                // the same length.
                uint count = buf.Read_u32();
                for (uint i = 0; i < count; ++i)
                {
                    m_Labels.Add(buf.Read_const_char());
                    m_Values.Add(buf.Read_float());
                }
            }
        }

        public class dtaPtxKeyframeProp
        {
            public string m_Name = "";
            public uint m_PropID;

            public override string ToString()
            {
                return m_Name;
            }
        }

        /// <summary>
        /// What the editor lists for a keyframed property: enough to address its keyframe in the
        /// game. EventIdx and EvoIdx are -1 outside timeline events and evolutions.
        /// </summary>
        public class KeyframeSpec
        {
            public string DefnName = "";
            public string RuleName = "";
            public int RuleType;
            public uint PropertyId;
            public int EventIdx = -1;
            public int EvoIdx = -1;

            public override string ToString()
            {
                return DefnName;
            }
        }

        public class KeyframeUiData
        {
            public List<string> Labels = new List<string>();
            public float XMax = 1.0f;
            public float YMin = 0.0f;
            public float YMax = 1.0f;
        }

        public class KeyframeData
        {
            public class Key
            {
                public float Time;
                /// <summary>
                /// Each key starts with room for four float values.
                /// </summary>
                public float[] Data = new float[4];
            }

            public List<Key> m_KeyData = new List<Key>();
        }

        /// <summary>
        /// The name and the keyframed properties that every rule starts with.
        /// </summary>
        public class dtaRule
        {
            public string m_Name = "";
            public List<dtaPtxKeyframeProp> m_KeyframeProps = new List<dtaPtxKeyframeProp>();

            /// <summary>
            /// Layout: the name, a u32 count of keyframe properties, then each property as its name
            /// and u32 id. Subclasses call this first, so every rule's data starts this way.
            /// </summary>
            public virtual void WriteToByteBuffer(tcpByteBuffer buf)
            {
                buf.Write_const_char(m_Name);
                buf.Write_u32((uint)m_KeyframeProps.Count);
                foreach (dtaPtxKeyframeProp p in m_KeyframeProps)
                {
                    buf.Write_const_char(p.m_Name);
                    buf.Write_u32(p.m_PropID);
                }
            }

            public virtual void LoadFromByteBuffer(tcpByteBuffer buf)
            {
                // Reads the same layout back, clearing the list first so a reload replaces entries
                // instead of appending them.
                m_Name = buf.Read_const_char();
                m_KeyframeProps.Clear();
                uint count = buf.Read_u32();
                for (uint i = 0; i < count; ++i)
                {
                    dtaPtxKeyframeProp p = new dtaPtxKeyframeProp();
                    p.m_Name = buf.Read_const_char();
                    p.m_PropID = buf.Read_u32();
                    m_KeyframeProps.Add(p);
                }
            }
        }

        public class dtaTimelineEvent
        {
            public int m_Type;
            public string m_EmitRuleName = "";
            public string m_PtxRuleName = "";
            public float m_StartTime;

            public override string ToString()
            {
                // Example: emit rule "a", ptx rule "b" and start time 1.5 give "a / b @ 1.50". The
                // time uses the current culture's decimal separator.
                return m_EmitRuleName + " / " + m_PtxRuleName + " @ " + m_StartTime.ToString("0.00");
            }
        }

        public class dtaEvolvedProp
        {
            /// <summary>
            /// Defaults to -1 and is written with Write_s32, so negative values survive the round
            /// trip.
            /// </summary>
            public int m_EventIdx = -1;
            public uint m_PropID;
        }

        public class dtaEvolution
        {
            public string m_Name = "";
            public List<dtaEvolvedProp> m_Props = new List<dtaEvolvedProp>();

            public void WriteToByteBuffer(tcpByteBuffer buf)
            {
                // Layout: the name, a u32 count, then an s32 event index and a u32 id for each
                // property.
                buf.Write_const_char(m_Name);
                buf.Write_u32((uint)m_Props.Count);
                foreach (dtaEvolvedProp p in m_Props)
                {
                    buf.Write_s32(p.m_EventIdx);
                    buf.Write_u32(p.m_PropID);
                }
            }

            public void LoadFromByteBuffer(tcpByteBuffer buf)
            {
                m_Name = buf.Read_const_char();
                m_Props.Clear();
                uint count = buf.Read_u32();
                for (uint i = 0; i < count; ++i)
                {
                    dtaEvolvedProp p = new dtaEvolvedProp();
                    p.m_EventIdx = buf.Read_s32();
                    p.m_PropID = buf.Read_u32();
                    m_Props.Add(p);
                }
            }

            public override string ToString()
            {
                return m_Name;
            }
        }

        public class dtaEffectRule : dtaRule
        {
            public List<dtaTimelineEvent> m_Events = new List<dtaTimelineEvent>();
            public List<dtaEvolution> m_Evolutions = new List<dtaEvolution>();
            public string m_DrawListName = "";
            public int m_DataVolumeType;
            public List<bool> m_GameSpecificBools = new List<bool>();

            public override void WriteToByteBuffer(tcpByteBuffer buf)
            {
                base.WriteToByteBuffer(buf);
                // After the base part come the events, each as s32 type, emit rule name, ptx rule
                // name and float start time. Then come the evolutions in their own layout, then
                // the draw list name, the s32 data volume type and the counted game-specific
                // bools.
                buf.Write_u32((uint)m_Events.Count);
                foreach (dtaTimelineEvent e in m_Events)
                {
                    buf.Write_s32(e.m_Type);
                    buf.Write_const_char(e.m_EmitRuleName);
                    buf.Write_const_char(e.m_PtxRuleName);
                    buf.Write_float(e.m_StartTime);
                }
                buf.Write_u32((uint)m_Evolutions.Count);
                foreach (dtaEvolution evo in m_Evolutions)
                    evo.WriteToByteBuffer(buf);
                buf.Write_const_char(m_DrawListName);
                buf.Write_s32(m_DataVolumeType);
                buf.Write_u32((uint)m_GameSpecificBools.Count);
                foreach (bool b in m_GameSpecificBools)
                    buf.Write_bool(b);
            }

            public override void LoadFromByteBuffer(tcpByteBuffer buf)
            {
                // Reads the base part first, then the fields in the writer's order. Each list is
                // cleared before refilling.
                base.LoadFromByteBuffer(buf);
                m_Events.Clear();
                uint count = buf.Read_u32();
                for (uint i = 0; i < count; ++i)
                {
                    dtaTimelineEvent e = new dtaTimelineEvent();
                    e.m_Type = buf.Read_s32();
                    e.m_EmitRuleName = buf.Read_const_char();
                    e.m_PtxRuleName = buf.Read_const_char();
                    e.m_StartTime = buf.Read_float();
                    m_Events.Add(e);
                }
                m_Evolutions.Clear();
                count = buf.Read_u32();
                for (uint i = 0; i < count; ++i)
                {
                    dtaEvolution evo = new dtaEvolution();
                    evo.LoadFromByteBuffer(buf);
                    m_Evolutions.Add(evo);
                }
                m_DrawListName = buf.Read_const_char();
                m_DataVolumeType = buf.Read_s32();
                m_GameSpecificBools.Clear();
                count = buf.Read_u32();
                for (uint i = 0; i < count; ++i)
                    m_GameSpecificBools.Add(buf.Read_bool());
            }
        }

        /// <summary>
        /// Adds no fields, so it reads and writes exactly the dtaEffectRule layout.
        /// </summary>
        public class dtaEffectRuleStd : dtaEffectRule
        {
        }

        public class dtaEmitRule : dtaRule
        {
            public string m_EmitterDomainType = "";
            public string m_VelocityDomainType = "";
            /// <summary>
            /// Empty while the emitter has no attractor domain.
            /// </summary>
            public string m_AttractorDomainType = "";

            public override void WriteToByteBuffer(tcpByteBuffer buf)
            {
                base.WriteToByteBuffer(buf);
                buf.Write_const_char(m_EmitterDomainType);
                buf.Write_const_char(m_VelocityDomainType);
                // Written even when empty, so the reader always finds three strings after the base
                // part.
                buf.Write_const_char(m_AttractorDomainType);
            }

            public override void LoadFromByteBuffer(tcpByteBuffer buf)
            {
                base.LoadFromByteBuffer(buf);
                m_EmitterDomainType = buf.Read_const_char();
                m_VelocityDomainType = buf.Read_const_char();
                m_AttractorDomainType = buf.Read_const_char();
            }
        }

        /// <summary>
        /// Inherits the dtaEmitRule wire layout unchanged.
        /// </summary>
        public class dtaStdEmitRule : dtaEmitRule
        {
        }

        public class dtaPtxRule : dtaRule
        {
            /// <summary>
            /// Set while an info reply is being loaded and shown, so that the display's own
            /// changes are not sent back.
            /// </summary>
            public bool m_IsLoading = false;
            public string m_BlendSet = "";
            public string m_DrawType = "";
            public string m_TextureName = "";
            public List<string> m_ModelNames = new List<string>();

            public override void WriteToByteBuffer(tcpByteBuffer buf)
            {
                base.WriteToByteBuffer(buf);
                // After the base part come the blend set, draw type and texture name as strings,
                // then a u32 count and the model names.
                buf.Write_const_char(m_BlendSet);
                buf.Write_const_char(m_DrawType);
                buf.Write_const_char(m_TextureName);
                buf.Write_u32((uint)m_ModelNames.Count);
                foreach (string m in m_ModelNames)
                    buf.Write_const_char(m);
            }

            public override void LoadFromByteBuffer(tcpByteBuffer buf)
            {
                base.LoadFromByteBuffer(buf);
                m_BlendSet = buf.Read_const_char();
                m_DrawType = buf.Read_const_char();
                m_TextureName = buf.Read_const_char();
                m_ModelNames.Clear();
                uint count = buf.Read_u32();
                for (uint i = 0; i < count; ++i)
                    m_ModelNames.Add(buf.Read_const_char());
            }
        }

        /// <summary>
        /// Uses the dtaPtxRule layout as it stands.
        /// </summary>
        public class dtaPtxSprite : dtaPtxRule
        {
        }

        public class dtaShader
        {
            public string m_Name = "";

            /// <summary>
            /// Writes only the name, which dtaPtxRuleBehavior reads straight back into m_Name.
            /// </summary>
            public void WriteToByteBuffer(tcpByteBuffer buf)
            {
                buf.Write_const_char(m_Name);
            }
        }

        public class dtaPtxBehavior
        {
            public dtaPtxRule m_PtxRule;
            public string m_BehaviorId = "";

            public override string ToString()
            {
                // Looks up the definition by id rather than by name. It falls back to the raw id
                // when no DataMod exists or no definition has this id.
                dtaBehaviorDefinition def = m_SDataMod == null ? null : m_SDataMod.m_UpdateBehaviorDefList.Find(d => d.m_BehaviorId == m_BehaviorId);
                return def == null ? m_BehaviorId : def.m_Name;
            }
        }

        public class dtaPtxRuleBehavior : dtaPtxRule
        {
            public dtaShader m_Shader = new dtaShader();
            public List<dtaPtxBehavior> m_Behaviors = new List<dtaPtxBehavior>();

            public override void WriteToByteBuffer(tcpByteBuffer buf)
            {
                base.WriteToByteBuffer(buf);
                // After the ptx rule part come the shader name, a u32 count, then only each
                // behavior's id; m_PtxRule is not written.
                m_Shader.WriteToByteBuffer(buf);
                buf.Write_u32((uint)m_Behaviors.Count);
                foreach (dtaPtxBehavior b in m_Behaviors)
                    buf.Write_const_char(b.m_BehaviorId);
            }

            public override void LoadFromByteBuffer(tcpByteBuffer buf)
            {
                base.LoadFromByteBuffer(buf);
                m_Shader.m_Name = buf.Read_const_char();
                m_Behaviors.Clear();
                uint count = buf.Read_u32();
                for (uint i = 0; i < count; ++i)
                {
                    dtaPtxBehavior b = new dtaPtxBehavior();
                    // Each loaded behavior points back at the rule that owns it.
                    b.m_PtxRule = this;
                    b.m_BehaviorId = buf.Read_const_char();
                    m_Behaviors.Add(b);
                }
            }
        }
    }
}
