/*
 * Stand-in for the exchange host ("H.E"), a server that commands trading and is not rebuilt. It
 * lets the DAP's code run against the two framed TCP channels of Config_CALLDAP.cnf and computes
 * every answer from what it receives:
 *  - 211 SGNN: 811 (trust flag, today's business date, reminder days, exception 0), then the
 *    message types of the MessageTypes setting in message-100 parts; 211 SGNF: 811 SGNF;
 *  - a terminal request N: reply N+600 with the request's correlation id, member and user and
 *    status 0 as the body's second-last field (813/827 body: sign-in id~user number~0~), and,
 *    for a sign-in (213/215/227) whose login id (first field) is not in Dealers or whose
 *    password (third field) is not the listed one, status 1 instead (sign-in id~0~1~); and,
 *    for requests other than sign-in and sign-off, broadcast 0701 "N~first field~" for the
 *    request's member;
 *  - 8888 on both channels every HeartbeatMilliseconds once the DAP has signed in;
 *  - with TrustFlag N, the certificate handshake and the encrypted bodies of SecureHost.cs.
 * Typed commands (or Command()) send host events: "161 <user> [reason]", "997 1011 <user>",
 * "997 1001", "811" (SGNF), "send <number> <type> <member> <user> <body>" (interactive),
 * "bcast <body>" (broadcast to all members) and "drop" (closes both channels).
 * Every message received is printed, and kept in Received.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using GALVILOR.MESSAGES;

namespace ExchangeHost
{
    public class HostSettings
    {
        public int InteractivePort = 18511;
        public int BroadcastPort = 18512;
        public char TrustFlag = 'Y';
        public int ReminderDays = 30;
        public string MessageTypes = "213:10:N,214:10:N,215:10:N,227:10:N,301:10:Y,302:10:Y";
        public int HeartbeatMilliseconds = 10000;
        public string HostCertificate = "certs/host.pfx";
        public string HostCertificatePassword = "galvilor";
        public string DapCertificate = "certs/dap.cer";
        public string Dealers = "DEALER1:secret,DEALER2:secret";

        public static HostSettings FromAppSettings()
        {
            var settings = ConfigurationManager.AppSettings;
            return new HostSettings
            {
                InteractivePort = int.Parse(settings["InteractivePort"]),
                BroadcastPort = int.Parse(settings["BroadcastPort"]),
                TrustFlag = settings["TrustFlag"][0],
                ReminderDays = int.Parse(settings["ReminderDays"]),
                MessageTypes = settings["MessageTypes"],
                HeartbeatMilliseconds = int.Parse(settings["HeartbeatMilliseconds"]),
                HostCertificate = settings["HostCertificate"],
                HostCertificatePassword = settings["HostCertificatePassword"],
                DapCertificate = settings["DapCertificate"],
                Dealers = settings["Dealers"]
            };
        }
    }

    public partial class ExchangeHost
    {
        private readonly HostSettings _settings;
        private readonly TcpListener _interactiveListener;
        private readonly TcpListener _broadcastListener;
        private readonly List<Channel> _broadcastChannels = new List<Channel>();
        private Channel _interactive;
        private Timer _heartbeat;
        private string _loginHeader;
        private int _nextUserNumber = 1001;
        private readonly Dictionary<string, string> _memberOfUser = new Dictionary<string, string>();

        public readonly List<CallMessage> Received = new List<CallMessage>();
        public event Action<string> Logged;

        public ExchangeHost(HostSettings settings)
        {
            _settings = settings;
            _interactiveListener = new TcpListener(IPAddress.Loopback, settings.InteractivePort);
            _broadcastListener = new TcpListener(IPAddress.Loopback, settings.BroadcastPort);
        }

        public static void Main(string[] args)
        {
            ExchangeHost host = new ExchangeHost(HostSettings.FromAppSettings());
            host.Logged += Console.WriteLine;
            host.Start();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                host.Command(line);
            }
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            _interactiveListener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            _broadcastListener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            _interactiveListener.Start();
            _broadcastListener.Start();
            Accept(_interactiveListener, socket => (_interactive = new Channel(socket, OnInteractive)).Start());
            Accept(_broadcastListener, socket => { Channel channel = new Channel(socket, frame => { }); channel.Start(); lock (_broadcastChannels) _broadcastChannels.Add(channel); });
            _heartbeat = new Timer(_ => SendHeartbeats(), null, _settings.HeartbeatMilliseconds, _settings.HeartbeatMilliseconds);
            Log("Exchange host stand-in listening on 127.0.0.1:" + _settings.InteractivePort + " (interactive) and 127.0.0.1:" + _settings.BroadcastPort + " (broadcast), trust flag " + _settings.TrustFlag);
        }

        public void Stop()
        {
            _heartbeat.Dispose();
            _interactiveListener.Stop();
            _broadcastListener.Stop();
            Drop();
        }

        /// <summary>
        /// Runs one typed command; see the top of this file.
        /// </summary>
        public void Command(string line)
        {
            string[] words = line.Trim().Split(' ');
            switch (words[0])
            {
                case "161":
                    SendToUser(161, words[1], words[1] + "~" + MemberOf(words[1]) + "~" + (words.Length > 2 ? words[2] : "LOGF") + "~");
                    break;
                case "997":
                    string user = words.Length > 2 ? words[2] : "0";
                    SendToUser(997, user, user + "~ERRR~" + words[1] + "~");
                    break;
                case "811":
                    SendInteractive(HostHeader(811, "0", "0", "RESP"), "SGNF~" + Field(_loginHeader, 14, 5) + "~0~");
                    break;
                case "send":
                    SendInteractive(HostHeader(int.Parse(words[1]), words[3], words[4], words[2]), words[5]);
                    break;
                case "bcast":
                    Broadcast(HostHeader(701, "0", "0", "BCST"), string.Join(" ", words.Skip(1)));
                    break;
                case "drop":
                    Drop();
                    break;
                default:
                    Log("Commands: 161 <user> [reason] | 997 1011 <user> | 997 1001 | 811 | send <number> <type> <member> <user> <body> | bcast <body> | drop");
                    break;
            }
        }

        private void OnInteractive(byte[] frame)
        {
            CallMessage message = MessageHelper.GetMessageStructurefromTcpMessage(frame);
            int number = MessageHelper.GetMessageNumberfromHostMessage(message.Header);
            if (number == 8888)
            {
                return;
            }
            lock (Received)
            {
                Received.Add(message);
            }
            Log("RECV " + number + " " + message.Header.TrimEnd() + " | " + message.Message);
            string[] fields = message.Message.Split('~');
            if (number == 211)
            {
                _loginHeader = message.Header;
                if (fields[0] == "SGNN")
                {
                    SendInteractive(Reply(message.Header, 811), "SGNN~" + fields[1] + "~" + _settings.TrustFlag + "~" + DateTime.Today.ToString("yyyyMMdd") + "~" + _settings.ReminderDays + "~0~");
                    SendMessageTypes(message.Header);
                }
                else
                {
                    SendInteractive(Reply(message.Header, 811), "SGNF~" + fields[1] + "~0~");
                }
                return;
            }
            if (OnSecure(number, message))
            {
                return;
            }
            AnswerRequest(number, message, fields);
        }

        private void AnswerRequest(int number, CallMessage message, string[] fields)
        {
            string member = Field(message.Header, 48, 8);
            string user = Field(message.Header, 64, 8);
            string body = Decrypted(message);
            fields = body.Split('~');
            string reply = fields[0] + "~0~";
            if ((number == 213 || number == 215 || number == 227) && !IsDealer(fields))
            {
                reply = fields[0] + "~0~1~";
            }
            else if (number == 213 || number == 227)
            {
                int requested;
                int.TryParse(user, out requested);
                string assigned = requested > 0 ? requested.ToString() : Interlocked.Increment(ref _nextUserNumber).ToString();
                lock (_memberOfUser)
                {
                    _memberOfUser[assigned] = member;
                }
                reply = fields[0] + "~" + assigned + "~0~";
            }
            string header = HostHeader(number + 600, member, user, "RESP", Field(message.Header, 38, 10));
            reply = Encrypted(message, ref header, reply);
            SendInteractive(header, reply);
            if (number != 213 && number != 214 && number != 215 && number != 227)
            {
                Broadcast(HostHeader(701, member, "0", "BCST"), number + "~" + fields[0] + "~");
            }
        }

        /// <summary>
        /// Whether the sign-in's login id is listed in Dealers with the password it carries.
        /// </summary>
        private bool IsDealer(string[] fields)
        {
            return _settings.Dealers.Split(',').Select(d => d.Split(':')).Any(d => d[0] == fields[0] && fields.Length > 2 && d[1] == fields[2]);
        }

        private void SendMessageTypes(string requestHeader)
        {
            string[] types = _settings.MessageTypes.Split(',');
            for (int part = 0; part * 2 < types.Length; part++)
            {
                string body = (part + 1).ToString();
                foreach (string type in types.Skip(part * 2).Take(2))
                {
                    string[] values = type.Split(':');
                    body += "~" + requestHeader[0] + "~" + values[0] + "~" + values[1] + "~" + values[2];
                }
                body += "~" + ((part + 1) * 2 >= types.Length ? "Y" : "N");
                SendInteractive(Reply(requestHeader, 100), body);
            }
            _loggedIn = true;
        }

        private bool _loggedIn;

        private void SendHeartbeats()
        {
            if (!_loggedIn || _loginHeader == null)
            {
                return;
            }
            SendInteractive(HostHeader(8888, "0", "0", "HTBT"), "");
            Broadcast(HostHeader(8888, "0", "0", "HTBT"), "");
        }

        private void SendToUser(int number, string user, string body)
        {
            SendInteractive(HostHeader(number, MemberOf(user), user, "RESP"), body);
        }

        private string MemberOf(string user)
        {
            lock (_memberOfUser)
            {
                return _memberOfUser.ContainsKey(user) ? _memberOfUser[user] : "0";
            }
        }

        private void SendInteractive(string header, string body)
        {
            Channel channel = _interactive;
            if (channel != null)
            {
                channel.Send(Frame(header, body));
                Log("SENT " + MessageHelper.GetMessageNumberfromHostMessage(header) + " | " + body);
            }
        }

        private void Broadcast(string header, string body)
        {
            lock (_broadcastChannels)
            {
                _broadcastChannels.RemoveAll(c => !c.Send(Frame(header, body)));
            }
        }

        private void Drop()
        {
            Interlocked.Exchange(ref _interactive, null)?.Close();
            lock (_broadcastChannels)
            {
                _broadcastChannels.ForEach(c => c.Close());
                _broadcastChannels.Clear();
            }
        }

        /// <summary>
        /// The request's header with another message number, the host's timestamp and flag 'N'.
        /// </summary>
        private static string Reply(string requestHeader, int number)
        {
            return Set(Set(Set(requestHeader, 10, number.ToString().PadLeft(4, '0')), 7, "N"), 96, DateTime.Now.ToString("yyyyMMddHHmmss").PadRight(32));
        }

        /// <summary>
        /// A header of the DAP's login with the given number, member, user, message type and
        /// correlation id.
        /// </summary>
        private string HostHeader(int number, string member, string user, string type, string correlationId = "0")
        {
            string header = Reply(_loginHeader, number);
            header = Set(header, 34, type);
            header = Set(header, 38, correlationId.PadLeft(10, '0'));
            header = Set(header, 48, member.PadLeft(8, '0'));
            return Set(header, 64, user.PadLeft(8, '0'));
        }

        private static string Frame(string header, string body)
        {
            header = Set(header, 3, body.Length.ToString().PadLeft(4, '0'));
            return (header.Length + body.Length + 4).ToString().PadLeft(4, '0') + header + body;
        }

        private static string Set(string header, int start, string value)
        {
            return header.Substring(0, start) + value + header.Substring(start + value.Length);
        }

        private static string Field(string header, int start, int length)
        {
            return header.Substring(start, length).Trim();
        }

        private void Log(string line)
        {
            Logged?.Invoke(DateTime.Now.ToString("HH:mm:ss.fff") + " " + line);
        }

        private static void Accept(TcpListener listener, Action<Socket> accepted)
        {
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        accepted(listener.AcceptSocket());
                    }
                }
                catch (Exception)
                {
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// One accepted connection: whole frames are read through the message layer's
        /// DefragmentManager once Start is called, and sent under a lock.
        /// </summary>
        private class Channel
        {
            private readonly Socket _socket;
            private readonly Action<byte[]> _onFrame;

            public Channel(Socket socket, Action<byte[]> onFrame)
            {
                _socket = socket;
                _onFrame = onFrame;
            }

            public void Start()
            {
                MessageHelper.DefragmentManager frames = new MessageHelper.DefragmentManager();
                frames.DefragmentedDataReceiver = data => { if (data.Length > 0) _onFrame(data); };
                new Thread(() =>
                {
                    byte[] buffer = new byte[8192];
                    try
                    {
                        int read;
                        while ((read = _socket.Receive(buffer)) > 0)
                        {
                            frames.GetMessages(buffer.Take(read).ToArray());
                        }
                    }
                    catch (Exception)
                    {
                    }
                }) { IsBackground = true }.Start();
            }

            public bool Send(string frame)
            {
                try
                {
                    lock (_socket)
                    {
                        _socket.Send(Encoding.ASCII.GetBytes(frame));
                    }
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }

            public void Close()
            {
                try
                {
                    _socket.Shutdown(SocketShutdown.Both);
                }
                catch (Exception)
                {
                }
                _socket.Close();
            }
        }
    }
}
