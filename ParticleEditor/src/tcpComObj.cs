/*
 * Holds one message ID and its received byte buffer, and forwards receive and send calls to event
 * subscribers, passing itself along.
 */
using MessageHandling;

namespace ParticleEditor
{
    public class tcpComObj
    {
        public delegate void ComObjEventDelegate(tcpComObj obj);

        public tcpByteBuffer m_Data;
        public int m_MessageID = -1;

        public tcpComObj(uint messageID)
        {
            m_MessageID = (int) messageID;
        }


        public virtual void RecieveData(tcpByteBuffer data)
        {
            // The buffer is stored before raising the event, so handlers read the new data through
            // m_Data.
            m_Data = data;
            if (OnRecieveData != null)
                OnRecieveData(this);
        }

        public virtual void SendData()
        {
            if (OnSendData != null)
                OnSendData(this);
        }

        public event ComObjEventDelegate OnSendData;
        public event ComObjEventDelegate OnRecieveData;
    }
}
