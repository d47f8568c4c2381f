/*
 * Holds one client's user id, interactive callback channel and login status; the callback and
 * status are exposed as properties, and only the status can change after construction.
 */
namespace GALVILOR.DAP
{
    internal class DAPClient
    {
        private int _userId;
        private IClientCallback _clientCallback;
        private DAPLoginStatus _currLoginStatus;

        public IClientCallback ClientCallback
        {
            get { return _clientCallback; }
        }

        internal DAPLoginStatus CurrLoginStatus
        {
            get { return _currLoginStatus; }
            set { _currLoginStatus = value; }
        }

        public DAPClient(int userId, IClientCallback clientCallback, DAPLoginStatus currLoginStatus)
        {
            _userId = userId;
            _clientCallback = clientCallback;
            _currLoginStatus = currLoginStatus;
        }
    }
}
