/*
 * Keeps one TCP connection, polls it on a 16 ms UI timer and delivers each complete
 * length-prefixed packet through OnCompleteBuffer. Start connects synchronously; on success it
 * starts the update and ping timers and raises OnConnect. Any socket failure goes through
 * Disconnect, which stops both timers, drops the partial packet and raises OnDisconnect. Each
 * packet is a 4-byte length followed by that many bytes, and the delivered buffer keeps the
 * prefix. While connected, the ping timer sends a fixed 8-byte buffer every second.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;

using MessageHandling;
using System.ComponentModel;

namespace ParticleEditor
{
    public class tcpComClient : UserControl
    {
        private string m_AddressString = "1.1.1.1";
        /// <summary>
        /// Stays IPAddress.Any until Address is given a value that parses.
        /// </summary>
        private IPAddress m_Address = IPAddress.Any;

        private int m_PortNumber = 16000;

        private TcpClient m_Client;
        private bool m_Connected;
        private int m_NumBytesToRead;
        private tcpByteBuffer m_CurPacket;
        /// <summary>
        /// Holds the u32 values 4 and 0, written once in the constructor and resent on each ping
        /// tick.
        /// </summary>
        private tcpByteBuffer m_Ping = new tcpByteBuffer(8);

        private System.ComponentModel.IContainer components;
        private Label m_LabelType;
        private System.Windows.Forms.Timer m_UpdateTimer;
        private System.Windows.Forms.Timer m_PingTimer;

        public delegate void tcpComClientEventDelegate(tcpComClient obj);
        public delegate void tcpComClientBufferEventDelegate(tcpByteBuffer buff);

        [Category("TCP"), Description("Time in ms between updates")]
        public int UpdateInterval
        {
            get
            {
                return this.m_UpdateTimer.Interval;
            }
            set
            {
                this.m_UpdateTimer.Interval = value;
            }
        }

        [Category("TCP"), Description("IP Address")]
        public string Address
        {
            get
            {
                return this.m_Address.ToString();
            }
            // Text that does not parse leaves the previous address in place; the getter formats
            // m_Address.
            set
            {
                IPAddress ip;
                if (IPAddress.TryParse(value,out ip))
                {
                    this.m_AddressString = ip.ToString();
                    this.m_Address = ip;
                }
            }
        }

        [Category("TCP"), Description("Port number")]
        public int Port
        {
            get
            {
                return this.m_PortNumber;
            }
            set
            {
                this.m_PortNumber = value;
            }
        }

        [Category("TCP"), Description("Event triggered when client connects")]
        public event tcpComClientEventDelegate OnConnect;
        [Category("TCP"), Description("Event triggered when client disconnects")]
        public event tcpComClientEventDelegate OnDisconnect;

        [Category("TCP"), Description("Event triggered when complete byte buffer is received")]
        public event tcpComClientBufferEventDelegate OnCompleteBuffer;

        public tcpComClient()
        {
            this.InitializeComponent();
            this.Visible = false;

            m_Ping.Write_u32(4);            
            m_Ping.Write_u32(0);
        }

        public void Stop()
        {
            this.Disconnect();
        }

        /// <summary>
        /// Any existing connection is dropped first, which raises OnDisconnect. Connect blocks the
        /// calling thread. A SocketException, or a client that reports itself not connected, ends
        /// in Disconnect, so OnDisconnect also fires for a failed attempt.
        /// </summary>
        public void Start()
        {
            if (this.m_Client != null)
            {
                this.Disconnect();
            }

            try
            {
                this.m_Client = new TcpClient();
                this.m_Client.Connect(new IPEndPoint(this.m_Address, this.m_PortNumber));
                if (this.m_Client.Connected)
                {
                    this.Connected();
                }
                else
                {
                    this.Disconnect();
                }
            }
            catch (SocketException)
            {
                this.Disconnect();
            }
        }

        public bool IsConnected()
        {
            return m_Connected;
        }

        //
        // Function: SendByteBuffer
        //
        // Purpose:  send the given data to the game
        //
        // Returns:  true is the message was sent correctly, otherwise false
        // 
        public bool SendByteBuffer(tcpByteBuffer buff)
        {
            if (!m_Connected)
            {
                return false;
            }
            // Sends GetLength() bytes from the buffer's storage; when this returns false after a
            // failed write, WriteData has already disconnected.
            if (WriteData(buff.m_Storage, buff.GetLength()) > 0)
            {
                return true;
            }

            return false;
        }

        protected void Connected()
        {
            m_Connected = true;
            this.m_UpdateTimer.Start();
            this.m_PingTimer.Start();
            if (this.OnConnect != null)
            {
                this.OnConnect(this);
            }
        }

        /// <summary>
        /// Also runs when no client exists, for example after a failed Start; it then only resets
        /// state and raises OnDisconnect.
        /// </summary>
        protected void Disconnect()
        {
            m_Connected = false;
            this.m_UpdateTimer.Stop();
            this.m_PingTimer.Stop();
            if (this.m_Client != null && this.m_Client.Client != null)
            {
                this.m_Client.Client.Close();
            }
            this.m_Client = null;
            this.m_CurPacket = null;
            if (this.OnDisconnect != null)
            {
                this.OnDisconnect(this);
            }
        }

        /// <summary>
        /// Runs on every 16 ms tick. A new packet is started only when bytes are waiting.
        /// ContinuePacket reads the whole body with a blocking exact read, so a packet is normally
        /// complete within the same tick. An exception from an OnCompleteBuffer handler drops that
        /// packet but keeps the connection.
        /// </summary>
        protected void Update(object sender, EventArgs e)
        {
            if (!m_Connected)
            {
                return;
            }
            if (this.m_Client.GetStream() != null && this.m_Client.GetStream().DataAvailable)
            {
                if (this.m_CurPacket == null)
                {
                    this.BeginNewPacket();
                    this.ContinuePacket();
                }
                else
                {
                    this.ContinuePacket();
                }
            }
            try
            {
                if (this.m_CurPacket != null && this.m_CurPacket.IsReady())
                {
                    this.ProcessData();
                }
            }
            catch (Exception)
            {
                this.m_CurPacket = null;
            }
        }

        /// <summary>
        /// The field is cleared after the handlers return, so the next incoming data starts a new
        /// packet; handlers keep their own reference to the buffer.
        /// </summary>
        protected virtual void ProcessData()
        {
            if (this.OnCompleteBuffer != null)
            {
                this.OnCompleteBuffer(this.m_CurPacket);
            }
            this.m_CurPacket = null;
        }

        /// <summary>
        /// Reads the 4-byte length, then allocates length + 4 bytes and rewrites the prefix;
        /// SetLength(4) makes body writes land after it. Lengths above int.MaxValue - 4 disconnect:
        /// 2147483643 gives exactly int.MaxValue bytes, while 2147483644 is refused. The
        /// m_Connected check after the read catches a failed read, because ReadData disconnects on
        /// error.
        /// </summary>
        protected void BeginNewPacket()
        {
            if (!m_Connected)
            {
                return; 
            }
            this.m_CurPacket = new tcpByteBuffer(4);
            this.ReadData(this.m_CurPacket.m_Storage, 4, true);
            if (!m_Connected)
            {
                return;
            }
            uint rawLength = this.m_CurPacket.Read_u32();
            if (rawLength > (uint)(int.MaxValue - 4))
            {
                this.Disconnect();
                return;
            }
            int length = (int)rawLength;
            this.m_CurPacket = new tcpByteBuffer(length + 4);
            this.m_CurPacket.Write_u32((uint)length);
            this.m_NumBytesToRead = length;
            this.m_CurPacket.SetLength(4);
        }

        protected void ContinuePacket()
        {
            // The body is read into a temporary array and copied byte by byte only after a read
            // that returned data and left the connection up.
            byte[] data = new byte[m_NumBytesToRead];
            if(this.ReadData(data, this.m_NumBytesToRead, true) <= 0 || !m_Connected)
            {
                return;
            }
            foreach (byte d in data)
            {
                m_CurPacket.Write_u8(d);
            }
        }

        //
        // Function: ReadData
        //
        // Purpose:  read:
        //      byte[] buffer       - the buffer to store the data to be read from the game
        //      int numBytesToRead  - amount of bytes to be read from the game
        //      bool readExact      - true if we want to read exact number of bytes
        //                            if false it will read n to numBytesToRead, where n is
        //                            the number of bytes returned
        //
        // Returns:  how many bytes were read
        // Note:  THIS IS A BLOCKING COMMAND - NEEDS TO RETURN BEFORE UPDATING!
        public int ReadData(byte[] buffer, int numBytesToRead, bool readExact)
        {
            // With readExact, it keeps receiving into the remaining part of the buffer until the
            // count is met. A receive of zero bytes while more are wanted is treated as the peer
            // closing: it disconnects and returns the partial count. Any exception also
            // disconnects, so callers check m_Connected rather than the count alone.
            int totalBytesRead = 0;
            try
            {
                do
                {
                    int bytesRead = m_Client.Client.Receive(buffer, totalBytesRead, numBytesToRead, SocketFlags.None);

                    if (bytesRead <= 0 && numBytesToRead > 0)
                    {
                        Disconnect();
                        return totalBytesRead;
                    }

                    totalBytesRead += bytesRead;

                    numBytesToRead -= bytesRead;

                } while ((readExact) && (numBytesToRead > 0));    // read as many bytes as possible
                // The ping timer is started again after a read completes without error.
                m_PingTimer.Start();
            }
            catch
            {
                Disconnect();
            }

            return totalBytesRead;
        }

        /// <summary>
        /// Makes a single Send call and returns the requested count when Send does not throw, or 0
        /// after disconnecting.
        /// </summary>
        public int WriteData(byte[] buffer, int numBytesToWrite)
        {
            try
            {
                m_Client.Client.Send(buffer, numBytesToWrite, SocketFlags.None);
                m_PingTimer.Start();
            }
            catch
            {
                Disconnect();
                return 0;
            }
            return numBytesToWrite;
        }
        private void m_PingTimer_Tick(object sender, EventArgs e)
        {
            
            // While disconnected, SendByteBuffer returns false without sending anything.
            SendByteBuffer(m_Ping);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // The client is closed on dispose as well, without raising OnDisconnect.
            if (disposing && this.m_Client != null)
            {
                this.m_Client.Close();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.m_LabelType = new System.Windows.Forms.Label();
            this.m_UpdateTimer = new System.Windows.Forms.Timer(this.components);
            this.m_PingTimer = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // m_LabelType
            // 
            this.m_LabelType.AutoSize = true;
            this.m_LabelType.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_LabelType.Location = new System.Drawing.Point(6, 5);
            this.m_LabelType.Name = "m_LabelType";
            this.m_LabelType.Size = new System.Drawing.Size(39, 13);
            this.m_LabelType.TabIndex = 0;
            this.m_LabelType.Text = "Client";
            // 
            // m_UpdateTimer
            // 
            this.m_UpdateTimer.Interval = 16;
            this.m_UpdateTimer.Tick += new System.EventHandler(this.Update);
            // 
            // m_PingTimer
            // 
            this.m_PingTimer.Interval = 1000;
            this.m_PingTimer.Tick += new System.EventHandler(this.m_PingTimer_Tick);
            // 
            // tcpComClient
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.GradientActiveCaption;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.m_LabelType);
            this.MaximumSize = new System.Drawing.Size(59, 24);
            this.MinimumSize = new System.Drawing.Size(59, 24);
            this.Name = "tcpComClient";
            this.Size = new System.Drawing.Size(57, 22);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
