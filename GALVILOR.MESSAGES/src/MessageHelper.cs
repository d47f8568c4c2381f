/*
 * Reads and writes the fields of the 128-character header (layout in HeaderCALL) and moves
 * messages between their forms: a CallMessage, the plain bytes "header + body" that the DAP and
 * the terminals exchange, and the TCP frame "4-digit total length + header + body" of the host
 * channels. Heartbeat makes the 8888 frame the NET channels send, and DefragmentManager rebuilds
 * whole frames from the chunks a TCP stream delivers.
 */
using System;
using System.Collections.Generic;
using System.Text;
using GALVILOR.COMMON;

namespace GALVILOR.MESSAGES
{
    public static class MessageHelper
    {
        public const int HeaderLength = 128;
        private const int FrameLengthDigits = 4;

        public static short GetMessageNumberfromHostMessage(string header)
        {
            return Convert.ToInt16(header.Substring(10, 4).Trim());
        }

        public static short GetMessageNumberfromHostMessage(byte[] message)
        {
            return GetMessageNumberfromHostMessage(Encoding.ASCII.GetString(message, 0, 14));
        }

        public static string GetCorelationIdFromHeader(string header)
        {
            return header.Substring(38, 10).Trim();
        }

        public static string GetCorelationIdFromHeader(byte[] message)
        {
            return GetCorelationIdFromHeader(Encoding.ASCII.GetString(message, 0, 48));
        }

        /// <summary>
        /// The user number at 64-71 as a number, so "00123456" gives 123456; a blank field gives 0.
        /// </summary>
        public static int GetUserNumberFromHeader(byte[] message)
        {
            int userNumber;
            int.TryParse(Encoding.ASCII.GetString(message, 64, 8).Trim(), out userNumber);
            return userNumber;
        }

        public static string GetEnvironmentFromHeader(string header)
        {
            return header.Substring(1, 2);
        }

        public static char GetEncryptionFlagfromMessage(byte[] message)
        {
            return (char)message[7];
        }

        /// <summary>
        /// Writes userId into the user number field of a copy of message, zero-padded to eight
        /// characters; a longer id keeps its last eight.
        /// </summary>
        public static byte[] ChangeUserIndicator(byte[] message, string userId)
        {
            string user = userId.PadLeft(8, '0');
            byte[] stamped = (byte[])message.Clone();
            Encoding.ASCII.GetBytes(user.Substring(user.Length - 8), 0, 8, stamped, 64);
            return stamped;
        }

        /// <summary>
        /// Splits "header + body" bytes into a CallMessage.
        /// </summary>
        public static CallMessage GetMessageFromBytes(byte[] message)
        {
            string text = Encoding.ASCII.GetString(message);
            return new CallMessage { Header = text.Substring(0, HeaderLength), Message = text.Substring(HeaderLength) };
        }

        /// <summary>
        /// Splits a TCP frame into its length, header and body.
        /// </summary>
        public static CallMessage GetMessageStructurefromTcpMessage(byte[] frame)
        {
            CallMessage message = GetMessageFromBytes(ConvertTcpMessagetoNormalMessage(frame));
            message.Length = Encoding.ASCII.GetString(frame, 0, FrameLengthDigits);
            return message;
        }

        public static byte[] ConvertMessagetoTcpMessage(CallMessage message)
        {
            return Encoding.ASCII.GetBytes(message.Length + message.Header + message.Message);
        }

        public static byte[] ConvertTcpMessagetoNormalMessage(byte[] frame)
        {
            byte[] message = new byte[frame.Length - FrameLengthDigits];
            Buffer.BlockCopy(frame, FrameLengthDigits, message, 0, message.Length);
            return message;
        }

        /// <summary>
        /// The header padded to 128 characters, then the body.
        /// </summary>
        public static byte[] ConvertMessagetoBytes(CallMessage message)
        {
            return Encoding.ASCII.GetBytes(message.Header.PadRight(HeaderLength) + message.Message);
        }

        /// <summary>
        /// Makes the 8888 heartbeat frame: a header with no body.
        /// </summary>
        public class Heartbeat : IHearbeatManager
        {
            public OnErrorCallback OnError { get; set; }

            public byte[] GetHeartbeat()
            {
                HeaderCALL header = new HeaderCALL
                {
                    MessageLength = "0",
                    MessageNumber = "8888",
                    MessageType = "HTBT",
                    Timestamp = DateTime.Now.ToString("yyyyMMddHHmmss")
                };
                return ConvertMessagetoTcpMessage(new CallMessage
                {
                    Length = (HeaderLength + FrameLengthDigits).ToString().PadLeft(FrameLengthDigits, '0'),
                    Header = header.GetHeaderForDAPLogin(),
                    Message = ""
                });
            }
        }

        /// <summary>
        /// Collects the chunks of a TCP stream and hands on each whole frame, length digits
        /// included, however the frames were split or joined. A chunk of no bytes is the channel's
        /// disconnect signal: it is handed on as it is and anything collected is dropped.
        /// </summary>
        public class DefragmentManager : IDefragmentManager
        {
            private readonly List<byte> _pending = new List<byte>();

            public NetDataCallback DefragmentedDataReceiver { get; set; }

            public void GetMessages(byte[] MsgPkt)
            {
                if (MsgPkt.Length == 0)
                {
                    _pending.Clear();
                    DefragmentedDataReceiver(MsgPkt);
                    return;
                }
                _pending.AddRange(MsgPkt);
                while (_pending.Count >= FrameLengthDigits)
                {
                    int frameLength;
                    if (!int.TryParse(Encoding.ASCII.GetString(_pending.GetRange(0, FrameLengthDigits).ToArray()), out frameLength)
                        || frameLength <= FrameLengthDigits)
                    {
                        // Not the start of a frame: the stream cannot be followed, so what was
                        // collected is dropped.
                        _pending.Clear();
                        return;
                    }
                    if (_pending.Count < frameLength)
                    {
                        return;
                    }
                    byte[] frame = _pending.GetRange(0, frameLength).ToArray();
                    _pending.RemoveRange(0, frameLength);
                    DefragmentedDataReceiver(frame);
                }
            }
        }
    }
}
