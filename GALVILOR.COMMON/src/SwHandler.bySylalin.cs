/*
 * Declares an exception that carries only a text message, and a mutable object that pairs a
 * channel-fault flag with a message number.
 */
using System;
using System.CodeDom;
using System.Collections.Concurrent;
using System.Data.Odbc;
using System.IO.IsolatedStorage;
using System.Net.WebSockets;
using System.Security.Principal;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceProcess;
using System.Timers;
using Microsoft.Win32;

namespace GALVILOR.COMMON {
    /// <summary>
    /// Adds nothing to Exception beyond passing the message to the base constructor.
    /// </summary>
    public class RequestClosedExceptions : Exception {
        public RequestClosedExceptions (String message) : base(message) {

        }
    }

    public class CChannelFaultedMessage {
        /// <summary>
        /// Stays zero until MessageNo is set, because neither constructor assigns it.
        /// </summary>
        int _messageNo = 0;
        public CChannelFaultedMessage () {

        }
        /// <summary>
        /// With the parameterless constructor, IsChannelfaulted keeps its default of false.
        /// </summary>
        public CChannelFaultedMessage (bool _channelStat) {
            IsChannelfaulted = _channelStat;
        }
        public int MessageNo {
            get {
                return _messageNo;
            }
            set {
                _messageNo = value;
            }
        }
        public Boolean IsChannelfaulted {
            get;
            set;
        }
    }
}
