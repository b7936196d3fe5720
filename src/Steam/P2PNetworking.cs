/*
 * Serializes game messages into one shared static byte buffer and exchanges them with peers over
 * Steam peer-to-peer networking. Writes and reads move a shared cursor, Index, and multi-byte
 * values travel big-endian, so Gets must follow the same order and types as the Writes that built
 * the packet. Sending runs ReadySending, then Writes, then SendPacket. Receiving runs
 * GetNetworkPacket, which fills the same buffer from Steam or from a six-slot ring of packets set
 * aside with DelayPacket, and then the Gets. Init must run first, and Update calls it on its first
 * pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Steamworks;
using Microsoft.Xna.Framework;

namespace Steam
{
    public class P2PNetworking
    {
        private const int DELAY_BUFF_SIZE = 6;

        /// <summary>
        /// Holds both outgoing and incoming data, so a received packet must be fully read before
        /// new Writes overwrite it.
        /// </summary>
        public static byte[] DataBuffer = null;
        public static byte[][] DelayedDataBuffers = null;
        public static CSteamID[] DelayedSenders = null;
        public static int Index = 0;
        public static bool HasData = false;
        public static CSteamID Sender;
        /// <summary>
        /// The next ring slot that DelayPacket writes to. DelayedPacketCount is how many stored
        /// packets are still unread, at most six.
        /// </summary>
        public static int DelayedDataIndex = 0;
        public static int DelayedPacketCount = 0;
        public static bool IsDelayedPacket = false;

        public static bool InServer = false;

        public static bool m_bInit = false;

        /// <summary>
        /// The upper bound for reads: the byte count of the current received packet, or the whole
        /// buffer after Init or ReadySending.
        /// </summary>
        private static int m_dataSize = 0;
        private static int[] m_delayedDataSizes = null;

        private static void CheckRead(int count)
        {
            // Adds in long so a huge count cannot wrap past the check. For example, with size 10,
            // Index 8 and count 4, the sum is 12 and the call throws.
            if (Index < 0 || (long)Index + count > m_dataSize)
            {
                throw new Exception("received packet shorter than expected");
            }
        }



        public static void Init()
        {
            Logger.Log("Initiating P2PNetworking");
            Logger.Log("Is Little Endian " + BitConverter.IsLittleEndian);

            DataBuffer = new byte[10000];
            DelayedDataBuffers = new byte[DELAY_BUFF_SIZE][];
            DelayedSenders = new CSteamID[DELAY_BUFF_SIZE];
            m_delayedDataSizes = new int[DELAY_BUFF_SIZE];
            m_dataSize = DataBuffer.Length;
            for (int i = 0; i < DELAY_BUFF_SIZE; i++)
            {
                DelayedDataBuffers[i] = new byte[10000];
            }
            HasData = false;
            Index = 0;
            m_bInit = true;
        }

        public static void Update()
        {
            if (InServer) 
            {
                return;
            }
            else
            {
                // The first call only allocates the buffers and returns, so packets are first read
                // on the following call.
                if (!m_bInit)
                {
                    Init();
                    return;
                }
                else
                {
                    // Loops until GetNetworkPacket returns false: either no live packet is waiting
                    // and the delayed ring is empty, or a live packet could not be read.
                    while (GetNetworkPacket())
                    {
                        // these are just prepared.. it'll get picked up by the server/client messaging structure
                    }
                }
            }
        }




        //----------------------------------------------------------
        // Getting and writing data
        //------------------

        public static void Write(bool b)
        {
            // BitConverter writes a bool as a single byte, which GetBool reads back.
            BitConverter.GetBytes(b).CopyTo(DataBuffer, Index);
            Index++;
        }

        public static bool GetBool()
        {
            CheckRead(1);
            bool ret = BitConverter.ToBoolean(DataBuffer, Index);
            Index++;
            return ret;
        }

        public static void Write(byte b)
        {
            DataBuffer[Index] = b;
            Index++;
        }

        public static byte GetByte()
        {
            CheckRead(1);
            byte ret = DataBuffer[Index];
            Index++;
            return ret;
        }

        public static void Write(float f)
        {
            BitConverter.GetBytes(f).CopyTo(DataBuffer, Index);
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(P2PNetworking.DataBuffer, P2PNetworking.Index, 4);
            }
            Index += 4;
        }

        public static float GetSingle()
        {
            CheckRead(4);
            // The byte swap happens in place in DataBuffer, so each field can be read only once.
            // Rewinding Index and reading the field again yields its bytes in the other order.
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(P2PNetworking.DataBuffer, P2PNetworking.Index, 4);
            }
            float ret = BitConverter.ToSingle(DataBuffer, Index);
            Index += 4;
            return ret;
        }

        public static void Write(Vector2 v)
        {
            Write(v.X);
            Write(v.Y);
        }

        public static Vector2 GetVector2()
        {
            // C# evaluates arguments left to right, so X is read before Y, matching
            // Write(Vector2).
            return new Vector2(GetSingle(), GetSingle());
        }

        public static void Write(int i)
        {
            BitConverter.GetBytes(i).CopyTo(DataBuffer, Index);
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(P2PNetworking.DataBuffer, P2PNetworking.Index, 4);
            }
            Index += 4;
        }

        public static int GetInt32()
        {
            CheckRead(4);
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(P2PNetworking.DataBuffer, P2PNetworking.Index, 4);
            }
            int ret = BitConverter.ToInt32(DataBuffer, Index);
            Index += 4;
            return ret;
        }

        public static void Write(ulong num)
        {
            BitConverter.GetBytes(num).CopyTo(DataBuffer, Index);
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(P2PNetworking.DataBuffer, P2PNetworking.Index, 8);
            }
            Index += 8;
        }

        public static ulong GetUInt64()
        {
            CheckRead(8);
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(P2PNetworking.DataBuffer, P2PNetworking.Index, 8);
            }
            ulong ret = BitConverter.ToUInt64(DataBuffer, Index);
            Index += 8;
            return ret;
        }

        /// <summary>
        /// The layout is a four-byte length, -1 for null, then two bytes per UTF-16 char, high byte
        /// first. For example, "abc" takes 4 + 6 = 10 bytes.
        /// </summary>
        public static void Write(string s)
        {
            if (s == null)
            {
                BitConverter.GetBytes(-1).CopyTo(DataBuffer, Index);
                if (BitConverter.IsLittleEndian)
                {
                    Array.Reverse(P2PNetworking.DataBuffer, P2PNetworking.Index, 4);
                }
                Index += 4;
                return;
            }
            BitConverter.GetBytes(s.Length).CopyTo(DataBuffer, Index);
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(P2PNetworking.DataBuffer, P2PNetworking.Index, 4);
            }
            Index += 4;
            for (int i = 0; i < s.Length; i++)
            {
                BitConverter.GetBytes(s[i]).CopyTo(DataBuffer, Index);
                if (BitConverter.IsLittleEndian)
                {
                    Array.Reverse(P2PNetworking.DataBuffer, P2PNetworking.Index, 2);
                }
                Index += 2;
            }
        }

        public static string GetString(int maxLength)
        {
            CheckRead(4);
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(P2PNetworking.DataBuffer, P2PNetworking.Index, 4);
            }
            int length = BitConverter.ToInt32(DataBuffer, Index);
            Index += 4;
            if (length < 0)
            {
                return null;
            }
            string ret = "";
            // maxLength caps the reader: a longer announced length throws before any char is read.
            // CheckRead then confirms that the packet holds length * 2 more bytes.
            if (length > maxLength)
            {
                throw new Exception("receieved unexpectantly long string");
            }
            CheckRead(length * 2);
            for (int i = 0; i < length; i++)
            {
                if (BitConverter.IsLittleEndian)
                {
                    Array.Reverse(P2PNetworking.DataBuffer, P2PNetworking.Index, 2);
                }
                ret += BitConverter.ToChar(DataBuffer, Index);
                Index += 2;
            }
            return ret;
        }





        /// <summary>
        /// Stores the current packet in the ring for a later GetNetworkPacket call. When all six
        /// slots are full, the oldest is overwritten and the count stays at six. The slot index
        /// wraps from 6 back to 0.
        /// </summary>
        public static void DelayPacket()
        {
            DataBuffer.CopyTo(DelayedDataBuffers[DelayedDataIndex], 0);
            DelayedSenders[DelayedDataIndex] = Sender;
            m_delayedDataSizes[DelayedDataIndex] = m_dataSize;
            DelayedDataIndex++;
            DelayedPacketCount++;
            if (DelayedPacketCount > DELAY_BUFF_SIZE)
            {
                DelayedPacketCount = DELAY_BUFF_SIZE;
            }
            if (DelayedDataIndex >= DELAY_BUFF_SIZE)
            {
                DelayedDataIndex = DelayedDataIndex - DELAY_BUFF_SIZE;
            }
        }

        public static bool GetNetworkPacket()
        {
            Index = 0;
            HasData = false;

            UInt32 msgSize;
            // A live packet from Steam takes priority; the delayed ring is replayed only when none
            // is waiting.
            if (SteamNetworking.IsP2PPacketAvailable(out msgSize))
            {
                UInt32 size;
                m_dataSize = 0;
                // Oversized messages are read into a throwaway array so they leave Steam's queue.
                // HasData stays false, so this call returns false.
                if (msgSize > (uint)DataBuffer.Length)
                {
                    // drain a packet that does not fit the buffer and drop it
                    byte[] discard = new byte[msgSize];
                    CSteamID discardSender;
                    SteamNetworking.ReadP2PPacket(discard, msgSize, out size, out discardSender);
                }
                else if (SteamNetworking.ReadP2PPacket(DataBuffer, msgSize, out size, out Sender))
                {
                    // Reads are bounded by the smaller of the reported size and the requested
                    // size.
                    m_dataSize = (int)Math.Min(size, msgSize);
                    HasData = true;
                }
                IsDelayedPacket = false;
            }
            else if (DelayedPacketCount > 0)
            {
                // The oldest stored packet sits DelayedPacketCount slots behind the write slot.
                // For example, write slot 2 with 4 stored gives -2, which wraps to slot 4,
                // followed by slots 5, 0 and 1.
                int i = DelayedDataIndex - DelayedPacketCount;
                while (i < 0)
                {
                    i += P2PNetworking.DELAY_BUFF_SIZE;
                }
                DelayedDataBuffers[i].CopyTo(DataBuffer, 0);
                Sender = DelayedSenders[i];
                m_dataSize = m_delayedDataSizes[i];
                DelayedPacketCount--;
                HasData = true;
                IsDelayedPacket = true;
            }
            return HasData;
        }

        public static void ReadySending()
        {
            Index = 0;
            // Lets reads span the whole buffer instead of the size of the last received packet.
            m_dataSize = DataBuffer.Length;
        }

        public static void SendPacket(EP2PSend typeSend, ulong remoteID)
        {
            // Sends the first Index bytes, so Index must still equal the written length. Calling
            // ReadySending or any Get before this changes what goes out.
            SteamNetworking.SendP2PPacket(new CSteamID(remoteID), DataBuffer, ((uint)Index), typeSend);
        }
    }
}
