/*
 * Starts two TCP servers on the address read from settings: poker agents on pokerPort and chat
 * agents on chatPort. Each server gets this window as the IShowable that receives its log
 * messages.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Windows.Threading;
using PokerClass;
using MyTcp;
using System.Security.Cryptography;
using System.Windows;

namespace Poker_Server
{
    public partial class Window1 : Window, IShowable
    {
        private int pokerPort = 5208; // Default listening port
        private int chatPort = 32377;
        /// <summary>
        /// Field initializers run before the constructor body, so both servers use this address.
        /// </summary>
        private IPAddress localAddr = IPAddress.Parse(Properties.Settings.Default.ListenAddress);

        public Window1()
        {
            InitializeComponent();

            // Main Poker Server
            MyTcpServer<Window1, PokerAgent<Window1> > pokerServer = new MyTcpServer<Window1, PokerAgent<Window1> >(pokerPort, localAddr, this);
            pokerServer.StartServer();

            // Chatting serever
            MyTcpServer<Window1, ChatAgent<Window1> > chatServer = new MyTcpServer<Window1, ChatAgent<Window1> >(chatPort, localAddr, this);
            chatServer.StartServer();
        }

        private void buttonStart_Click(object sender, RoutedEventArgs e)
        {

        }
        public delegate void StringDelegate(string s);
        public void ShowMessage(string s)
        {
            StringDelegate d = new StringDelegate(Show);
            // Socket callbacks call this from worker threads; Dispatcher.Invoke runs Show on the
            // UI thread and blocks the caller until the text is appended.
            this.Dispatcher.Invoke(d, new Object[] { s });
        }
        public AsyncCallback pfnWorkerCallBack;
        public void Show(string s)
        {
            richTextBox1.AppendText(s);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

        }
    }

}
