/*
 * Listens for device clients that want a session and announces each new session to subscribers of
 * SessionStarted. Start finds the local address that faces the network, then runs a TCP listener
 * thread on port 18745 and a UDP thread on port 18746. The UDP thread answers discovery requests
 * with the "address:port" text of the TCP listener. Each accepted TCP connection becomes a
 * TcpIpSessionHandler raised through SessionStarted, while named pipe and shared memory handlers
 * are kept in dictionaries and their own events are forwarded. A shared running flag keeps both
 * loops going until Stop clears it and closes the sockets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.Threading;
using System.Net.Sockets;

namespace Milabex.Devices.Windows
{
    public class UdpSessionInitiator : ISessionInitiator
    {
        public event EventHandler<SessionStartedEventArgs> SessionStarted;

        /// <summary>
        /// Keyed by pipe name and filled with Add, so starting the same pipe name twice on one
        /// instance throws.
        /// </summary>
        private Dictionary<string, NamedPipeSessionHandler> namedPipeSessions = new Dictionary<string, NamedPipeSessionHandler>();
        /// <summary>
        /// Filled by indexer assignment, so starting the same name again replaces the stored
        /// handler, and the earlier handler keeps its forwarding subscription.
        /// </summary>
        private Dictionary<string, SharedMemorySessionHandler> sharedMemorySessions = new Dictionary<string, SharedMemorySessionHandler>();
        public const int SESSION_INITIATION_PORT = 18745;
        public const int UDP_MULTICAST_PORT = 18746;

        public const string CLIENT_REQUEST_SESSION_ADDRESS_TCPIP = "HELLO";
        public const string CLIENT_REQUEST_SESSION_ADDRESS_NAMEDPIPE = "HELLO/NAMEDPIPE";
        public const string CLIENT_REQUEST_SESSION_ADDRESS_SHAREDMEMORY = "HELLO/SHAREDMEMORY";

        public const string NAMED_PIPE_BASE_NAME = "ZENRITIX";
        public int namedPipeInstanceCount = 0;

        private UdpClient udpListener;
        private Thread udpListenerThread;
        /// <summary>
        /// Built once in StartUdpListener and sent unchanged as the reply to every discovery
        /// request.
        /// </summary>
        private byte[] udpBroadcastAddressData;


        private TcpListener sessionListener;

        private Thread sessionListenerThread;

        /// <summary>
        /// Set before the threads start and cleared by Stop; the exception filters in both loops
        /// read it to tell a shutdown from an error during normal running.
        /// </summary>
        private bool running;

        ProtobufSerializer serializer;


        /// <summary>
        /// The address GetLocalIPAddress routes towards (no packet is sent) to learn which local
        /// address faces the devices; 127.0.0.1 keeps the initiator on this machine.
        /// </summary>
        public static string RouteProbeAddress { get; set; } = "10.0.0.1";

        public UdpSessionInitiator()
        {
            serializer = new ProtobufSerializer();
        }
        /// <summary>
        /// Connecting a datagram socket only fixes its default route, so no packet is sent; the
        /// system picks the local interface that would reach RouteProbeAddress, and that
        /// interface's address is returned.
        /// </summary>
        public string GetLocalIPAddress()
        {
            using (Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.IP))
            {
                socket.Connect(RouteProbeAddress, 11111);
                var endPoint = socket.LocalEndPoint as IPEndPoint;
                return endPoint.Address.ToString();
            }
        }

        public void Start()
        {
            if (!running)
            {
                // Resolved before running is set, so if this throws the initiator stays stopped
                // and Start can be called again.
                string localIpAddress = GetLocalIPAddress();
                running = true;
                
                // TCP starts first, so the address that UDP replies advertise is already accepting
                // connections.
                StartTcpIpListener(localIpAddress);
                StartUdpListener(localIpAddress);

                StartSharedMemorySession("ZENRITIX_TEST");
            }
            else
                throw new Exception("SessionInitiator already running");
        }

        private void StartTcpIpListener(string localIPAddress)
        {
            this.sessionListener = new TcpListener(IPAddress.Parse(localIPAddress), SESSION_INITIATION_PORT);
            sessionListener.Start();
            sessionListenerThread = new Thread(this.LoopWaitingForClientConnections);
            sessionListenerThread.Start();
        }

        private void StartUdpListener(string localIPAddress)
        {
            var address = IPAddress.Parse(localIPAddress);
            // Binds port 18746 on all local interfaces.
            this.udpListener = new UdpClient(UDP_MULTICAST_PORT);
             
            string broadcastAddressString = $"{localIPAddress}:{SESSION_INITIATION_PORT}";
            this.udpBroadcastAddressData = ASCIIEncoding.ASCII.GetBytes(broadcastAddressString);
            this.udpListenerThread = new Thread(this.LoopWaitingForUdpBroadcast);
            udpListenerThread.Start();
        }

        private void LoopWaitingForUdpBroadcast()
        {
            while(running)
            {
                IPEndPoint remoteEndpoint = new IPEndPoint(System.Net.IPAddress.Any, 0);
                byte[] data;
                try
                {
                    data = udpListener.Receive(ref remoteEndpoint);
                }
                catch (Exception) when (!running)
                {
                    break;
                }
                string request = Encoding.ASCII.GetString(data);

                // Requests are compared as exact ASCII text; any other payload gets no reply and
                // the loop waits again.
                if (request == CLIENT_REQUEST_SESSION_ADDRESS_TCPIP)
                {
                    udpListener.Send(udpBroadcastAddressData, udpBroadcastAddressData.Length, remoteEndpoint);
                }
                else if(request == CLIENT_REQUEST_SESSION_ADDRESS_SHAREDMEMORY)
                {
                    // Shared memory clients get two datagrams, first the TCP address and then the
                    // shared memory name, and a handler for that name is registered again.
                    udpListener.Send(udpBroadcastAddressData, udpBroadcastAddressData.Length, remoteEndpoint);

                    byte[] sharedMemoryName = ASCIIEncoding.ASCII.GetBytes("ZENRITIX_TEST");
                    udpListener.Send(sharedMemoryName, sharedMemoryName.Length, remoteEndpoint);

                    StartSharedMemorySession("ZENRITIX_TEST");
                }
            }
        }

        private void LoopWaitingForClientConnections()
        {
            while (running)
            {
                TcpClient tcpClient;
                try
                {
                    tcpClient = sessionListener.AcceptTcpClient();
                }
                catch (Exception) when (!running)
                {
                    break;
                }

                // Failures while building the handler close only that client, so the loop keeps
                // accepting others.
                try
                {
                    StartTcpSession(tcpClient);
                }
                catch (Exception)
                {
                    // A client that does not introduce itself as a device gets no session.
                    tcpClient.Close();
                }

                Thread.Sleep(10);
            }
        }

        private void StartTcpSession(TcpClient tcpClient)
        {
            Guid sessionLocal = Guid.NewGuid();
            
            TcpIpSessionHandler sessionHandler = new TcpIpSessionHandler(tcpClient);
            // With no subscribers the handler is created but never announced.
            if (SessionStarted != null)
            {
                this.SessionStarted(this, new SessionStartedEventArgs(sessionHandler));
            }
        }

        public void StartNamedPipeSession(string pipeName)
        {
            NamedPipeSessionHandler pipeSession = new NamedPipeSessionHandler(pipeName);
            namedPipeSessions.Add(pipeName, pipeSession);
            // The pipe handler's own SessionStarted is forwarded to this class's subscribers.
            pipeSession.SessionStarted += SessionHandler_SessionStarted;
        }

        /// <summary>
        /// StartSharedMemorySession assumes that shared memory has already been created from a
        /// shared memory initiation service on the client.
        /// </summary>
        public void StartSharedMemorySession(string name)
        {
            SharedMemorySessionHandler smSession = new SharedMemorySessionHandler();
            sharedMemorySessions[name] = smSession;

            smSession.SessionStarted += SessionHandler_SessionStarted;
        }

        /// <summary>
        /// Passes the handler's event args on unchanged, with this initiator as the sender instead
        /// of the handler.
        /// </summary>
        private void SessionHandler_SessionStarted(object sender, SessionStartedEventArgs e)
        {
            if (SessionStarted != null)
            {
                this.SessionStarted(this, e);
            }
        }

        public void StartProcess(string path)
        {
            System.Diagnostics.Process.Start(path);
        }

        /// <summary>
        /// Clearing running before stopping the sockets makes the blocked Accept and Receive calls
        /// fail inside their filters, so both threads exit; calling Stop before Start reaches null
        /// listener fields.
        /// </summary>
        public void Stop()
        {
            running = false;
            this.sessionListener.Stop();
            this.udpListener.Close();
        }
    }
}
