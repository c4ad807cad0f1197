using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using MyTcp;
using Poker_Server;
using Xunit;

namespace Poker_Server.Tests
{
    /// <summary>
    /// Stands in for Window1: keeps what the agents show.
    /// </summary>
    public class Log : IShowable
    {
        public readonly List<string> Lines = new List<string>();

        public void ShowMessage(string s)
        {
            lock (Lines) Lines.Add(s);
        }

        public bool Has(string s)
        {
            lock (Lines) return Lines.Contains(s);
        }
    }

    public static class Net
    {
        /// <summary>
        /// Starts a server on 127.0.0.1 and a free port, as Window1 starts its two.
        /// </summary>
        public static MyTcpServer<L, A> Serve<L, A>(L log, out int port) where L : IShowable where A : Agent<L>, new()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            MyTcpServer<L, A> server = new MyTcpServer<L, A>(port, IPAddress.Loopback, log);
            server.StartServer();
            return server;
        }

        public static void Until(Func<bool> condition)
        {
            for (int i = 0; i < 500 && !condition(); i++)
                Thread.Sleep(20);
            Assert.True(condition());
        }
    }

    /// <summary>
    /// A client that speaks the wire protocol: little-endian int32 fields, chat text in UTF-16.
    /// </summary>
    public class Client
    {
        public readonly TcpClient Tcp = new TcpClient();
        readonly NetworkStream stream;
        readonly BinaryReader reader;

        public Client(int port)
        {
            for (int i = 0; !Tcp.Connected; i++)
            {
                try { Tcp.Connect(IPAddress.Loopback, port); }
                catch (SocketException) { if (i == 100) throw; Thread.Sleep(20); }
            }
            stream = Tcp.GetStream();
            stream.ReadTimeout = 10000;
            reader = new BinaryReader(stream);
        }

        public void Send(int value) { stream.Write(BitConverter.GetBytes(value)); }

        public void SendByte(byte value) { stream.WriteByte(value); }

        public void SendText(string text) { stream.Write(Encoding.Unicode.GetBytes(text)); }

        /// <summary>
        /// Reads UTF-16 text until it holds the expected string; returns all that was read.
        /// </summary>
        public string ReadUntil(string expected)
        {
            List<byte> got = new List<byte>();
            byte[] buffer = new byte[1024];
            string text = "";
            while (!text.Contains(expected))
            {
                int n = stream.Read(buffer, 0, buffer.Length);
                if (n == 0) throw new IOException("closed after \"" + text + "\"");
                got.AddRange(new ArraySegment<byte>(buffer, 0, n));
                text = Encoding.Unicode.GetString(got.ToArray(), 0, got.Count & ~1);
            }
            return text;
        }

        /// <summary>
        /// Reads one whole poker message, header first, sized by the header and its counts.
        /// </summary>
        public int[] Next()
        {
            List<int> m = new List<int> { reader.ReadInt32() };
            switch ((ServerMessageHeader)m[0])
            {
                case ServerMessageHeader.GET_BET: break;
                case ServerMessageHeader.GAME_STATE:
                case ServerMessageHeader.JACKPOT:
                case ServerMessageHeader.WINNER: Read(m, 1); break;
                case ServerMessageHeader.TURN_RIVER: Read(m, 2); break;
                case ServerMessageHeader.CLIENT_BET: Read(m, 3); break;
                case ServerMessageHeader.PREFLOP_CARDS: Read(m, 4); break;
                case ServerMessageHeader.FLOP_CARDS: Read(m, 6); break;
                case ServerMessageHeader.AVAILABLE_PLACES: Read(m, Read(m, 1)); break;
                case ServerMessageHeader.MONEY_UPDATE: Read(m, 2 * Read(m, 1)); break;
                case ServerMessageHeader.WIN_CARDS: Read(m, 5 * Read(m, 1) + 1); break;
                case ServerMessageHeader.NEWCOMER: Read(m, 2 * Read(m, 1)); Read(m, 2 * Read(m, 1)); break;
                default: throw new InvalidDataException("header " + m[0]);
            }
            return m.ToArray();
        }

        int Read(List<int> m, int count)
        {
            for (int i = 0; i < count; i++)
                m.Add(reader.ReadInt32());
            return m[m.Count - 1];
        }

        /// <summary>
        /// Called with the messages so far before each reply.
        /// </summary>
        public Action<List<int[]>> BeforeReply = got => { };

        /// <summary>
        /// Answers every message at once until GAME_STATE END: GET_BET with the next scripted bet,
        /// or a call of the round's highest bet when the script is spent; anything else with 0.
        /// </summary>
        public List<int[]> Play(params int[] bets)
        {
            Queue<int> script = new Queue<int>(bets);
            List<int[]> got = new List<int[]>();
            int current = 0;
            while (true)
            {
                int[] m = Next();
                got.Add(m);
                ServerMessageHeader h = (ServerMessageHeader)m[0];
                if (h == ServerMessageHeader.GAME_STATE)
                    current = 0;
                if (h == ServerMessageHeader.CLIENT_BET)
                    current = Math.Max(current, m[2]);
                BeforeReply(got);
                Send(h != ServerMessageHeader.GET_BET ? 0 : script.Count > 0 ? script.Dequeue() : current);
                if (h == ServerMessageHeader.GAME_STATE && m[1] == 10)
                    return got;
            }
        }
    }
}
