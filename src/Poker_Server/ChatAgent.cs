/*
 * Relays chat among connected agents: the first payload a connection sends becomes its nickname,
 * and each later payload is shown locally with that nickname prefixed and sent to every other
 * active agent in the shared list. Payloads are decoded and re-encoded as UTF-16 through
 * Encoding.Unicode.
 */
using System.Windows.Controls;
using System.Text;
using System.Net.Sockets;
namespace Poker_Server
{
    class ChatAgent<T> : MyTcp.Agent<T> where T : MyTcp.IShowable
    {
        public enum ChatStatus { Login, Ready }

        public string _nickname;
        /// <summary>
        /// Login means no nickname is set yet; the first processed payload moves the agent to
        /// Ready.
        /// </summary>
        public ChatStatus _status = ChatStatus.Login;

        public ChatAgent() : base() { }

        public ChatAgent(T w) : base(w) { }

        public override void ProcessMain(int iRx)
        {
            if (_responseBuffer != null)
                System.Array.Clear(_responseBuffer, 0, _responseBuffer.Length);
            if (_status == ChatStatus.Login) // 닉네임 결정
            {
                _nickname = Encoding.Unicode.GetString(_dataBuffer, 0, iRx);
                ShowMessage(_nickname);
                _status = ChatStatus.Ready;
            }
            else // 채팅창 메세지
            {
                string sRxMsg = Encoding.Unicode.GetString(_dataBuffer, 0, iRx);
                // For example, nickname "ace" and received text "hi" give "ace : hi".
                string sSendMsg = _nickname + " : " + sRxMsg;
                ShowMessage(sSendMsg);

                foreach (ChatAgent<T> k in _listRef)
                {
                    // The sender is skipped because the server already shows the message and the
                    // sender has its own copy; agents that left are skipped too.
                    if (k.AgentID != AgentID && k._active)
                        k.Send(Encoding.Unicode.GetBytes(sSendMsg));
                }
            }
            System.Array.Clear(_dataBuffer, 0, _dataBuffer.Length);
        }

        public override void HandleDisconnection(SocketException se)
        {
        }
    }
}
