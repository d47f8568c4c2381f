/*
 * A short dealer terminal driving the interpreter against a running DAP: it signs in (213) with
 * the login id, member number and password given, prints every message it receives and sends one
 * order (301). After the order's reply it goes on printing until a line is read from standard
 * input (at once when there is none), signs out (214) and stops on the 814. A refused sign-in,
 * FATL or FAIL~DAPP ends it with status 1.
 *   mono GALVILOR.CALL.Terminal.exe <login id> <member number> <password>
 * The admin form runs the admin calls in the order given through the interpreter's light
 * constructor, beside any signed-in terminal, and prints each result:
 *   mono GALVILOR.CALL.Terminal.exe admin <login|count|expiry|logoff>...
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GALVILOR.COMMON.Configuration;
using GALVILOR.MESSAGES;

namespace GALVILOR.CALL.MessageInterpreter.Example
{
    internal static class Terminal
    {
        private static ConfigApplication _app;
        private static string _userNumber = "0";
        private static int _correlation = 100;

        private static int Main(string[] args)
        {
            ConfigManager config = ConfigManager.GetInstance(ConfigConstants.APPLICATIONS.NDSCALL_DEALER);
            _app = (ConfigApplication)config.GetConfig(ConfigConstants.CLI_APPDATA);
            if (args[0] == "admin")
            {
                return Admin(new InteractiveInterpreter(config), args.Skip(1).ToArray());
            }
            string member = args[1];
            InteractiveInterpreter interpreter = InteractiveInterpreter.GetInstance(config, "Dealer");
            interpreter.Send(Message(213, args[0] + "~" + member + "~" + args[2] + "~", member));
            Task<string> signOut = null;
            while (true)
            {
                if (signOut != null && signOut.IsCompleted)
                {
                    interpreter.Send(Message(214, _userNumber + "~" + member + "~", member));
                    signOut = null;
                }
                CallMessage message = null;
                bool dataExists = false;
                interpreter.CheckForRecievedMessages(ref message, ref dataExists);
                if (!dataExists)
                {
                    Thread.Sleep(100);
                    continue;
                }
                int number = MessageHelper.GetMessageNumberfromHostMessage(message.Header);
                Console.WriteLine(message.Header.Substring(7, 7) + " " + message.Message);
                string[] fields = message.Message.Split('~');
                if (number == 813 && fields[fields.Length - 2] == "0")
                {
                    _userNumber = fields[1];
                    interpreter.Send(Message(301, "BUY~1000~99.50~", member));
                }
                else if (number == 901)
                {
                    signOut = Task.Run(() => Console.ReadLine());
                }
                else if (number == 814)
                {
                    interpreter.Dispose();
                    return 0;
                }
                else if (number == 813 || message.Message.StartsWith("FATL~") || message.Message.StartsWith("FAIL~DAPP"))
                {
                    interpreter.Dispose();
                    return 1;
                }
            }
        }

        private static int Admin(InteractiveInterpreter admin, string[] ops)
        {
            foreach (string op in ops)
            {
                switch (op)
                {
                    case "login":
                        Console.WriteLine("LoginDAP: " + admin.LoginDAP());
                        break;
                    case "count":
                        Console.WriteLine("Users signed in at the DAP: " + admin.GetUsersLoggedIn());
                        break;
                    case "expiry":
                        Console.WriteLine("Certificate expiry: " + admin.GetCertificateExpiryDetails());
                        break;
                    case "logoff":
                        Console.WriteLine("LogOffDAP: " + admin.LogOffDAP());
                        break;
                    default:
                        Console.WriteLine("Ops: login | count | expiry | logoff");
                        return 1;
                }
            }
            return 0;
        }

        private static CallMessage Message(int number, string body, string member)
        {
            HeaderCALL header = new HeaderCALL
            {
                SystemIndicator = _app.SYSTEMINDICATOR[0],
                EnvironmentIndicator = _app.ENVIRONMENT + _app.INSTANCE,
                MessageLength = body.Length.ToString(),
                MessageNumber = number.ToString(),
                LuddNumber = _app.LUDDNUMBER,
                CorrelationId = (++_correlation).ToString(),
                MemberNumber = member,
                UserNumber = _userNumber
            };
            return new CallMessage { Header = header.GetHeaderForDAPLogin(), Message = body };
        }
    }
}
