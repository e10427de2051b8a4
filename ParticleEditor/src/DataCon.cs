/*
 * Connects the particle editor GUI to a remote peer over a TCP connection. Each request method
 * fills a new 48 KB tcpByteBuffer: it opens a frame with BeginTCPBuffer, writes a 32-bit message
 * ID first, writes the payload and closes the frame with EndTCPBuffer. Each complete incoming
 * buffer is routed, by the ID stored at byte offset 4, to the first registered tcpComObj with that
 * ID. Fixed receivers wired in the constructor parse list, rule and profiling replies into either
 * the m_DataModel field or the static DataMod.m_SDataMod, then ask the main form to refresh the
 * matching view. One-off requests take a fresh ID from a static counter and register a temporary
 * receiver bound to a Responder. They then embed that ID in the request so the reply can find its
 * callback; the Responder unregisters itself before calling back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Collections;
using MessageHandling;

namespace ParticleEditor
{
    public class DataCon
    {
        /// <summary>
        /// Capacity in bytes of every outgoing buffer: 48 * 1024 = 49152. Each Request/Send method
        /// allocates a fresh buffer of this size, so any payload, such as a batch-load name list or
        /// a serialized rule, has to fit within it.
        /// </summary>
        private static int BUFFER_SIZE = 48 * 1024;

        /// <summary>
        /// Message IDs shared with the remote side, several of them used in both directions. A
        /// request goes out under an ID, and a reply carrying that same ID is dispatched to the
        /// receiver registered for it. For example, kMSG_EFFECTLIST is written by RequestEffectList
        /// and also routes the answer to OnReceiveEffectList. The fixed values end at 0x103, far
        /// below kCUSTOM_MSG_HANDLER_START.
        /// </summary>
        private static UInt32 kMSG_REQUEST_LOAD_EFFECTLIST  = 0x10;
        private static UInt32 kMSG_REQUEST_SAVE_EFFECTLIST  = 0x11;
        private static UInt32 kMSG_EFFECTLIST               = 0x20;
        private static UInt32 kMSG_EMITTERLIST              = 0x21;
        private static UInt32 kMSG_PTXTLIST                 = 0x22;
        private static UInt32 kMSG_EFFECTINFO               = 0x30;
        private static UInt32 kMSG_SEND_EFFECTINFO          = 0x31;
        private static UInt32 kMSG_LOADEFFECTRULE           = 0x32;
        private static UInt32 kMSG_BATCHLOADEFFECTRULE      = 0x33;
        private static UInt32 kMSG_SEND_CREATE_NEW_EFFECTRULE = 0x34;
        private static UInt32 kMSG_REQUEST_REMOVE_EFFECTRULE = 0x35;
        private static UInt32 kMSG_SEND_RENAME_EFFECTRULE_EVENT = 0x36;
        private static UInt32 kMSG_EMITINFO                 = 0x40;
        private static UInt32 kMSG_SEND_EMITINFO            = 0x41;
        private static UInt32 kMSG_LOAD_EMITRULE            = 0x42;
        private static UInt32 kMSG_SEND_CREATE_NEW_EMITRULE = 0x43;
        private static UInt32 kMSG_REQUEST_REMOVE_EMITRULE  = 0x44;
        private static UInt32 kMSG_SEND_RENAME_EMITRULE_EVENT = 0x45;
        private static UInt32 kMSG_PTXRULEINFO              = 0x50;
        private static UInt32 kMSG_SEND_PTXRULE             = 0x51;
        private static UInt32 kMSG_LOAD_PTXRULE             = 0x52;
        private static UInt32 kMSG_SEND_CREATE_NEW_PTXRULE = 0x53;
        private static UInt32 kMSG_REQUEST_REMOVE_PTXRULE   = 0x54;
        private static UInt32 kMSG_SEND_RENAME_PTXRULE_EVENT = 0x55;
		private static UInt32 kMSG_REQUEST_CLONE_PTXRULE		= 0x56;
        private static UInt32 kMSG_SEND_CREATE_NEW_TIMELINE_EVENT = 0x60;
        private static UInt32 kMSG_SEND_DEL_TIMELINE_EVENT = 0x61;
        private static UInt32 kMSG_SEND_RESORT_TIMELINE_EVENT = 0x62;
        private static UInt32 kMSG_DOMAIN_LIST              = 0x70;
        private static UInt32 kMSG_TOGGLE_ATTRACTOR_DOMAIN  = 0x71;
        private static UInt32 kMSG_SEND_BEHAVIOR_LIST = 0x80;
        private static UInt32 kMSG_REQUEST_ADD_BEHAVIOR_PTXRULE = 0x81;
        private static UInt32 kMSG_REQUEST_DEL_BEHAVIOR_PTXRULE = 0x82;
        private static UInt32 kMSG_REQUEST_VALIDATE_BEHAVIOR_PTXRULE = 0x83;
        private static UInt32 kMSG_REQUEST_UPDATE_KEYFRAME_UI = 0x90;
        private static UInt32 kMSG_REQUEST_KEYFRAME_DATA    = 0x91;
        private static UInt32 kMSG_SET_KEYFRAME_DATA        = 0x92;
        private static UInt32 kMSG_REQUEST_KEYFRAME_EXISTS  = 0x93;
        private static UInt32 kMSG_REQUEST_EVOLUTION_CREATE = 0xA0;
        private static UInt32 kMSG_REQUEST_EVOLUTION_DELETE = 0xA1;
        private static UInt32 kMSG_PROPERTY_ADD_EVOLUTION   = 0xA2;
        private static UInt32 kMSG_PROPERTY_DEL_EVOLUTION   = 0xA3;
        private static UInt32 kMSG_SAVE_EVOLUTION           = 0xA4;
        private static UInt32 kMSG_LOAD_EVOLUTION           = 0xA5;
        private static UInt32 kMSG_REQUEST_CLIP_REGION_DATA = 0xB0;
        private static UInt32 kMSG_BLENDSET_LIST            = 0xB1;
        private static UInt32 kMSG_SHADER_LIST              = 0xB2;
        private static UInt32 kMSG_CHANGE_SHADER_EVENT      = 0xB3;
        private static UInt32 kMSG_PTXRULE_ADD_DEL_MODEL_EVENT = 0xC0;

        private static UInt32 kMSG_SAVE_ALL_COMPLETE        = 0xD0;
        private static UInt32 kMSG_SAVE_ALL_PROGRESS        = 0xD1;
        private static UInt32 kMSG_SEND_REQUEST_SAVE        = 0xD2;
        private static UInt32 kMSG_REQUEST_SAVE_ALL         = 0xD3;
        private static UInt32 kMSG_CANCEL_SAVE_ALL          = 0xD4;

        private static UInt32 kMSG_SYSINFO                  = 0xE0;
        private static UInt32 kMSG_REQUEST_DRAW_LISTS       = 0xE1;
        private static UInt32 kMSG_SEND_GAME_SPECIFIC_DATA  = 0xE2;
        private static UInt32 kMSG_SEND_FREEZESCALE         = 0xE3;

        private static UInt32 kMSG_REQUEST_PROFILING_GLOBAL = 0xF0;
        private static UInt32 kMSG_REQUEST_PROFILING_EFFECT = 0xF1;
        private static UInt32 kMSG_REQUEST_PROFILING_EMITTER= 0xF2;
        private static UInt32 kMSG_REQUEST_PROFILING_PTX    = 0xF3;

        private static UInt32 kMSG_SEND_PLAY_CONTROL_INFO   = 0x100;
        private static UInt32 kMSG_SEND_STARTEFFECT         = 0x101;
        private static UInt32 kMSG_SEND_SHOW_EFFECT_NAMES   = 0x102;
        private static UInt32 kMSG_SEND_RESET_EVENT			= 0x103;

        //Start of the numbers for the custom message handlers which get added to the comObj list for very short amounts of time only.
        //All allocated using the sm_CustomMsgId counter below and not to be confused with the messageIDs above
        private static UInt32 kCUSTOM_MSG_HANDLER_START     = 0x10000000;
        /// <summary>
        /// Next ID handed out by AddResponder. Being static, the sequence is shared by every
        /// DataCon instance. Post-increment means the first responder gets 0x10000000, the next
        /// 0x10000001, and so on.
        /// </summary>
        private static UInt32 sm_CustomMsgId                = kCUSTOM_MSG_HANDLER_START;

        /// <summary>
        /// Registry searched by OnCompleteBuffer in insertion order. It holds the fixed receivers
        /// added by the constructor plus temporary responder receivers appended by AddResponder,
        /// which remove themselves when their reply arrives. Being an untyped ArrayList, its
        /// elements are cast to tcpComObj by the foreach that reads them.
        /// </summary>
        ArrayList m_ComObjs = new ArrayList();
        /// <summary>
        /// Model filled by the list, info, behavior and draw-list handlers here. The domain, blend
        /// set, shader and profiling handlers write to the static DataMod.m_SDataMod instead, so
        /// both objects are touched by this class.
        /// </summary>
        public DataMod m_DataModel = new DataMod();
        /// <summary>
        /// Assigned in the constructor, so it refers to the most recently constructed DataCon.
        /// AddResponder and Responder reach the shared m_ComObjs list through it rather than
        /// through this.
        /// </summary>
        public static DataCon m_SDataCon = null;
        
        /// <summary>
        /// One receiver per fixed message ID. The constructor attaches each to its parsing handler
        /// and adds it to m_ComObjs; a receiver missing either step never gets data, because
        /// OnCompleteBuffer finds no match and does nothing.
        /// </summary>
        tcpComObj m_SysInfoObj = new tcpComObj(kMSG_SYSINFO);
        tcpComObj m_EffectListObj = new tcpComObj(kMSG_EFFECTLIST);
        tcpComObj m_EmitterListObj = new tcpComObj(kMSG_EMITTERLIST);
        tcpComObj m_PtxListObj = new tcpComObj(kMSG_PTXTLIST);
        tcpComObj m_DomainTypeListObj = new tcpComObj(kMSG_DOMAIN_LIST);
        tcpComObj m_ShaderListObj = new tcpComObj(kMSG_SHADER_LIST);
        tcpComObj m_EffectInfoObj = new tcpComObj(kMSG_EFFECTINFO);
        tcpComObj m_EmitInfoObj = new tcpComObj(kMSG_EMITINFO);
        tcpComObj m_PtxRuleInfoObj = new tcpComObj(kMSG_PTXRULEINFO);
        tcpComObj m_BlendSetListObj = new tcpComObj(kMSG_BLENDSET_LIST);
        tcpComObj m_ProfileGlobalObj = new tcpComObj(kMSG_REQUEST_PROFILING_GLOBAL);
        tcpComObj m_ProfileEffectObj = new tcpComObj(kMSG_REQUEST_PROFILING_EFFECT);
        tcpComObj m_ProfileEmitterObj = new tcpComObj(kMSG_REQUEST_PROFILING_EMITTER);
        tcpComObj m_ProfilePtxObj = new tcpComObj(kMSG_REQUEST_PROFILING_PTX);
        tcpComObj m_GameSpecificDataObj = new tcpComObj(kMSG_SEND_GAME_SPECIFIC_DATA);

        tcpComObj m_BehaviorListObj = new tcpComObj(kMSG_SEND_BEHAVIOR_LIST);
        tcpComObj m_UpdateKeyframeUIObj = new tcpComObj(kMSG_REQUEST_UPDATE_KEYFRAME_UI);
        tcpComObj m_DrawListsObj = new tcpComObj(kMSG_REQUEST_DRAW_LISTS);

        tcpComObj m_SaveAllCompleteObj = new tcpComObj(kMSG_SAVE_ALL_COMPLETE);
        tcpComObj m_SaveAllProgressObj = new tcpComObj(kMSG_SAVE_ALL_PROGRESS);
        tcpComObj m_SaveCancelProgressObj = new tcpComObj(kMSG_CANCEL_SAVE_ALL);

        tcpComObj m_ClipRegionDataObj = new tcpComObj(kMSG_REQUEST_CLIP_REGION_DATA);

        /// <summary>
        /// Transport for every send; its OnCompleteBuffer event is where this class receives
        /// incoming buffers.
        /// </summary>
        private tcpComClient m_Connection;

        /// <summary>
        /// Main form. Handlers call its Build/Update/Display methods after changing the model, and
        /// SendPlayControl and the save handlers read its child forms directly.
        /// </summary>
        private main m_GUI;

        /// <summary>
        /// Set to true by OnReceiveSysInfo when the reported interface version is negative; nothing
        /// in this class sets it back to false.
        /// </summary>
        public bool m_RunningGen9 = false;

        /// <summary>
        /// Registers itself as m_SDataCon and subscribes to complete buffers from the connection.
        /// It then binds each fixed receiver to its handler and adds it to m_ComObjs. Registration
        /// order only sets the search order, and the fixed IDs are all distinct.
        /// </summary>
        public DataCon(main gui, tcpComClient connection)
        {
            m_SDataCon = this;
            m_GUI = gui;
            m_Connection = connection;
            m_Connection.OnCompleteBuffer += new tcpComClient.tcpComClientBufferEventDelegate(this.OnCompleteBuffer);
                        
            m_SysInfoObj.OnRecieveData += new tcpComObj.ComObjEventDelegate(this.OnReceiveSysInfo);
            m_EffectListObj.OnRecieveData += new tcpComObj.ComObjEventDelegate(this.OnReceiveEffectList);
            m_EmitterListObj.OnRecieveData += new tcpComObj.ComObjEventDelegate(this.OnReceiveEmitterList);
            m_PtxListObj.OnRecieveData += new tcpComObj.ComObjEventDelegate(this.OnReceivePtxList);
            m_ShaderListObj.OnRecieveData += new tcpComObj.ComObjEventDelegate(this.OnReceiveShaderList);
            m_EffectInfoObj.OnRecieveData += new tcpComObj.ComObjEventDelegate(this.OnReceiveEffectInfo);
            m_EmitInfoObj.OnRecieveData += new tcpComObj.ComObjEventDelegate(this.OnReceiveEmitInfo);
            m_PtxRuleInfoObj.OnRecieveData += new tcpComObj.ComObjEventDelegate(this.OnReceivePtxRuleInfo);
            m_DomainTypeListObj.OnRecieveData += new tcpComObj.ComObjEventDelegate(this.OnReceiveDomainTypeList);
            m_BlendSetListObj.OnRecieveData += new tcpComObj.ComObjEventDelegate(this.OnReceiveBlendSetList);
            m_ProfileGlobalObj.OnRecieveData += new tcpComObj.ComObjEventDelegate(this.OnReceiveProfileGlobal);
            m_ProfileEffectObj.OnRecieveData += new tcpComObj.ComObjEventDelegate(this.OnReceiveProfileEffect);
            m_ProfileEmitterObj.OnRecieveData += new tcpComObj.ComObjEventDelegate(this.OnReceiveProfileEmitter);
            m_ProfilePtxObj.OnRecieveData += new tcpComObj.ComObjEventDelegate(this.OnReceiveProfilePtx);
            m_GameSpecificDataObj.OnRecieveData += new tcpComObj.ComObjEventDelegate(this.OnReceiveGameSpecificData);

            m_BehaviorListObj.OnRecieveData += new tcpComObj.ComObjEventDelegate(this.OnReceiveBehaviorList);
            m_UpdateKeyframeUIObj.OnRecieveData += new tcpComObj.ComObjEventDelegate(this.OnReceiveUpdateKeyframeUIData);
            m_DrawListsObj.OnRecieveData += new tcpComObj.ComObjEventDelegate(this.OnReceiveDrawLists);

            m_SaveAllCompleteObj.OnRecieveData += new tcpComObj.ComObjEventDelegate(this.OnFinishSaveAll);
            m_SaveAllProgressObj.OnRecieveData += new tcpComObj.ComObjEventDelegate(this.OnUpdateSaveProgress);
            m_SaveCancelProgressObj.OnRecieveData += new tcpComObj.ComObjEventDelegate(this.OnCancelSaveAll);

            m_ClipRegionDataObj.OnRecieveData += new tcpComObj.ComObjEventDelegate(this.OnRecieveClipRegionData);

            AddComObj(m_SysInfoObj);
            AddComObj(m_EffectListObj);
            AddComObj(m_EmitterListObj);
            AddComObj(m_PtxListObj);
            AddComObj(m_ShaderListObj);
            AddComObj(m_DomainTypeListObj);
            AddComObj(m_EffectInfoObj);
            AddComObj(m_EmitInfoObj);
            AddComObj(m_PtxRuleInfoObj);
            AddComObj(m_BlendSetListObj);
            AddComObj(m_ProfileGlobalObj);
            AddComObj(m_ProfileEffectObj);
            AddComObj(m_ProfileEmitterObj);
            AddComObj(m_ProfilePtxObj);
            AddComObj(m_GameSpecificDataObj);
            AddComObj(m_BehaviorListObj);
            AddComObj(m_UpdateKeyframeUIObj);
            AddComObj(m_DrawListsObj);
            AddComObj(m_SaveAllCompleteObj);
            AddComObj(m_SaveAllProgressObj);
            AddComObj(m_SaveCancelProgressObj);
            AddComObj(m_ClipRegionDataObj);
        }

        /// <summary>
        /// Appends without checking for an existing entry with the same ID. Because
        /// OnCompleteBuffer stops at the first match, a later receiver with a duplicate ID would
        /// never get data.
        /// </summary>
        public void AddComObj(tcpComObj obj)
        {
            m_ComObjs.Add(obj);
        }

        /// <summary>
        /// Skips the four leading bytes of the frame and reads the 32-bit message ID at offset 4.
        /// It then hands the whole buffer to the first receiver whose m_MessageID matches. An ID
        /// with no receiver is dropped without notice.
        /// </summary>
        private void OnCompleteBuffer(tcpByteBuffer buff)
        {
            buff.SetReadPos(4);

            uint messageId = buff.Read_u32();

            // ID 0 is discarded before the search. No receiver uses it, since the fixed IDs start
            // at 0x10 and custom ones at 0x10000000.
            if (messageId == 0)
                return;

            // Linear search. The break makes the first match win and also ends the enumeration
            // right after dispatch. That matters if a Responder removes its own entry from
            // m_ComObjs during RecieveData, because an ArrayList enumerator cannot go on past such
            // a change.
            foreach (tcpComObj e in this.m_ComObjs)
            {
                if (e.m_MessageID == messageId)
                {
                    e.RecieveData(buff);
                    break;
                }
            }
        }

        public bool IsConnected()
        {
            return m_Connection.IsConnected();
        }

        private void Tokenize(tcpByteBuffer msg, ArrayList data)
        {
        }

        /// <summary>
        /// Reads the interface version as a float whose sign doubles as a flag. A negative value
        /// sets m_RunningGen9 and the magnitude is the version, so -2.5 gives m_RunningGen9 = true
        /// and a version of 2.5. The magnitude must equal DataMod.m_SDataMod.m_InterfaceVersion
        /// exactly, or the session is torn down.
        /// </summary>
        private void OnReceiveSysInfo(tcpComObj obj)
        {
            tcpByteBuffer msg = obj.m_Data;
            // Offset 8 lies past the four leading bytes and the message ID read by
            // OnCompleteBuffer; each fixed handler that parses a payload starts reading here.
            msg.SetReadPos(8);
            float interfaceVersion = msg.Read_float();            
            if(interfaceVersion < 0.0f)
            {
                m_RunningGen9 = true;
            }

            interfaceVersion = Math.Abs(interfaceVersion);
            if (interfaceVersion != DataMod.m_SDataMod.m_InterfaceVersion)
            {
                // The GUI disconnects before the modal error box opens, so the connection is
                // already closed while the box shows both versions formatted to three decimals.
                m_GUI.Disconnect();
                MessageBox.Show("RMPTFX System Version (" + interfaceVersion.ToString("0.000") +") does not match Interface Version (" + DataMod.m_SDataMod.m_InterfaceVersion.ToString("0.000") + ").\nVersions must be Synchronized!\n The Interface will now Disconnect.", "RMPTFX Error: Version Conflict",MessageBoxButtons.OK,MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Payload is a u32 count followed by that many strings. The old names are cleared first,
        /// so the reply replaces the list entirely; a count of 0 leaves it empty before the form
        /// refreshes.
        /// </summary>
        private void OnReceiveDrawLists(tcpComObj obj)
        {
            tcpByteBuffer msg = obj.m_Data;
            msg.SetReadPos(8);

            UInt32 numNames = msg.Read_u32();
            m_DataModel.m_DrawListNames.Clear();
            for (int i = 0; i < (int)numNames; ++i)
            {
                string name = msg.Read_const_char();
                m_DataModel.m_DrawListNames.Add(name);
            }
            m_GUI.UpdateDrawListNames();
        }

        /// <summary>
        /// Each of the numTextures records is a texture name followed by two s32 values, the column
        /// count and then the row count. The static PtxClipRegions.m_clipRegionData list is
        /// replaced wholesale, and no form method is called afterwards.
        /// </summary>
        private void OnRecieveClipRegionData(tcpComObj obj)
        {
            tcpByteBuffer msg = obj.m_Data;
            msg.SetReadPos(8);

            UInt32 numTextures = msg.Read_u32();
            PtxClipRegions.m_clipRegionData.Clear();
            for (int i = 0; i < (int)numTextures; ++i)
            {
                PtxClipRegionData regionData = new PtxClipRegionData();
                regionData.m_textureName = msg.Read_const_char();
                regionData.m_numTexCols = msg.Read_s32();
                regionData.m_numTexRows = msg.Read_s32();

                PtxClipRegions.m_clipRegionData.Add(regionData);
            }
        }

        /// <summary>
        /// Reads two lists back to back, each with an s32 count: first the effect rule bool names,
        /// then the data volume type names. The second count sits at the right offset only after
        /// every string of the first list has been read, so the two loops must keep this order. A
        /// count of zero or less makes its loop run no times.
        /// </summary>
        private void OnReceiveGameSpecificData(tcpComObj obj)
        {
            tcpByteBuffer msg = obj.m_Data;
            msg.SetReadPos(8);

            m_DataModel.m_GameSpecificDataEffectRuleBoolList.Clear();

            int numGameSpecificDataEffectRuleBools = msg.Read_s32();
            for (int i = 0; i < numGameSpecificDataEffectRuleBools; i++)
            {
                string effectRuleBool = msg.Read_const_char();
                m_DataModel.m_GameSpecificDataEffectRuleBoolList.Add(effectRuleBool);
            }

            m_DataModel.m_DataVolumeTypeNames.Clear();
            int numVolumeTypes = msg.Read_s32();
            for (int i = 0; i < numVolumeTypes; i++)
            {
                string dataVolumeType = msg.Read_const_char();
                m_DataModel.m_DataVolumeTypeNames.Add(dataVolumeType);
            }
            m_GUI.UpdateDataVolumeTypeNames();
        }

        /// <summary>
        /// Reads the draw type names first, then the behavior definitions. Each definition parses
        /// itself through LoadDefinitionFromByteBuffer, so it must consume exactly its own bytes
        /// for the next one to start correctly. Both lists are cleared up front, and afterwards
        /// only the draw type view is rebuilt.
        /// </summary>
        private void OnReceiveBehaviorList(tcpComObj obj)
        {
            m_DataModel.m_UpdateBehaviorDefList.Clear();
            m_DataModel.m_DrawTypeList.Clear();

            tcpByteBuffer msg = obj.m_Data;
            msg.SetReadPos(8);

            uint numDrawNames = msg.Read_u32();
            for (uint drawNameIdx = 0; drawNameIdx < numDrawNames; drawNameIdx++)
            {
                string name = msg.Read_const_char();
                m_DataModel.m_DrawTypeList.Add(name);
            }

            uint numBehaviors = msg.Read_u32();
            for (uint behaviorIdx = 0; behaviorIdx < numBehaviors; behaviorIdx++)
            {
                DataMod.dtaBehaviorDefinition beh = new DataMod.dtaBehaviorDefinition();
                beh.LoadDefinitionFromByteBuffer(msg);
                m_DataModel.m_UpdateBehaviorDefList.Add(beh);
            }

            m_GUI.BuildDrawTypeList();
        }

        private void OnReceiveEffectList(tcpComObj obj)
        {
            // The effect list is rebuilt on every reply; the details already received for a name
            // are carried over from the previous list.
            List<DataMod.dtaObject> oldList = new List<DataMod.dtaObject>(m_DataModel.m_EffectRuleList);
            // The copy taken above keeps the previous entries reachable for the m_Object
            // carry-over below. Clearing before parsing drops any name the reply no longer lists.
            m_DataModel.m_EffectRuleList.Clear();
            
            tcpByteBuffer msg = obj.m_Data;
            msg.SetReadPos(8);

            // Payload is a u32 count of records, each a name string followed by a u32 hash.
            uint numElements = msg.Read_u32();

            for (uint elemIdx = 0; elemIdx < numElements; elemIdx++)
            {
                string name = msg.Read_const_char();
                // The unsigned hash is reinterpreted as int, so values above int.MaxValue come out
                // negative; 0xFFFFFFFF is stored as -1.
                int hash = (int)msg.Read_u32();

                // Looks up the list being rebuilt, so a name that appears twice in one reply
                // shares a single entry. For names A, B, A the list ends with two entries, and A's
                // m_RefCount is incremented twice.
                DataMod.dtaObject entry = m_DataModel.GetObject(m_DataModel.m_EffectRuleList, name);
                if (entry==null)
                {
                    entry = new DataMod.dtaObject();
                    m_DataModel.m_EffectRuleList.Add(entry);
                }
                entry.m_Name = name;
                entry.m_Hash = hash;
                entry.m_ClassName = "ptxEffectRule";
                entry.m_RefCount++;

                // Only the parsed rule details in m_Object carry over from an old entry with the
                // same name. A name not present before starts with no details until
                // OnReceiveEffectInfo fills them.
                DataMod.dtaObject oldObj = m_DataModel.GetObject(oldList, name);

                if (oldObj!=null)
                {
                    entry.m_Object = oldObj.m_Object;
                }
            }
            m_GUI.BuildEffectList();
        }

        /// <summary>
        /// Same rebuild as OnReceiveEffectList, applied to m_EmitRuleList. It copies the old list,
        /// clears it and reads name plus u32 hash records. Duplicates within the reply merge by
        /// name, with m_RefCount incremented per occurrence, and m_Object carries over from the old
        /// entry of the same name.
        /// </summary>
        private void OnReceiveEmitterList(tcpComObj obj)
        {
            List<DataMod.dtaObject> oldList = new List<DataMod.dtaObject>(m_DataModel.m_EmitRuleList);
            m_DataModel.m_EmitRuleList.Clear();

            tcpByteBuffer msg = obj.m_Data;
            msg.SetReadPos(8);

            uint numElements = msg.Read_u32();

            for (uint elemIdx = 0; elemIdx < numElements; elemIdx++)
            {
                string name = msg.Read_const_char();
                int hash = (int)msg.Read_u32();

                DataMod.dtaObject entry = m_DataModel.GetObject(m_DataModel.m_EmitRuleList, name);
                if (entry==null)
                {
                    entry = new DataMod.dtaObject();
                    m_DataModel.m_EmitRuleList.Add(entry);
                }
                entry.m_Name = name;
                entry.m_Hash = hash;
                entry.m_ClassName = "ptxEmitterRule";
                entry.m_RefCount++;

                DataMod.dtaObject oldObj = m_DataModel.GetObject(oldList, name);

                if (oldObj!=null)
                {
                    entry.m_Object = oldObj.m_Object;
                }
            }
            m_GUI.BuildEmitterList();
        }

        /// <summary>
        /// Same rebuild scheme for m_PtxRuleList. Entries created here have no m_Object until
        /// OnReceivePtxRuleInfo creates one.
        /// </summary>
        private void OnReceivePtxList(tcpComObj obj)
        {
            List<DataMod.dtaObject> oldList = new List<DataMod.dtaObject>(m_DataModel.m_PtxRuleList);
            m_DataModel.m_PtxRuleList.Clear();

            tcpByteBuffer msg = obj.m_Data;
            msg.SetReadPos(8);

            uint numElements = msg.Read_u32();

            for (uint elemIdx = 0; elemIdx < numElements; elemIdx++)
            {
                string name = msg.Read_const_char();
                int hash = (int)msg.Read_u32();

                DataMod.dtaObject entry = m_DataModel.GetObject(m_DataModel.m_PtxRuleList, name);
                if (entry==null)
                {
                    entry = new DataMod.dtaObject();
                    m_DataModel.m_PtxRuleList.Add(entry);
                }
                entry.m_Name = name;
                entry.m_Hash = hash;
                // Unlike the other two lists, this class name is all lowercase, the same spelling
                // OnReceivePtxRuleInfo compares ruleType against when it decides whether to create
                // a rule object.
                entry.m_ClassName = "ptxparticlerule";
                entry.m_RefCount++;

                DataMod.dtaObject oldObj = m_DataModel.GetObject(oldList, name);

                if (oldObj!=null)
                {
                    entry.m_Object = oldObj.m_Object;
                }                
            }
            m_GUI.BuildPtxList();
        }

        /// <summary>
        /// Each record is a name and a one-byte usage mask, and every name goes into m_DomainTypes.
        /// Bits 0x1, 0x2 and 0x4 also add it to the emitter, velocity and attractor lists. Usage 5
        /// (0x1 | 0x4) adds it to emitter and attractor but not velocity, and usage 0 adds it to
        /// m_DomainTypes only. All four lists are cleared first, so the reply replaces them.
        /// </summary>
        private void OnReceiveDomainTypeList(tcpComObj obj)
        {
            DataMod.m_SDataMod.m_DomainTypes.Clear();
            DataMod.m_SDataMod.m_EmitterDomainTypes.Clear();
            DataMod.m_SDataMod.m_VelocityDomainTypes.Clear();
            DataMod.m_SDataMod.m_AttractorDomainTypes.Clear();

            tcpByteBuffer msg = obj.m_Data;
            msg.SetReadPos(8);

            uint numElements = msg.Read_u32();

            for (uint elemIdx = 0; elemIdx < numElements; elemIdx++)
            {
                string name = msg.Read_const_char();
                byte usage = msg.Read_u8();

                DataMod.m_SDataMod.m_DomainTypes.Add(name);

                if((usage & 0x1) > 0)
                {
                    DataMod.m_SDataMod.m_EmitterDomainTypes.Add(name);
                }
                
                if((usage & 0x2) > 0)
                {
                    DataMod.m_SDataMod.m_VelocityDomainTypes.Add(name);
                }

                if((usage & 0x4) > 0)
                {
                    DataMod.m_SDataMod.m_AttractorDomainTypes.Add(name);
                }
            }
            m_GUI.BuildDomainTypeList();
        }

        /// <summary>
        /// Unlike the u32 counts of the other list replies, this count is a single byte, so at most
        /// 255 names can be listed. The sender has to use the same width, or every following read
        /// is shifted.
        /// </summary>
        private void OnReceiveBlendSetList(tcpComObj obj)
        {
            DataMod.m_SDataMod.m_BlendSetList.Clear();

            tcpByteBuffer msg = obj.m_Data;
            msg.SetReadPos(8);

            uint numElements = msg.Read_u8();

            for (uint elemIdx = 0; elemIdx < numElements; elemIdx++)
            {
                string name = msg.Read_const_char();
                DataMod.m_SDataMod.m_BlendSetList.Add(name);
            }

            m_GUI.BuildBlendSetList();
        }

        /// <summary>
        /// Same one-byte count layout as the blend set list. The shader list is replaced, and no
        /// form method is called afterwards.
        /// </summary>
        private void OnReceiveShaderList(tcpComObj obj)
        {
            DataMod.m_SDataMod.m_ShaderList.Clear();

            tcpByteBuffer msg = obj.m_Data;
            msg.SetReadPos(8);

            uint numElements = msg.Read_u8();

            for (uint elemIdx = 0; elemIdx < numElements; elemIdx++)
            {
                string name = msg.Read_const_char();
                DataMod.m_SDataMod.m_ShaderList.Add(name);
            }			
        }

        /// <summary>
        /// Applies an effect rule's details to the entry already listed under that name. A name
        /// missing from m_EffectRuleList is ignored, so the effect list has to arrive before its
        /// info. The first receipt creates the dtaEffectRuleStd, later receipts reload into the
        /// same object, and OnReceiveEffectList carries that object over when it rebuilds.
        /// </summary>
        private void OnReceiveEffectInfo(tcpComObj obj)
        {
            tcpByteBuffer msg = obj.m_Data;
            msg.SetReadPos(8);
            
            string name = msg.Read_const_char();
            DataMod.dtaObject entry = m_DataModel.GetObject(m_DataModel.m_EffectRuleList, name);

            if (entry==null)
            {
                return;
            }

            if(entry.m_Object == null)
            {
                entry.m_Object = new DataMod.dtaEffectRuleStd();
            }

            (entry.m_Object as DataMod.dtaEffectRuleStd).LoadFromByteBuffer(msg);
            m_GUI.DisplayEffect(name);
        }

        /// <summary>
        /// Same scheme for emitter rules: an unknown name is ignored, a dtaStdEmitRule is created
        /// on first receipt, and later replies reload into it before the emitter view is shown.
        /// </summary>
        private void OnReceiveEmitInfo(tcpComObj obj)
        {
            tcpByteBuffer msg = obj.m_Data;
            msg.SetReadPos(8);
            string name = msg.Read_const_char();
            DataMod.dtaObject entry = m_DataModel.GetObject(m_DataModel.m_EmitRuleList, name);
            if (entry==null)
            {
                return;
            }

            if(entry.m_Object == null)
            {
                entry.m_Object = new DataMod.dtaStdEmitRule();
            }

            (entry.m_Object as DataMod.dtaStdEmitRule).LoadFromByteBuffer(msg);
            m_GUI.DisplayEmitter(name);
        }

        /// <summary>
        /// The reply carries the rule name and then its type string, both read before the lookup. A
        /// name missing from m_PtxRuleList is ignored. A new object is created only when the type
        /// is "ptxparticlerule", so any other type with no existing object returns without reading
        /// further.
        /// </summary>
        private void OnReceivePtxRuleInfo(tcpComObj obj)
        {
            tcpByteBuffer msg = obj.m_Data;
            msg.SetReadPos(8);
            string name = msg.Read_const_char();
            string ruleType = msg.Read_const_char();
            DataMod.dtaObject entry = m_DataModel.GetObject(m_DataModel.m_PtxRuleList, name);
            if (entry == null)
            {
                return;
            }
            if(entry.m_Object == null && ruleType == "ptxparticlerule")
            {
                entry.m_Object = new DataMod.dtaPtxRuleBehavior();     
            }

            // An existing object that is not a dtaPtxRule gives null here, and the reply is then
            // ignored.
            DataMod.dtaPtxRule ptxRule = entry.m_Object as DataMod.dtaPtxRule;

            if (ptxRule == null)
            {
                return;
            }

            // m_IsLoading stays true while the rule is parsed and displayed, and SendPtxRule
            // returns early while it is set. Any send for this rule triggered during those two
            // steps is therefore not transmitted. The finally block clears the flag even if
            // parsing or display throws.
            ptxRule.m_IsLoading = true;
            try
            {
                ptxRule.LoadFromByteBuffer(msg);
                m_GUI.DisplayPtxRule(name);
            }
            finally
            {
                ptxRule.m_IsLoading = false;
            }
        }

        /// <summary>
        /// Profiling replies overwrite the matching statistics object in DataMod.m_SDataMod in
        /// place, then refresh the profile view.
        /// </summary>
        private void OnReceiveProfileGlobal(tcpComObj obj)
        {
            tcpByteBuffer msg = obj.m_Data;
            msg.SetReadPos(8);
            DataMod.m_SDataMod.m_ProfileGlobal.LoadFromByteBuffer(msg);
            m_GUI.UpdateProfile();
        }

        private void OnReceiveProfileEffect(tcpComObj obj)
        {
            tcpByteBuffer msg = obj.m_Data;
            msg.SetReadPos(8);            
            DataMod.m_SDataMod.m_ProfileEffect.LoadFromByteBuffer(msg);
            m_GUI.UpdateProfile();
        }

        private void OnReceiveProfileEmitter(tcpComObj obj)
        {
            tcpByteBuffer msg = obj.m_Data;
            msg.SetReadPos(8);            
            DataMod.m_SDataMod.m_ProfileEmitter.LoadFromByteBuffer(msg);
            m_GUI.UpdateProfile();
        }

        /// <summary>
        /// This is the only profiling reply that also calls UpdateProfilePtx after the general
        /// profile refresh.
        /// </summary>
        private void OnReceiveProfilePtx(tcpComObj obj)
        {
            tcpByteBuffer msg = obj.m_Data;
            msg.SetReadPos(8);
            DataMod.m_SDataMod.m_ProfilePtx.LoadFromByteBuffer(msg);
            m_GUI.UpdateProfile();
            m_GUI.UpdateProfilePtx();
        }

        /// <summary>
        /// Unlike the other handlers, this one leaves the buffer's read position where it is and
        /// hands the whole buffer to TrackViewerFormBase.UpdateKeyframeUI.
        /// </summary>
        private void OnReceiveUpdateKeyframeUIData(tcpComObj obj)
        {
            TrackViewerFormBase.UpdateKeyframeUI(obj.m_Data);
        }

        /// <summary>
        /// The saving popup parses the progress payload itself, starting at offset 8; the profile
        /// view is refreshed afterwards.
        /// </summary>
        private void OnUpdateSaveProgress(tcpComObj obj)
        {
            tcpByteBuffer msg = obj.m_Data;
            msg.SetReadPos(8);

            m_GUI.m_SavingPopup.LoadFromByteBuffer(msg);

            m_GUI.UpdateProfile();
        }

        /// <summary>
        /// The payload of this reply is not read; it only tells the saving popup to finish.
        /// OnCancelSaveAll does the same, but calls Stop.
        /// </summary>
        private void OnFinishSaveAll(tcpComObj obj)
        {
            m_GUI.m_SavingPopup.Finish();
        }

        private void OnCancelSaveAll(tcpComObj obj)
        {
            m_GUI.m_SavingPopup.Stop();
        }

        /// <summary>
        /// Sends ten requests back to back without waiting for any reply. Each reply is handled
        /// independently by its own receiver, whatever order they arrive in. The system info is not
        /// requested here.
        /// </summary>
        public void RequestLists()
        {
            RequestEffectList();
            RequestEmitterList();
            RequestPtxList();
            RequestDomainTypeList();
            RequestBlendSetList();
            RequestShaderList();
            RequestGameSpecificData();
            RequestBehaviorList();
            RequestDrawLists();
            RequestClipRegionData();
        }

        /// <summary>
        /// Shape shared by every request and send below: allocate a buffer, open the frame, write
        /// the message ID, write any payload, close the frame, send. The field order after the ID
        /// is the layout the receiving side reads, so changing it on one side alone misaligns every
        /// later field.
        /// </summary>
        public void RequestDrawLists()
        {
            tcpByteBuffer msg = new tcpByteBuffer(BUFFER_SIZE);

            msg.BeginTCPBuffer();
            msg.Write_u32(kMSG_REQUEST_DRAW_LISTS);
            msg.EndTCPBuffer();

            m_Connection.SendByteBuffer(msg);
        }

        public void RequestClipRegionData()
        {
            tcpByteBuffer msg = new tcpByteBuffer(BUFFER_SIZE);

            msg.BeginTCPBuffer();
            msg.Write_u32(kMSG_REQUEST_CLIP_REGION_DATA);
            msg.EndTCPBuffer();

            m_Connection.SendByteBuffer(msg);
        }

        /// <summary>
        /// kMSG_EFFECTLIST is also the ID m_EffectListObj listens on, so the reply to this request
        /// is parsed by OnReceiveEffectList.
        /// </summary>
        public void RequestEffectList()
        {
            tcpByteBuffer msg = new tcpByteBuffer(BUFFER_SIZE);

            msg.BeginTCPBuffer();
            msg.Write_u32(kMSG_EFFECTLIST);
            msg.EndTCPBuffer();

            m_Connection.SendByteBuffer(msg);
        }

        public void RequestEmitterList()
        {
            tcpByteBuffer msg = new tcpByteBuffer(BUFFER_SIZE);

            msg.BeginTCPBuffer();
            msg.Write_u32(kMSG_EMITTERLIST);
            msg.EndTCPBuffer();

            m_Connection.SendByteBuffer(msg);
        }

        public void RequestPtxList()
        {
            tcpByteBuffer msg = new tcpByteBuffer(BUFFER_SIZE);

            msg.BeginTCPBuffer();
            msg.Write_u32(kMSG_PTXTLIST);
            msg.EndTCPBuffer();

            m_Connection.SendByteBuffer(msg);
        }

        public void RequestDomainTypeList()
        {
            tcpByteBuffer msg = new tcpByteBuffer(BUFFER_SIZE);

            msg.BeginTCPBuffer();
            msg.Write_u32(kMSG_DOMAIN_LIST);
            msg.EndTCPBuffer();

            m_Connection.SendByteBuffer(msg);
        }

        public void RequestBlendSetList()
        {
            tcpByteBuffer msg = new tcpByteBuffer(BUFFER_SIZE);

            msg.BeginTCPBuffer();
            msg.Write_u32(kMSG_BLENDSET_LIST);
            msg.EndTCPBuffer();

            m_Connection.SendByteBuffer(msg);
        }

        public void RequestShaderList()
        {
            tcpByteBuffer msg = new tcpByteBuffer(BUFFER_SIZE);

            msg.BeginTCPBuffer();
            msg.Write_u32(kMSG_SHADER_LIST);
            msg.EndTCPBuffer();

            m_Connection.SendByteBuffer(msg);
        }

        /// <summary>
        /// Sent under kMSG_SEND_GAME_SPECIFIC_DATA, the same ID m_GameSpecificDataObj listens on,
        /// which routes the reply to OnReceiveGameSpecificData.
        /// </summary>
        public void RequestGameSpecificData()
        {
            tcpByteBuffer msg = new tcpByteBuffer(BUFFER_SIZE);

            msg.BeginTCPBuffer();
            msg.Write_u32(kMSG_SEND_GAME_SPECIFIC_DATA);
            msg.EndTCPBuffer();

            m_Connection.SendByteBuffer(msg);
        }

        /// <summary>
        /// Sent under kMSG_SEND_BEHAVIOR_LIST, the ID of m_BehaviorListObj, so the reply rebuilds
        /// the draw type and behavior definition lists.
        /// </summary>
        public void RequestBehaviorList()
        {
            tcpByteBuffer msg = new tcpByteBuffer(BUFFER_SIZE);

            msg.BeginTCPBuffer();
            msg.Write_u32(kMSG_SEND_BEHAVIOR_LIST);
            msg.EndTCPBuffer();

            m_Connection.SendByteBuffer(msg);
        }

        /// <summary>
        /// An empty name returns before anything is sent. Otherwise the name follows the ID, and
        /// OnReceiveEffectInfo applies the reply only if that name is already in m_EffectRuleList.
        /// </summary>
        public void RequestEffectInfo(string name)
        {
            if (name=="") return;

            tcpByteBuffer msg = new tcpByteBuffer(BUFFER_SIZE);

            msg.BeginTCPBuffer();
            msg.Write_u32(kMSG_EFFECTINFO);
            msg.Write_const_char(name);
            msg.EndTCPBuffer();

            m_Connection.SendByteBuffer(msg);
        }

        /// <summary>
        /// Same empty-name check and layout as RequestEffectInfo, answered through
        /// OnReceiveEmitInfo.
        /// </summary>
        public void RequestEmitterInfo(string name)
        {
            if (name=="") return;

            tcpByteBuffer msg = new tcpByteBuffer(BUFFER_SIZE);

            msg.BeginTCPBuffer();
            msg.Write_u32(kMSG_EMITINFO);
            msg.Write_const_char(name);
            msg.EndTCPBuffer();

            m_Connection.SendByteBuffer(msg);
        }

        /// <summary>
        /// Same empty-name check and layout; the answer goes through OnReceivePtxRuleInfo, which
        /// also expects a rule type string.
        /// </summary>
        public void RequestPtxRuleInfo(string name)
        {
            if (name=="") return;

            tcpByteBuffer msg = new tcpByteBuffer(BUFFER_SIZE);

            msg.BeginTCPBuffer();
            msg.Write_u32(kMSG_PTXRULEINFO);
            msg.Write_const_char(name);
            msg.EndTCPBuffer();

            m_Connection.SendByteBuffer(msg);
        }

        /// <summary>
        /// Writes the rule name before the path, while RequestLoadEffectList further down writes
        /// path first; each message keeps its own order.
        /// </summary>
        public void RequestLoadEffectRule(string path, string name)
        {
            tcpByteBuffer msg = new tcpByteBuffer(BUFFER_SIZE);

            msg.BeginTCPBuffer();
            msg.Write_u32(kMSG_LOADEFFECTRULE);
            msg.Write_const_char(name);
            msg.Write_const_char(path);
            msg.EndTCPBuffer();

            m_Connection.SendByteBuffer(msg);
        }

        /// <summary>
        /// Layout: ID, path, an s32 count, then each name, so the receiver knows how many names to
        /// read. An empty list sends a count of 0 and no names.
        /// </summary>
        public void RequestBatchLoadEffectRule(string path, List<string> name)
        {
            tcpByteBuffer msg = new tcpByteBuffer(BUFFER_SIZE);

            msg.BeginTCPBuffer();
            msg.Write_u32(kMSG_BATCHLOADEFFECTRULE);
            msg.Write_const_char(path);
            msg.Write_s32(name.Count);
            for(int i = 0;i < name.Count;++i)
            {
                msg.Write_const_char(name[i]);
            }
            msg.EndTCPBuffer();

            m_Connection.SendByteBuffer(msg);
        }

        public void RequestLoadEmitRule(string path, string name)
        {
            tcpByteBuffer msg = new tcpByteBuffer(BUFFER_SIZE);

            msg.BeginTCPBuffer();
            msg.Write_u32(kMSG_LOAD_EMITRULE);
            msg.Write_const_char(name);
            msg.Write_const_char(path);
            msg.EndTCPBuffer();

            m_Connection.SendByteBuffer(msg);
        }
        
        public void RequestLoadPtxRule(string path, string name)
        {
            tcpByteBuffer msg = new tcpByteBuffer(BUFFER_SIZE);

            msg.BeginTCPBuffer();
            msg.Write_u32(kMSG_LOAD_PTXRULE);
            msg.Write_const_char(name);
            msg.Write_const_char(path);
            msg.EndTCPBuffer();

            m_Connection.SendByteBuffer(msg);
        }
        
        /// <summary>
        /// Field order: rule name, rule type, property ID, event index, evolution index, then the
        /// responder ID. The responder is registered before the send, so a reply carrying that ID
        /// can already find resp when it arrives.
        /// </summary>
        public void RequestKeyframeData(string ruleName, int ruleType, UInt32 propertyId, int eventIdx, int evoIdx, RequestResponse resp)
        {
            tcpByteBuffer msg = new tcpByteBuffer(BUFFER_SIZE);

            msg.BeginTCPBuffer();
            msg.Write_u32(kMSG_REQUEST_KEYFRAME_DATA);
            msg.Write_const_char(ruleName);
            msg.Write_s32(ruleType);
            msg.Write_u32(propertyId);
            msg.Write_s32(eventIdx);
            msg.Write_s32(evoIdx);
            msg.Write_u32(AddResponder(resp));
            msg.EndTCPBuffer();

            m_Connection.SendByteBuffer(msg);
        }

        /// <summary>
        /// Allocates the next custom ID and binds a new tcpComObj with that ID to a Responder
        /// wrapping resp. It appends the receiver through m_SDataCon rather than this. The caller
        /// writes the returned ID into its request, and the entry stays in m_ComObjs until a reply
        /// with that ID arrives. Each call registers a separate entry, even for the same callback.
        /// </summary>
        public UInt32 AddResponder(RequestResponse resp)
        {
            // Post-increment: this call takes the current counter value and leaves the next value
            // for the following call.
            UInt32 curId = sm_CustomMsgId++;
            tcpComObj comObj = new tcpComObj(curId);
            Responder r = new Responder(resp);
            comObj.OnRecieveData += new tcpComObj.ComObjEventDelegate(r.OnReceiveResponse);
            DataCon.m_SDataCon.AddComObj(comObj);

            return curId;
        }

        /// <summary>
        /// The responder ID comes right after the message ID and before the name, unlike the
        /// keyframe requests, where it is the last field.
        /// </summary>
        public void RequestRemoveEffect(string name, RequestResponse resp)
        {
            tcpByteBuffer msg = new tcpByteBuffer(BUFFER_SIZE);

            msg.BeginTCPBuffer();
            msg.Write_u32(kMSG_REQUEST_REMOVE_EFFECTRULE);
            msg.Write_u32(AddResponder(resp));
            msg.Write_const_char(name);
            msg.EndTCPBuffer();

            m_Connection.SendByteBuffer(msg);
        }

        /// <summary>
        /// Same field layout as RequestKeyframeData under a different message ID; resp receives the
        /// reply buffer once.
        /// </summary>
        public void RequestKeyframeExists(string ruleName, int ruleType, UInt32 propertyId, int eventIdx, int evoIdx, RequestResponse resp)
        {
            tcpByteBuffer msg = new tcpByteBuffer(BUFFER_SIZE);

            msg.BeginTCPBuffer();
            msg.Write_u32(kMSG_REQUEST_KEYFRAME_EXISTS);
            msg.Write_const_char(ruleName);
            msg.Write_s32(ruleType);
            msg.Write_u32(propertyId);
            msg.Write_s32(eventIdx);
            msg.Write_s32(evoIdx);
            msg.Write_u32(AddResponder(resp));
            msg.EndTCPBuffer();

            m_Connection.SendByteBuffer(msg);
        }

        /// <summary>
        /// Same layout as RequestRemoveEffect: responder ID first, then the emitter rule name.
        /// </summary>
        public void RequestRemoveEmitter(string name, RequestResponse resp)
        {
            tcpByteBuffer msg = new tcpByteBuffer(BUFFER_SIZE);

            msg.BeginTCPBuffer();
            msg.Write_u32(kMSG_REQUEST_REMOVE_EMITRULE);
            msg.Write_u32(AddResponder(resp));
            msg.Write_const_char(name);
            msg.EndTCPBuffer();

            m_Connection.SendByteBuffer(msg);
        }

        /// <summary>
        /// Same layout again, for a particle rule name.
        /// </summary>
        public void RequestRemovePtxRule(string name, RequestResponse resp)
        {
            tcpByteBuffer msg = new tcpByteBuffer(BUFFER_SIZE);

            msg.BeginTCPBuffer();
            msg.Write_u32(kMSG_REQUEST_REMOVE_PTXRULE);
            msg.Write_u32(AddResponder(resp));
            msg.Write_const_char(name);
            msg.EndTCPBuffer();

            m_Connection.SendByteBuffer(msg);
        }

        /// <summary>
        /// Global profiling sends only the ID. The per-effect, per-emitter and per-particle
        /// requests below add the name after it, and each reply goes to its own profiling receiver.
        /// </summary>
        public void RequestProfilingGlobal()
        {
            tcpByteBuffer msg = new tcpByteBuffer(BUFFER_SIZE);

            msg.BeginTCPBuffer();
            msg.Write_u32(kMSG_REQUEST_PROFILING_GLOBAL);
            msg.EndTCPBuffer();

            m_Connection.SendByteBuffer(msg);
        }

        public void RequestProfilingEffect(string name)
        {
            tcpByteBuffer msg = new tcpByteBuffer(BUFFER_SIZE);

            msg.BeginTCPBuffer();
            msg.Write_u32(kMSG_REQUEST_PROFILING_EFFECT);
            msg.Write_const_char(name);
            msg.EndTCPBuffer();

            m_Connection.SendByteBuffer(msg);
        }

        public void RequestProfilingEmitter(string name)
        {
            tcpByteBuffer msg = new tcpByteBuffer(BUFFER_SIZE);

            msg.BeginTCPBuffer();
            msg.Write_u32(kMSG_REQUEST_PROFILING_EMITTER);
            msg.Write_const_char(name);
            msg.EndTCPBuffer();

            m_Connection.SendByteBuffer(msg);
        }

        public void RequestProfilingPtx(string name)
        {
            tcpByteBuffer msg = new tcpByteBuffer(BUFFER_SIZE);

            msg.BeginTCPBuffer();
            msg.Write_u32(kMSG_REQUEST_PROFILING_PTX);
            msg.Write_const_char(name);
            msg.EndTCPBuffer();

            m_Connection.SendByteBuffer(msg);
        }

        /// <summary>
        /// Path is written before name here, as in RequestSaveEffectList.
        /// </summary>
        public void RequestLoadEffectList(string path, string name)
        {
            tcpByteBuffer msg = new tcpByteBuffer(BUFFER_SIZE);

            msg.BeginTCPBuffer();
            msg.Write_u32(kMSG_REQUEST_LOAD_EFFECTLIST);
            msg.Write_const_char(path);
            msg.Write_const_char(name);
            msg.EndTCPBuffer();

            m_Connection.SendByteBuffer(msg);
        }

        public void RequestSaveEffectList(string path, string name)
        {
            tcpByteBuffer msg = new tcpByteBuffer(BUFFER_SIZE);

            msg.BeginTCPBuffer();
            msg.Write_u32(kMSG_REQUEST_SAVE_EFFECTLIST);
            msg.Write_const_char(path);
            msg.Write_const_char(name);
            msg.EndTCPBuffer();

            m_Connection.SendByteBuffer(msg);
        }

        /// <summary>
        /// Replies for the save-all flow come back on m_SaveAllProgressObj, m_SaveAllCompleteObj
        /// and m_SaveCancelProgressObj, which drive the saving popup.
        /// </summary>
        public void RequestSaveAll()
        {
            tcpByteBuffer msg = new tcpByteBuffer(BUFFER_SIZE);

            msg.BeginTCPBuffer();
            msg.Write_u32(kMSG_REQUEST_SAVE_ALL);
            msg.EndTCPBuffer();

            m_Connection.SendByteBuffer(msg);
        }

        /// <summary>
        /// Sent under kMSG_CANCEL_SAVE_ALL, the same ID m_SaveCancelProgressObj listens on to stop
        /// the popup.
        /// </summary>
        public void CancelSaveAll()
        {
            tcpByteBuffer msg = new tcpByteBuffer(BUFFER_SIZE);

            msg.BeginTCPBuffer();
            msg.Write_u32(kMSG_CANCEL_SAVE_ALL);
            msg.EndTCPBuffer();

            m_Connection.SendByteBuffer(msg);
        }

        /// <summary>
        /// t is narrowed to one byte, so only 0 to 255 survive intact; 256 would be sent as 0. The
        /// name and then the saveDependents flag follow.
        /// </summary>
        public void RequestSave(int t, string name, bool saveDependents)
        {
            tcpByteBuffer msg = new tcpByteBuffer(BUFFER_SIZE);

            msg.BeginTCPBuffer();
            msg.Write_u32(kMSG_SEND_REQUEST_SAVE);
            msg.Write_u8((byte)t);
            msg.Write_const_char(name);
            msg.Write_bool(saveDependents);
            msg.EndTCPBuffer();

            m_Connection.SendByteBuffer(msg);
        }

        /// <summary>
        /// Layout: effect name, s32 index, evolution name, file name.
        /// </summary>
        public void RequestSaveEvolution(string effectName, int index, string evoName, string filename)
        {
            tcpByteBuffer msg = new tcpByteBuffer(BUFFER_SIZE);

            msg.BeginTCPBuffer();
            msg.Write_u32(kMSG_SAVE_EVOLUTION);
            msg.Write_const_char(effectName);
            msg.Write_s32(index);
            msg.Write_const_char(evoName);
            msg.Write_const_char(filename);
            msg.EndTCPBuffer();

            m_Connection.SendByteBuffer(msg);
        }

        /// <summary>
        /// Same layout as RequestSaveEvolution without the evolution name.
        /// </summary>
        public void RequestLoadEvolution(string effectName, int index, string filename)
        {
            tcpByteBuffer msg = new tcpByteBuffer(BUFFER_SIZE);

            msg.BeginTCPBuffer();
            msg.Write_u32(kMSG_LOAD_EVOLUTION);
            msg.Write_const_char(effectName);
            msg.Write_s32(index);
            msg.Write_const_char(filename);
            msg.EndTCPBuffer();

            m_Connection.SendByteBuffer(msg);
        }

        /// <summary>
        /// Serializes the locally held effect rule with its own WriteToByteBuffer. A name that
        /// DataMod.GetEffectRule cannot resolve sends nothing.
        /// </summary>
        public void SendEffectRule(string name)
        {
            DataMod.dtaEffectRule obj = DataMod.GetEffectRule(name);
            if (obj==null) return;

            tcpByteBuffer msg = new tcpByteBuffer(BUFFER_SIZE);

            msg.BeginTCPBuffer();
            msg.Write_u32(kMSG_SEND_EFFECTINFO);
            obj.WriteToByteBuffer(msg);
            msg.EndTCPBuffer();

            m_Connection.SendByteBuffer(msg);
        }
        /// <summary>
        /// Same pattern for emitter rules: an unresolved name sends nothing, and otherwise the rule
        /// writes itself after the ID.
        /// </summary>
        public void SendEmitterRule(string name)
        {
            DataMod.dtaEmitRule obj = DataMod.GetEmitRule(name);
            if (obj==null)
                return;

            tcpByteBuffer msg = new tcpByteBuffer(BUFFER_SIZE);

            msg.BeginTCPBuffer();
            msg.Write_u32(kMSG_SEND_EMITINFO);
            obj.WriteToByteBuffer(msg);
            msg.EndTCPBuffer();

            m_Connection.SendByteBuffer(msg);
        }

        /// <summary>
        /// Besides an unresolved name, a rule whose m_IsLoading flag is set is skipped.
        /// OnReceivePtxRuleInfo sets that flag while it parses and displays a reply, so a send
        /// during that window is dropped rather than deferred.
        /// </summary>
        public void SendPtxRule(string name)
        {
            DataMod.dtaPtxRule obj = DataMod.GetPtxRule(name);
            if (obj == null)
                return;

            if (obj.m_IsLoading)
                return;

            tcpByteBuffer msg = new tcpByteBuffer(BUFFER_SIZE);

            msg.BeginTCPBuffer();
            msg.Write_u32(kMSG_SEND_PTXRULE);
            obj.WriteToByteBuffer(msg);
            msg.EndTCPBuffer();

            m_Connection.SendByteBuffer(msg);
        }

        /// <summary>
        /// Both names must be non-empty or nothing is sent; the old name goes first, then the new
        /// one. This method does not rename anything in the local lists.
        /// </summary>
        public void SendRenameEmitterRule(string name, string newname)
        {
            if (name.Length==0 || newname.Length==0) return;

            tcpByteBuffer msg = new tcpByteBuffer(BUFFER_SIZE);

            msg.BeginTCPBuffer();
            msg.Write_u32(kMSG_SEND_RENAME_EMITRULE_EVENT);
            msg.Write_const_char(name);
            msg.Write_const_char(newname);
            msg.EndTCPBuffer();

            m_Connection.SendByteBuffer(msg);
        }

        public void SendRenamePtxRule(string name, string newname)
        {
            if (name.Length==0 || newname.Length==0) return;

            tcpByteBuffer msg = new tcpByteBuffer(BUFFER_SIZE);

            msg.BeginTCPBuffer();
            msg.Write_u32(kMSG_SEND_RENAME_PTXRULE_EVENT);
            msg.Write_const_char(name);
            msg.Write_const_char(newname);
            msg.EndTCPBuffer();

            m_Connection.SendByteBuffer(msg);
        }
        
        public void SendRenameEffectRule(string name, string newname)
        {
            if (name.Length==0 || newname.Length==0) return;

            tcpByteBuffer msg = new tcpByteBuffer(BUFFER_SIZE);

            msg.BeginTCPBuffer();
            msg.Write_u32(kMSG_SEND_RENAME_EFFECTRULE_EVENT);
            msg.Write_const_char(name);
            msg.Write_const_char(newname);
            msg.EndTCPBuffer();

            m_Connection.SendByteBuffer(msg);
        }

        /// <summary>
        /// Takes the play control form's current widget values in a fixed order. The order is:
        /// effect name, time scalar, repeat flag, repeat time, camera flag, camera start distance,
        /// world X/Y/Z, animate flag, animate speed, animate distance. The orientation comes last,
        /// narrowed to one byte. Each numeric control value is cast to float.
        /// </summary>
        public void SendPlayControl()
        {
            tcpByteBuffer msg = new tcpByteBuffer(BUFFER_SIZE);

            msg.BeginTCPBuffer();
            msg.Write_u32(kMSG_SEND_PLAY_CONTROL_INFO);
            msg.Write_const_char(m_GUI.m_PlayControlForm.m_CurEffectName);
            msg.Write_float((float)m_GUI.m_PlayControlForm.m_TimeScalar.Value);
            msg.Write_bool(m_GUI.m_PlayControlForm.m_CheckRepeat.Checked);
            msg.Write_float((float)m_GUI.m_PlayControlForm.m_RepeatTime.Value);

            msg.Write_bool(m_GUI.m_PlayControlForm.m_RadioSCam.Checked);
            msg.Write_float((float)m_GUI.m_PlayControlForm.m_CamStartDist.Value);
            msg.Write_float((float)m_GUI.m_PlayControlForm.m_WPosX.Value);
            msg.Write_float((float)m_GUI.m_PlayControlForm.m_WPosY.Value);
            msg.Write_float((float)m_GUI.m_PlayControlForm.m_WPosZ.Value);

            msg.Write_bool(m_GUI.m_PlayControlForm.m_CheckAnimateEffect.Checked);
            msg.Write_float((float)m_GUI.m_PlayControlForm.m_SliderAnimateSpeed.Value);
            msg.Write_float((float)m_GUI.m_PlayControlForm.m_SliderAnimateDist.Value);

            msg.Write_u8((byte)m_GUI.m_PlayControlForm.m_AnimateOrientation);

            msg.EndTCPBuffer();
            m_Connection.SendByteBuffer(msg);
        }

        /// <summary>
        /// Unnamed reset: the empty string makes the overload below send only the false flag.
        /// </summary>
        public void SendResetEvent()
        {
            SendResetEvent("");
        }

		/// <summary>
		/// A bool tells the receiver whether a name follows: true plus the name for a non-empty
		/// string, false alone for an empty one.
		/// </summary>
		public void SendResetEvent(string effectname)
		{
			tcpByteBuffer msg = new tcpByteBuffer(BUFFER_SIZE);
			
			msg.BeginTCPBuffer();
			msg.Write_u32(kMSG_SEND_RESET_EVENT);
			if (effectname.Length > 0)
			{
				msg.Write_bool(true);
				msg.Write_const_char(effectname);
			}
			else
			{
				msg.Write_bool(false);
			}
			msg.EndTCPBuffer();

			m_Connection.SendByteBuffer(msg);
		}

		/// <summary>
		/// An empty name sends nothing, as in SendFreezeScaleEvent; otherwise only the name follows
		/// the ID.
		/// </summary>
		public void SendStartEffectEvent(string name)
        {
            if(name == "") return;

            tcpByteBuffer msg = new tcpByteBuffer(BUFFER_SIZE);

            msg.BeginTCPBuffer();
            msg.Write_u32(kMSG_SEND_STARTEFFECT);
            msg.Write_const_char(name);
            msg.EndTCPBuffer();

            m_Connection.SendByteBuffer(msg);
        }

        public void SendFreezeScaleEvent(string name)
        {
            if (name == "") return;

            tcpByteBuffer msg = new tcpByteBuffer(BUFFER_SIZE);

            msg.BeginTCPBuffer();
            msg.Write_u32(kMSG_SEND_FREEZESCALE);
            msg.Write_const_char(name);
            msg.EndTCPBuffer();

            m_Connection.SendByteBuffer(msg);
        }

        /// <summary>
        /// An empty effect name sends nothing; the event index follows the name as s32.
        /// </summary>
        public void SendDeleteTimeLineEvent(string name, int index)
        {
            if(name == "") return;

            tcpByteBuffer msg = new tcpByteBuffer(BUFFER_SIZE);

            msg.BeginTCPBuffer();
            msg.Write_u32(kMSG_SEND_DEL_TIMELINE_EVENT);
            msg.Write_const_char(name); 
            msg.Write_s32(index);
            msg.EndTCPBuffer();

            m_Connection.SendByteBuffer(msg);
        }

        public void SendReorderTimeLineEvents(string name)
        {
            if(name == "") return;

            tcpByteBuffer msg = new tcpByteBuffer(BUFFER_SIZE);

            msg.BeginTCPBuffer();
            msg.Write_u32(kMSG_SEND_RESORT_TIMELINE_EVENT);
            msg.Write_const_char(name);     
            msg.EndTCPBuffer();

            m_Connection.SendByteBuffer(msg);
        }

        /// <summary>
        /// Add and remove share kMSG_PTXRULE_ADD_DEL_MODEL_EVENT and are told apart by the bool
        /// after the rule name. Add writes true, then the model name and then its path. The rule
        /// must resolve locally or nothing is sent.
        /// </summary>
        public void SendPtxRuleAddModelEvent(string rulename, string path, string modelname)
        {
            DataMod.dtaPtxRule obj = DataMod.GetPtxRule(rulename);
            if (obj==null) return;

            tcpByteBuffer msg = new tcpByteBuffer(BUFFER_SIZE);

            msg.BeginTCPBuffer();
            msg.Write_u32(kMSG_PTXRULE_ADD_DEL_MODEL_EVENT);
            msg.Write_const_char(rulename); 
            msg.Write_bool(true);
            msg.Write_const_char(modelname);
            msg.Write_const_char(path);
            msg.EndTCPBuffer();

            m_Connection.SendByteBuffer(msg);
        }

        /// <summary>
        /// The remove form writes false and the model name, with no path.
        /// </summary>
        public void SendPtxRuleRemoveModelEvent(string rulename, string modelname)
        {
            DataMod.dtaPtxRule obj = DataMod.GetPtxRule(rulename);
            if (obj==null) return;

            tcpByteBuffer msg = new tcpByteBuffer(BUFFER_SIZE);

            msg.BeginTCPBuffer();
            msg.Write_u32(kMSG_PTXRULE_ADD_DEL_MODEL_EVENT);
            msg.Write_const_char(rulename); 
            msg.Write_bool(false);
            msg.Write_const_char(modelname);
            msg.EndTCPBuffer();

            m_Connection.SendByteBuffer(msg);
        }

        /// <summary>
        /// Sent only for rules that resolve to a dtaPtxSprite or a dtaPtxRuleBehavior. For a
        /// behavior rule, its current m_Shader data is appended after the shader name; a sprite
        /// rule sends just the two names.
        /// </summary>
        public void SendShaderChangedEvent(string rulename, string shadername)
        {
            DataMod.dtaPtxSprite objSprite = DataMod.GetPtxRule(rulename) as DataMod.dtaPtxSprite;
            DataMod.dtaPtxRuleBehavior objBehavior =  DataMod.GetPtxRule(rulename) as DataMod.dtaPtxRuleBehavior;

            if (objSprite == null && objBehavior == null)
                return;

            tcpByteBuffer msg = new tcpByteBuffer(BUFFER_SIZE);

            msg.BeginTCPBuffer();
            msg.Write_u32(kMSG_CHANGE_SHADER_EVENT);
            msg.Write_const_char(rulename);
            msg.Write_const_char(shadername);
            if (objBehavior != null)
                objBehavior.m_Shader.WriteToByteBuffer(msg);
            msg.EndTCPBuffer();

            m_Connection.SendByteBuffer(msg);
        }

        /// <summary>
        /// Uses the same addressing fields as RequestKeyframeData, then writes the keyframe payload
        /// with DataMod.SaveXmlStruct under the struct type name passed here.
        /// </summary>
        public void SendKeyframeData(string ruleName, int ruleType, UInt32 propertyId, int eventIdx, int evoIdx, DataMod.KeyframeData data)
        {
            tcpByteBuffer msg = new tcpByteBuffer(BUFFER_SIZE);

            msg.BeginTCPBuffer();
            msg.Write_u32(kMSG_SET_KEYFRAME_DATA);
            msg.Write_const_char(ruleName);
            msg.Write_s32(ruleType);
            msg.Write_u32(propertyId);
            msg.Write_s32(eventIdx);
            msg.Write_s32(evoIdx);
            DataMod.SaveXmlStruct(msg, "rage__ptxKeyframe", data);
            msg.EndTCPBuffer();

            m_Connection.SendByteBuffer(msg);
        }

        /// <summary>
        /// Rule name then evolution name; SendDeleteEvolutionEvent uses the same layout.
        /// </summary>
        public void SendCreateEvolutionEvent(string rulename, string evoname)
        {
            tcpByteBuffer msg = new tcpByteBuffer(BUFFER_SIZE);

            msg.BeginTCPBuffer();
            msg.Write_u32(kMSG_REQUEST_EVOLUTION_CREATE);
            msg.Write_const_char(rulename);
            msg.Write_const_char(evoname);
            msg.EndTCPBuffer();

            m_Connection.SendByteBuffer(msg);
        }

        public void SendToggleAttractorDomain(string rulename)
        {
            tcpByteBuffer msg = new tcpByteBuffer(BUFFER_SIZE);

            msg.BeginTCPBuffer();
            msg.Write_u32(kMSG_TOGGLE_ATTRACTOR_DOMAIN);
            msg.Write_const_char(rulename);
            msg.EndTCPBuffer();

            m_Connection.SendByteBuffer(msg);
        }

        /// <summary>
        /// The behavior goes out as its m_BehaviorId, looked up from the display name; an unknown
        /// name sends nothing.
        /// </summary>
        public void SendDelBehaviorPtxRuleEvent(string rulename, string behaviorname)
        {
            DataMod.dtaBehaviorDefinition behDef = DataMod.GetPtxRuleBehaviorDefinitionFromName(behaviorname);
            if (behDef == null)
                return;

            tcpByteBuffer msg = new tcpByteBuffer(BUFFER_SIZE);

            msg.BeginTCPBuffer();
            msg.Write_u32(kMSG_REQUEST_DEL_BEHAVIOR_PTXRULE);
            msg.Write_const_char(rulename);
            msg.Write_const_char(behDef.m_BehaviorId);
            msg.EndTCPBuffer();

            m_Connection.SendByteBuffer(msg);
        }

        /// <summary>
        /// The responder is registered only after the lookup succeeds, so an unknown behavior name
        /// leaves no entry in m_ComObjs. The responder ID is the last field.
        /// </summary>
        public void SendAddBehaviorPtxRuleEvent(string rulename, string behaviorname, RequestResponse resp)
        {
            DataMod.dtaBehaviorDefinition behDef = DataMod.GetPtxRuleBehaviorDefinitionFromName(behaviorname);
            if (behDef == null)
                return;

            tcpByteBuffer msg = new tcpByteBuffer(BUFFER_SIZE);

            msg.BeginTCPBuffer();
            msg.Write_u32(kMSG_REQUEST_ADD_BEHAVIOR_PTXRULE);
            msg.Write_const_char(rulename);
            msg.Write_const_char(behDef.m_BehaviorId);
            msg.Write_u32(AddResponder(resp));
            msg.EndTCPBuffer();

            m_Connection.SendByteBuffer(msg);
        }

        /// <summary>
        /// The rule name is taken from beh.m_PtxRule and followed by the behavior's own ID.
        /// </summary>
        public void SendValidateBehaviorEvent(DataMod.dtaPtxBehavior beh, string effectRuleName)
        {
            tcpByteBuffer msg = new tcpByteBuffer(BUFFER_SIZE);

            msg.BeginTCPBuffer();
            msg.Write_u32(kMSG_REQUEST_VALIDATE_BEHAVIOR_PTXRULE);
            msg.Write_const_char(beh.m_PtxRule.m_Name);
            msg.Write_const_char(beh.m_BehaviorId);
            msg.EndTCPBuffer();

            m_Connection.SendByteBuffer(msg);
        }

        public void SendDeleteEvolutionEvent(string rulename, string evoname)
        {
            tcpByteBuffer msg = new tcpByteBuffer(BUFFER_SIZE);

            msg.BeginTCPBuffer();
            msg.Write_u32(kMSG_REQUEST_EVOLUTION_DELETE);
            msg.Write_const_char(rulename);
            msg.Write_const_char(evoname);
            msg.EndTCPBuffer();

            m_Connection.SendByteBuffer(msg);
        }

        /// <summary>
        /// After the effect name, evolution name and s32 event ID, the property goes out as
        /// m_PropID cast to UInt32; SendDelPropEvolutionEvent uses the same layout.
        /// </summary>
        public void SendAddPropEvolutionEvent(string effectName, string evoName, int eventId, DataMod.dtaPtxKeyframeProp keyProp)
        {
            tcpByteBuffer msg = new tcpByteBuffer(BUFFER_SIZE);

            msg.BeginTCPBuffer();
            msg.Write_u32(kMSG_PROPERTY_ADD_EVOLUTION);
            msg.Write_const_char(effectName);
            msg.Write_const_char(evoName);
            msg.Write_s32(eventId);
            msg.Write_u32((UInt32)keyProp.m_PropID);
            msg.EndTCPBuffer();

            m_Connection.SendByteBuffer(msg);
        }

        public void SendDelPropEvolutionEvent(string effectName, string evoName, int eventId, DataMod.dtaPtxKeyframeProp keyProp)
        {
            tcpByteBuffer msg = new tcpByteBuffer(BUFFER_SIZE);

            msg.BeginTCPBuffer();
            msg.Write_u32(kMSG_PROPERTY_DEL_EVOLUTION);
            msg.Write_const_char(effectName);
            msg.Write_const_char(evoName);
            msg.Write_s32(eventId);
            msg.Write_u32((UInt32)keyProp.m_PropID);
            msg.EndTCPBuffer();

            m_Connection.SendByteBuffer(msg);
        }

        /// <summary>
        /// type goes out as s32, followed by the autoselect flag; no name is sent.
        /// </summary>
        public void SendCreateNewPtxRuleEvent(int type, bool autoselect)
        {
            tcpByteBuffer msg = new tcpByteBuffer(BUFFER_SIZE);

            msg.BeginTCPBuffer();
            msg.Write_u32(kMSG_SEND_CREATE_NEW_PTXRULE);
            msg.Write_s32(type);
            msg.Write_bool(autoselect);
            msg.EndTCPBuffer();

            m_Connection.SendByteBuffer(msg);
        }

		/// <summary>
		/// Only the name of the rule to clone follows the ID.
		/// </summary>
		public void SendClonePtxRuleEvent(string name)
		{
			tcpByteBuffer msg = new tcpByteBuffer(BUFFER_SIZE);
			
			msg.BeginTCPBuffer();
			msg.Write_u32(kMSG_REQUEST_CLONE_PTXRULE);
			msg.Write_const_char(name);
			msg.EndTCPBuffer();

			m_Connection.SendByteBuffer(msg);
		}

        /// <summary>
        /// Only the autoselect flag follows the ID, as in SendCreateNewEffectRuleEvent.
        /// </summary>
        public void SendCreateNewEmitRuleEvent(bool autoselect)
        {
            tcpByteBuffer msg = new tcpByteBuffer(BUFFER_SIZE);

            msg.BeginTCPBuffer();
            msg.Write_u32(kMSG_SEND_CREATE_NEW_EMITRULE);
            msg.Write_bool(autoselect);
            msg.EndTCPBuffer();

            m_Connection.SendByteBuffer(msg);
        }

        public void SendCreateNewEffectRuleEvent(bool autoselect)
        {
            tcpByteBuffer msg = new tcpByteBuffer(BUFFER_SIZE);

            msg.BeginTCPBuffer();
            msg.Write_u32(kMSG_SEND_CREATE_NEW_EFFECTRULE);
            msg.Write_bool(autoselect);
            msg.EndTCPBuffer();

            m_Connection.SendByteBuffer(msg);
        }

        /// <summary>
        /// Layout: effect name, s32 event type, autoselect flag.
        /// </summary>
        public void SendCreateNewTimelineEvent(string effectname, int type, bool autoselect)
        {
            tcpByteBuffer msg = new tcpByteBuffer(BUFFER_SIZE);

            msg.BeginTCPBuffer();
            msg.Write_u32(kMSG_SEND_CREATE_NEW_TIMELINE_EVENT);
            msg.Write_const_char(effectname);
            msg.Write_s32(type);
            msg.Write_bool(autoselect);
            msg.EndTCPBuffer();

            m_Connection.SendByteBuffer(msg);
        }

        public void SendShowEffectNames(bool show)
        {
            tcpByteBuffer msg = new tcpByteBuffer(BUFFER_SIZE);

            msg.BeginTCPBuffer();
            msg.Write_u32(kMSG_SEND_SHOW_EFFECT_NAMES);
            msg.Write_bool(show);
            msg.EndTCPBuffer();

            m_Connection.SendByteBuffer(msg);
        }

        /// <summary>
        /// Callback for a one-off reply. It receives the buffer stored on the temporary receiver,
        /// and nothing in this class moves that buffer's read position first, so positioning is up
        /// to the callback.
        /// </summary>
        public delegate void RequestResponse(tcpByteBuffer data);

        /// <summary>
        /// Holds the callback for one temporary receiver; AddResponder subscribes OnReceiveResponse
        /// to that receiver's data event.
        /// </summary>
        private class Responder
        {
            public RequestResponse ResponseFn;

            public Responder(RequestResponse fn)
            {
                ResponseFn = fn;
            }

            /// <summary>
            /// Removes its receiver from m_SDataCon.m_ComObjs before invoking the callback, so each
            /// responder fires at most once and later buffers with the same ID go unmatched.
            /// Because removal comes first, a callback that throws still leaves the entry
            /// unregistered.
            /// </summary>
            public void OnReceiveResponse(tcpComObj obj)
            {
                m_SDataCon.m_ComObjs.Remove(obj);
                ResponseFn(obj.m_Data);
            }
        }
    }
}
