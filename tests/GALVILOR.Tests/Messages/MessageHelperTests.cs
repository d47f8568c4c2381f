/*
 * Checks MessageHelper's framing, defragmenting and header helpers using frames that the code
 * under test builds itself. Frame produces a TCP frame: a four-digit total length, a 128-character
 * header from HeaderCALL and the body, so the length is 132 plus the body length. Defragment feeds
 * chunks in order to one DefragmentManager and collects every frame it hands to
 * DefragmentedDataReceiver, letting the tests check how chunk boundaries map to delivered frames.
 */
using System;
using System.Collections.Generic;
using System.Text;
using GALVILOR.MESSAGES;
using Xunit;

namespace GALVILOR.Tests.Messages
{
    public class MessageHelperTests
    {
        private static byte[] Frame(string body, string number)
        {
            // MessageLength carries only the body length, as a decimal string.
            HeaderCALL header = new HeaderCALL { MessageNumber = number, MessageLength = body.Length.ToString() };
            return MessageHelper.ConvertMessagetoTcpMessage(new CallMessage
            {
                Length = (132 + body.Length).ToString().PadLeft(4, '0'),
                Header = header.GetHeaderForDAPLogin(),
                Message = body
            });
        }

        private static List<byte[]> Defragment(params byte[][] chunks)
        {
            List<byte[]> frames = new List<byte[]>();
            // One manager serves all chunks, since rebuilding a frame split across calls depends
            // on it keeping partial data between GetMessages calls.
            MessageHelper.DefragmentManager manager = new MessageHelper.DefragmentManager { DefragmentedDataReceiver = frames.Add };
            foreach (byte[] chunk in chunks)
            {
                manager.GetMessages(chunk);
            }
            return frames;
        }

        private static byte[] Part(byte[] data, int start, int length)
        {
            byte[] part = new byte[length];
            Array.Copy(data, start, part, 0, length);
            return part;
        }

        [Fact]
        public void FrameSplitInThreeIsRebuiltWhole()
        {
            byte[] frame = Frame("ORDER~1~", "0301");

            // The cuts fall inside the 4-digit length prefix (2 bytes), inside the header (the
            // next 100) and at the rest.
            List<byte[]> frames = Defragment(Part(frame, 0, 2), Part(frame, 2, 100), Part(frame, 102, frame.Length - 102));

            Assert.Single(frames);
            Assert.Equal(frame, frames[0]);
        }

        [Fact]
        public void TwoFramesInOneChunkArriveApartAndAnEmptyChunkIsPassedOn()
        {
            byte[] first = Frame("A~", "0301");
            byte[] second = Frame("BB~", "0302");
            byte[] joined = new byte[first.Length + second.Length];
            first.CopyTo(joined, 0);
            second.CopyTo(joined, first.Length);

            // Two whole frames come in one chunk, then the first 10 bytes of a frame, then an
            // empty chunk; the test expects the partial chunk to yield nothing and the empty chunk
            // to come through as an empty frame.
            List<byte[]> frames = Defragment(joined, Part(first, 0, 10), new byte[0]);

            Assert.Equal(3, frames.Count);
            Assert.Equal(first, frames[0]);
            Assert.Equal(second, frames[1]);
            Assert.Empty(frames[2]);
        }

