using System;
using System.Threading;
using System.Net;
using System.Net.Sockets;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using System.Windows;
using System.Diagnostics;
namespace MyTcp
{
    /// <summary>
    /// Base for one client connection; a subclass overrides ProcessMain and HandleDisconnection,
    /// and T receives log text through ShowMessage.
    /// </summary>
    public class Agent<T> where T : IShowable
    {
        public enum RequestStatus
        {
            WaitForLoginSignal = 1, // When a new connection is established
            WaitForAccountPassword = 2, // For login
            ListenForRequest = 3, // Idle status, no operations
            WaitForRegistration = 4, // Registration
            ListenAddFriend, // Idle, wait for other instruction
            WaitForStatusChangeSignal, // Change online/offline status
            WaitForAddFriendSignal, // Received add friends signal
            NotifyNewFriend, // Notice a agent my status has been changed
        }
        private Socket _socket;
        public byte[] _responseBuffer;
        public byte[] _dataBuffer = new byte[1024];
        private RequestStatus _status;
        public Socket AgentSocket
        {
            get { return _socket; }
            set { _socket = value; }
        }
        public Agent()
        {
            _socket = null;
            _status = RequestStatus.WaitForLoginSignal;
            _windowRef = default(T);
            _active = true;
        }
        public Agent(T w)
        {
            _socket = null;
            _status = RequestStatus.WaitForLoginSignal;
            _windowRef = w;
            _active = true;
        }
        public void InitAgent(T w, ref List<Agent<T> > l)
        {
            _windowRef = w;
            _listRef = l;
        }
        /// <summary>
        /// The socket send runs before the null check, so calling this with no buffer set fails
        /// before the check is reached; the public overloads always set it first.
        /// </summary>
        protected void Send()
        {
            AgentSocket.Send(_responseBuffer);
            if (_responseBuffer != null)
                Array.Clear(_responseBuffer, 0, _responseBuffer.Length);
        }
        /// <summary>
        /// Sends, then blocks the calling thread until Process has handled the next received data
        /// and set _waitAck. _waitAck is reset before the send, under the lock that Process holds,
        /// so a reply that arrives at once still releases the wait. A client that has left sends no
        /// reply: its agent handles an empty one at once, as Process does when the connection closes.
        /// </summary>
        public void SendWait(byte[] bytes)
        {
            lock (this)
            {
                if (!_active)
                {
                    ProcessMain(0);
                    return;
                }
                if (_responseBuffer != null)
                    Array.Clear(_responseBuffer, 0, _responseBuffer.Length);
                // A fresh array sized to the message each time, so a shorter reply never carries bytes
                // from an earlier one.
                _responseBuffer = new byte[bytes.Length];
                Buffer.BlockCopy(bytes, 0, _responseBuffer, 0, bytes.Length);
                _waitAck.Reset();
                Send();
            }
            Wait();
        }
        public void Send(byte[] bytes)
        {
            if (_responseBuffer != null)
                Array.Clear(_responseBuffer, 0, _responseBuffer.Length);
            _responseBuffer = new byte[bytes.Length];
            Buffer.BlockCopy(bytes, 0, _responseBuffer, 0, bytes.Length);
            Send();
        }
        /// <summary>
        /// WaitOne after SendWait's Reset: returns only after a later Set, so a Set from an earlier
        /// receive does not release this wait.
        /// </summary>
        public void Wait()
        {
            _waitAck.WaitOne();
        }
        public RequestStatus Status
        {
            get { return _status; }
            set { _status = value; }
        }
        /// <summary>
        /// Starts signalled, so nothing blocks on it before the first Wait call.
        /// </summary>
        public ManualResetEvent _waitAck = new ManualResetEvent(true);
        public int _tick = 0;
        public T _windowRef;
        public bool _waiting = false;
        public bool _active;
        public void Inc(object o)
        {
            _tick++;
        }
        public void ShowMessage(string s)
        {
            _windowRef.ShowMessage(s);
        }
        public List<Agent<T> > _listRef;
        public static List<Agent<T> > agentList = new List<Agent<T> >();
        /// <summary>
        /// Picks random ports in 1025..65534 until constructing a listener on one does not throw;
        /// the listener is never started.
        /// </summary>
        private ushort FindVacantPort()
        {
            List<int> usedPort = new List<int>();
            Random portGen = new Random();
            int portNum = -1;
            while (true)
            {
                portNum = portGen.Next(1025, 65535);
                if (!usedPort.Contains(portNum))
                {
                    try
                    {
                        TcpListener test = new TcpListener(IPAddress.Any, portNum);
                    }
                    catch
                    {
                        continue;
                    }
                    usedPort.Add(portNum);
                    return (ushort)portNum;
                }
            }
        }
        private int _id = 0;
        public int AgentID
        {
            get { return _id; }
            set { _id = value; }
        }
        /// <summary>
        /// Returns zero for equal IDs, and otherwise a negative number when this agent's ID is the
        /// lower, so that it orders first.
        /// </summary>
        public int CompareTo(Agent<T> rhs)
        {
            if (AgentID == rhs.AgentID)
                return 0;
            return AgentID - rhs.AgentID;
        }
        public virtual void HandleDisconnection(SocketException se)
        {
        }
        /// <summary>
        /// Signals _waitAck after handling, so a thread blocked in SendWait resumes once any data
        /// or a zero-length read has been handled, and never sends again while it is.
        /// </summary>
        public void Process(int iRx)
        {
            lock (this)
            {
                ProcessMain(iRx);
                _waitAck.Set();
            }
        }
        public virtual void ProcessMain(int iRx)
        {
        }
    }

}
