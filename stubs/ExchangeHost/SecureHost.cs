/*
 * The host's side of the secure connection of an untrusted DAP (trust flag N). Not written yet:
 * no handshake message is taken, and bodies travel in clear.
 */
using GALVILOR.MESSAGES;

namespace ExchangeHost
{
    public partial class ExchangeHost
    {
        private bool OnSecure(int number, CallMessage message)
        {
            return false;
        }

        private string Decrypted(CallMessage message)
        {
            return message.Message;
        }

        private string Encrypted(CallMessage request, string body)
        {
            return body;
        }
    }
}