        [Fact]
        public void HeaderFieldsRoundTrip()
        {
            HeaderCALL header = new HeaderCALL
            {
                SystemIndicator = 'C', EnvironmentIndicator = "T1", MessageLength = "12", MessageEncryptionFlag = 'Y',
                MessageCode = "10", MessageNumber = "213", LuddNumber = "12345", IP = "127.0.0.1", MessageType = "RESP",
                CorrelationId = "5500", MemberNumber = "54321", GroupCode = "7", UserNumber = "123456",
                Timestamp = "20261218093005"
            };

            // The header is fixed-width: the asserts below place the system indicator at 0, the
            // length padded to four digits at 3, the code at 8, the number at 14, the IP
            // right-padded to 15 at 19, the type at 34, member and group numbers as 8 digits at 48
            // and 56, and the timestamp from 96.
            string text = header.GetHeaderForDAPLogin();
            byte[] bytes = MessageHelper.ConvertMessagetoBytes(new CallMessage { Header = text, Message = "U1~54321~0~" });
            CallMessage back = MessageHelper.GetMessageFromBytes(bytes);

            Assert.Equal(128, text.Length);
            Assert.Equal(213, MessageHelper.GetMessageNumberfromHostMessage(bytes));
            // "5500" is read back padded to ten digits, whereas the user number below is read back
            // as an int.
            Assert.Equal("0000005500", MessageHelper.GetCorelationIdFromHeader(bytes));
            Assert.Equal(123456, MessageHelper.GetUserNumberFromHeader(bytes));
            Assert.Equal("T1", MessageHelper.GetEnvironmentFromHeader(back.Header));
            Assert.Equal('Y', MessageHelper.GetEncryptionFlagfromMessage(bytes));
            Assert.Equal("C", text.Substring(0, 1));
            Assert.Equal("0012", text.Substring(3, 4));
            Assert.Equal("10", text.Substring(8, 2));
            Assert.Equal("12345", text.Substring(14, 5));
            Assert.Equal("127.0.0.1", text.Substring(19, 15).Trim());
            Assert.Equal("RESP", text.Substring(34, 4));
            Assert.Equal("00054321", text.Substring(48, 8));
            Assert.Equal("00000007", text.Substring(56, 8));
            Assert.StartsWith("20261218093005", text.Substring(96));
            Assert.Equal("U1~54321~0~", back.Message);
        }

        [Fact]
        public void UserIndicatorIsStampedIntoACopy()
        {
            byte[] message = Encoding.ASCII.GetBytes(new HeaderCALL { UserNumber = "1" }.GetHeaderForDAPLogin() + "BODY~");

            // Stamps the user number into a new array; the asserts after it show the original left
            // at 1 and the body unchanged.
            byte[] stamped = MessageHelper.ChangeUserIndicator(message, "123456");

            Assert.Equal(123456, MessageHelper.GetUserNumberFromHeader(stamped));
            Assert.Equal(1, MessageHelper.GetUserNumberFromHeader(message));
            Assert.Equal("BODY~", MessageHelper.GetMessageFromBytes(stamped).Message);
        }

        [Fact]
        public void TcpFrameConvertsToItsPartsAndBack()
        {
            // "X~" is 2 characters, so the length field reads 132 + 2 = "0134".
            byte[] frame = Frame("X~", "0811");

            CallMessage message = MessageHelper.GetMessageStructurefromTcpMessage(frame);

            Assert.Equal("0134", message.Length);
            Assert.Equal(811, MessageHelper.GetMessageNumberfromHostMessage(message.Header));
            Assert.Equal(frame, MessageHelper.ConvertMessagetoTcpMessage(message));
            // Stripping the length prefix from the TCP frame must give the same bytes as
            // converting the parsed message without one.
            Assert.Equal(MessageHelper.ConvertMessagetoBytes(message), MessageHelper.ConvertTcpMessagetoNormalMessage(frame));
        }

        [Fact]
        public void HeartbeatIsAWholeHeaderOnlyFrame()
        {
            byte[] beat = new MessageHelper.Heartbeat().GetHeartbeat();

            // 132 bytes is the 4-digit length plus the 128-character header, with no body at all.
            Assert.Equal(132, beat.Length);
            Assert.Equal(8888, MessageHelper.GetMessageNumberfromHostMessage(MessageHelper.GetMessageStructurefromTcpMessage(beat).Header));
        }

        /// <summary>
        /// Fields are separated by "~"; the exception row has only three fields, so its trust flag
        /// stays '\0' and its date and reminder count are not checked.
        /// </summary>
        [Theory]
        [InlineData("SGNN~12345~Y~20261218~30~0~", 0, 'Y')]
        [InlineData("SGNN~12345~N~20261218~30~0~", 0, 'N')]
        [InlineData("SGNN~12345~2015~", 2015, '\0')]
        public void LuddLoginResponseIsParsed(string body, int exception, char trust)
        {
            LuddLoginResponse response = new LuddLoginResponse().GetLoginResponse(body);

            Assert.Equal("SGNN", response.ActivityIndicator);
            Assert.Equal(exception, response.ExceptionNumber);
            Assert.Equal(trust, response.LuddTrustFlag);
            if (exception == 0)
            {
                Assert.Equal(new DateTime(2026, 12, 18), response.BusinessDate);
                Assert.Equal(30, response.CertificateExpiryReminderCount);
            }
        }
    }
}
