/*
 * Accepts TCP connections on one address and port, gives each an agent of the chosen type, and
 * feeds that agent's received byte counts to its Process method. The constructor only stores
 * settings; StartServer runs WaitForConnection on a separate thread, which binds, listens and
 * starts an asynchronous accept. Each accept callback builds and registers an agent, starts its
 * receive loop through WaitForData and arms the next accept. Each receive callback hands the count
 * to the agent and arms the next receive while the agent stays active. Inactive agents leave
 * agentList only when a later connection arrives.
 */
using System;
using System.Threading;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Collections.Generic;
using System.Linq;
namespace MyTcp
{
    /// <summary>
    /// MyTcpServer is the main class to build a TCP/IP server
    /// It consists of waiting for connections thread and
    /// worker thread to process the message from clients
    /// </summary>

    public class MyTcpServer<T, AgentType> where T : IShowable
        where AgentType : Agent<T>, new()
    {
        int port = 0;

        private Socket mainSocket;
        public System.AsyncCallback pfnWorkerCallBack;
        private Thread worker;
        int _numAgent = 0;
        IPAddress localAddr;
        T _refT;
        public List< Agent<T> > agentList = new List< Agent<T> >();
        public MyTcpServer(int p, IPAddress ip, T r)
        {
            port = p;
            localAddr = ip;
            worker = new Thread(WaitForConnection);
            _refT = r;
        }
        public void StartServer()
        {
            worker.Start();
        }
        /// <summary>
        /// Runs on the worker thread; a bind or listen failure is shown in the log, as that server
        /// then accepts nothing.
        /// </summary>
        public void WaitForConnection()
        {
            try
            {
                mainSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                IPEndPoint ipLocal = new IPEndPoint(localAddr, port);
                mainSocket.Bind(ipLocal);
                // Up to 100 connections may wait in the queue before they are accepted.
                mainSocket.Listen(100);
                mainSocket.BeginAccept(new AsyncCallback(OnClientConnect), null);
            }
            catch(SocketException se)
            {
                _refT.ShowMessage("The server on port " + port + " cannot listen: " + se.Message);
            }
        }
        public void OnClientConnect(IAsyncResult asyn)
        {
            CleanInactive();
            try
            {

                Agent<T> agent = new AgentType();
                // The agent keeps a reference to this agentList object, so it can see every agent
                // this server registers.
                agent.InitAgent(_refT, ref agentList);
                agent.AgentSocket = mainSocket.EndAccept(asyn);
                
                WaitForData(agent);
                // IDs run 1, 2, 3 in accept order and are never reused: the third connection gets
                // ID 3 even if the first has already been removed.
                _numAgent++;
                agent.AgentID = _numAgent;
                agentList.Add(agent);
                // Re-arms accept; a connection that fails during accept re-arms it in the catch
                // below, so the next ones are still accepted.
                mainSocket.BeginAccept(new AsyncCallback(OnClientConnect), null);
            }
            catch (ObjectDisposedException)
            {
                // The listening socket was closed, so accept is not armed again and the server
                // takes no more connections.
                System.Diagnostics.Debugger.Log(0, "1", "\n OnClientConnection: Socket has been closed\n");
            }
            catch (SocketException)
            {
                mainSocket.BeginAccept(new AsyncCallback(OnClientConnect), null);
            }
        }
        public void WaitForData(Agent<T> agent)
        {
            try
            {
                // One callback delegate is shared by every agent's receives; each agent travels as
                // the async state instead.
                if (pfnWorkerCallBack == null)
                {
                    pfnWorkerCallBack = new AsyncCallback(OnDataReceived);
                }
                // An agent already marked inactive gets no further receive.
                if(agent._active)
                    agent.AgentSocket.BeginReceive(agent._dataBuffer, 0, agent._dataBuffer.Length, SocketFlags.None, pfnWorkerCallBack, agent);
            }
            catch(SocketException se)
            {
                agent._active = false;
                agent.HandleDisconnection(se);
            }
        }
        public void OnDataReceived(IAsyncResult asyn)
        {
            Agent<T> agent = (Agent<T>)asyn.AsyncState;
            try
            {
                int iRx = 0;
                // For an inactive agent, EndReceive is skipped and iRx stays 0, so Process still
                // runs once, and its _waitAck.Set releases any thread blocked in SendWait.
                if(agent._active)
                    iRx = agent.AgentSocket.EndReceive(asyn);
                // A closed connection reads zero bytes: the agent is no longer active.
                if(iRx == 0)
                    agent._active = false;
                agent.Process(iRx);

                if(agent._active)
                {
                    WaitForData(agent);
                }
                else
                {
                    // Only clears the local variable; the agent stays in agentList until
                    // CleanInactive runs on the next accept.
                    agent = null;
                }
            }
            catch (ObjectDisposedException)
            {
                System.Diagnostics.Debugger.Log(0, "1", "\nOnDataReceived: Socket has been closed\n");
            }
            catch (SocketException se)
            {
                // A receive error marks the agent inactive and lets the subclass react; no further
                // receive is started, and Process is not called for this failure.
                agent._active = false;
                agent.HandleDisconnection(se);
            }
        }
        private void CleanInactive()
        {
            // i advances only past kept agents, because RemoveAt shifts the next one into slot i:
            // in [active, inactive, inactive, active], index 1 is checked twice.
            for(int i = 0; i<agentList.Count; )
            {
                if(!agentList[i]._active)
                    agentList.RemoveAt(i);
                else
                    i++;
            }
        }
        
    }
}
