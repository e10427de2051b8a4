using System;
using System.Text;

namespace MessageHandling
{
    /// <summary>
    /// A little-endian message buffer. Writes append at the length, reads start at the read
    /// position; a framed message is a u32 length (of what follows it), then the message id and
    /// the payload.
    /// </summary>
    public class tcpByteBuffer
    {
        public byte[] m_Storage;
        private int m_Length = 0;
        private int m_ReadPos = 0;

        public tcpByteBuffer(int size)
        {
            m_Storage = new byte[size];
        }

        public int GetLength()
        {
            return m_Length;
        }

        public void SetLength(int length)
        {
            m_Length = length;
        }

        public void SetReadPos(int pos)
        {
            m_ReadPos = pos;
        }

        /// <summary>
        /// True once as many bytes have been written as the storage holds.
        /// </summary>
        public bool IsReady()
        {
            return m_Length == m_Storage.Length;
        }

        /// <summary>
        /// Reserves the four bytes of the frame length.
        /// </summary>
        public void BeginTCPBuffer()
        {
            m_Length = 4;
        }

        /// <summary>
        /// Writes the length of everything after the first four bytes into them.
        /// </summary>
        public void EndTCPBuffer()
        {
            int length = m_Length;
            m_Length = 0;
            Write_u32((uint)(length - 4));
            m_Length = length;
        }

        public void Write_u8(byte value)
        {
            m_Storage[m_Length++] = value;
        }

        public void Write_u32(uint value)
        {
            Write_u8((byte)value);
            Write_u8((byte)(value >> 8));
            Write_u8((byte)(value >> 16));
            Write_u8((byte)(value >> 24));
        }

        public void Write_s32(int value)
        {
            Write_u32((uint)value);
        }

        public void Write_float(float value)
        {
            Write_s32(BitConverter.ToInt32(BitConverter.GetBytes(value), 0));
        }

        public void Write_bool(bool value)
        {
            Write_u8((byte)(value ? 1 : 0));
        }

        /// <summary>
        /// The string's UTF-8 bytes, then a terminating 0.
        /// </summary>
        public void Write_const_char(string value)
        {
            foreach (byte b in Encoding.UTF8.GetBytes(value))
                Write_u8(b);
            Write_u8(0);
        }

        public byte Read_u8()
        {
            return m_Storage[m_ReadPos++];
        }

        public uint Read_u32()
        {
            uint value = Read_u8();
            value |= (uint)Read_u8() << 8;
            value |= (uint)Read_u8() << 16;
            value |= (uint)Read_u8() << 24;
            return value;
        }

        public int Read_s32()
        {
            return (int)Read_u32();
        }

        public float Read_float()
        {
            return BitConverter.ToSingle(BitConverter.GetBytes(Read_s32()), 0);
        }

        public bool Read_bool()
        {
            return Read_u8() != 0;
        }

        public string Read_const_char()
        {
            int start = m_ReadPos;
            while (m_Storage[m_ReadPos] != 0)
                m_ReadPos++;
            string value = Encoding.UTF8.GetString(m_Storage, start, m_ReadPos - start);
            m_ReadPos++;
            return value;
        }
    }
}
