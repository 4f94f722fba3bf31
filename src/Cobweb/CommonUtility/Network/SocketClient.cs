/*
 * Keeps a TCP connection to one server IPv4 address and exchanges XML-serialized
 * SocketTransformData messages with it. Connect opens the socket and starts a background receive
 * thread. That thread rebuilds messages across reads by splitting on SocketServer.EndTag, and
 * raises OnRecivedMsg for each one. When a read returns zero bytes or throws, the thread hands off
 * to a thread-pool loop that reconnects every five seconds. The loop stops when a connect succeeds
 * or when StrongDisconnect sets the shared stop flag.
 */
using System;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.IO;
using System.Threading;
using Cobweb.CommonUtility.Serializers;
using Cobweb.CommonUtility.Logger;

namespace Cobweb.CommonUtility.Network
{
    public class SocketClient
    {
        #region Events

        public event DelStartToConnect OnStartToConnect;
        public event DelConnectToServer OnConnectToServerOK;
        public event DelConnectToServer OnConnectToServerFailed;
        public event DelDisconnected OnDisconnected;
        public event DelReceiveMsg OnRecivedMsg;

        #endregion

        #region Construct
        public SocketClient(string serverIp, int port)
        {
            m_serverIp = serverIp;
            m_serverPort = port;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Reflects Socket.Connected, which reports the state only as of the last I/O operation. It
        /// is false once Disconnect has nulled the socket.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                if (m_pClient != null && m_pClient.Connected)
                    return true;
                return false;
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// 连接
        /// </summary>
        public bool Connect()
        {
            try
            {
                // Cleared before anything else, so an explicit Connect after StrongDisconnect
                // turns automatic reconnection back on.
                m_isStrongDisconnect = false;
                if (IsConnected) return true;
                if (OnStartToConnect != null) OnStartToConnect(m_serverIp, m_serverPort);

                if (m_pClient == null)
                {
                    m_pClient = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                }
                // The address must be an IP literal. A host name makes IPAddress.Parse throw,
                // which ends in the catch below: it raises OnConnectToServerFailed and returns
                // false.
                m_pClient.Connect(new IPEndPoint(IPAddress.Parse(m_serverIp), m_serverPort));
                if (m_pClient.Connected)
                {
                    StartReceive();

                    if (OnConnectToServerOK != null) OnConnectToServerOK(m_serverIp, m_serverPort);
                    return true;
                }
                else
                {
                    if (OnConnectToServerFailed != null) OnConnectToServerFailed(m_serverIp, m_serverPort);
                    return false;
                }
            }
            catch (Exception ex)
            {
                NLogHelper.Error("Connect():" + ex.Message);
                if (OnConnectToServerFailed != null) OnConnectToServerFailed(m_serverIp, m_serverPort);
                return false;
            }
        }

        public void StrongDisconnect()
        {
            // Set before Disconnect so that the receive thread's ReConnectServer and any running
            // retry loop see the flag and stop instead of reconnecting.
            m_isStrongDisconnect = true;
            Disconnect();
        }

        private void Disconnect()
        {
            try
            {                
                // Shutdown and then Close end both directions. Setting the field to null makes
                // IsConnected false, which also ends the receive loop, and it lets the next
                // Connect create a fresh socket.
                if (m_pClient != null)
                {
                    m_pClient.Shutdown(SocketShutdown.Both);
                    m_pClient.Close();
                    m_pClient = null;                      
                }
                if (OnDisconnected != null) OnDisconnected(m_serverIp, m_serverPort);
            }
            catch(Exception ex)
            {
                NLogHelper.Error("Disconnect():" + ex.Message);
            }
        }

        /// <summary>
        /// SendMessageAsync
        /// </summary>
        /// <param name="request"></param>
        public void SendMessageAsync(SocketTransformData request)
        {
            try
            {
                if (request == null) return;
                // The message is serialized to XML and sent as UTF-8. The receiver splits messages
                // on SocketServer.EndTag, so each serialized message must end with that tag.
                string sendStr = SerializeHelper<SocketTransformData>.SerializeToXml(request);
                // When not connected, the message is dropped with no error. Send blocks the caller
                // until the bytes are handed to the socket.
                if (m_pClient != null && m_pClient.Connected)
                {
                    m_pClient.Send(Encoding.UTF8.GetBytes(sendStr));
                }
            }
            catch (Exception ex) { LogHelper.Error("SendMessage:" + ex.Message); }
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// 启动线程读取数据
        /// </summary>
        void StartReceive()
        {
            // Only one receive thread is kept: any earlier one is aborted before the new one
            // starts.
            if (m_pReceiveThread != null)
            {
                try
                {
                    m_pReceiveThread.Abort();
                    m_pReceiveThread = null;
                }
                catch (Exception ex)
                {
                    LogHelper.Error("StartReceive:" + ex.Message);
                }
            }
            m_pReceiveThread = new Thread(new ThreadStart(DoReceiveData));
            m_pReceiveThread.IsBackground = true;
            m_pReceiveThread.Start();
        }

        /// <summary>
        /// 线程--持续接收服务器发来的数据
        /// </summary>
        private void DoReceiveData()
        {
            //跨多次读取拼接的数据：一次读取可能只有半条消息，也可能有多条
            string pending = string.Empty;
            // One decoder for the whole connection holds a multi-byte UTF-8 character that is
            // split across two reads, so it decodes correctly together with the next read.
            Decoder decoder = Encoding.UTF8.GetDecoder();
            while (IsConnected)
            {
                try
                {
                    byte[] buffer = new byte[2048];
                    int len = m_pClient.Receive(buffer);
                    if (len > 0)
                    {
                        char[] chars = new char[decoder.GetCharCount(buffer, 0, len)];
                        decoder.GetChars(buffer, 0, len, chars, 0);
                        string recivedData = new string(chars);

                        // A chunk that decodes to exactly Welcome is skipped and not added to
                        // pending. The same text arriving together with other data is not filtered
                        // out.
                        if (recivedData == "Welcome")
                        {
                            continue;
                        }
                        pending += recivedData;
                        int end;
                        // Each pass cuts one message off the front. Example: pending =
                        // A</SocketTransformData>B, where B is half a message. A plus the tag is
                        // deserialized and passed on, and pending becomes B to wait for more data.
                        while ((end = pending.IndexOf(SocketServer.EndTag)) >= 0)
                        {
                            SocketTransformData response = SerializeHelper<SocketTransformData>.DeserializeWithXML(pending.Substring(0, end + SocketServer.EndTag.Length).Trim());
                            pending = pending.Substring(end + SocketServer.EndTag.Length);
                            if (response != null)
                            {
                                // Runs for each message before OnRecivedMsg is raised.
                                ProcessMessage(response);
                                if(OnRecivedMsg!=null)
                                {
                                    OnRecivedMsg(response);
                                }
                            }
                        }
                        // Text that still has no end tag after MaxMessageLength characters is
                        // thrown away, so pending cannot grow without bound.
                        if (pending.Length > SocketServer.MaxMessageLength) pending = string.Empty;
                    }
                    else
                    { 
                        //远程以正常方式关闭，接收长度会为0
                        ReConnectServer();
                        // The loop exits here. Connect starts a fresh receive thread once the
                        // reconnect succeeds.
                        break;
                    }
                }
                catch (Exception ex)
                {
                    //远程非正常断连情况下                    
                    ReConnectServer();
                    break;
                }
                finally
                {
                    Thread.Sleep(100);
                }
            }
        }
      
        /// <summary>
        /// 重新连接服务器，如果连接失败，自动每5秒重连，StrongDisconnect后停止
        /// </summary>
        private void ReConnectServer()
        {
            // After StrongDisconnect, no reconnect is queued.
            if (m_isStrongDisconnect) return;
            ThreadPool.QueueUserWorkItem(obj =>
            {
                // Runs on a pool thread so the receive thread can end. Disconnect closes the old
                // socket and raises OnDisconnected before the first attempt.
                Disconnect();                
                // Connect raises OnStartToConnect, and on failure OnConnectToServerFailed, on
                // every attempt. Those handlers therefore fire every five seconds while the server
                // cannot be reached.
                while (!m_isStrongDisconnect && !Connect())
                {
                    Thread.Sleep(5000);
                }
            });
        }
               
        /// <summary>
        /// 处理消息
        /// </summary>
        /// <param name="response"></param>
        private void ProcessMessage(SocketTransformData response)
        {
            if (response.CommandName.CompareTo("Load_Panel") == 0)
            {
            }
            else if (response.CommandName.CompareTo("Unload_Panel") == 0)
            {
            }
        }
       

        #endregion

        private string m_serverIp;
        private int m_serverPort;

        private Socket m_pClient;
        private Thread m_pReceiveThread;
        /// <summary>
        /// Shared between the caller's thread, the receive thread and the reconnect loop. When
        /// true, it stops every reconnect attempt.
        /// </summary>
        private bool m_isStrongDisconnect = false;

        public delegate void DelReceiveMsg(SocketTransformData response);
        public delegate void DelConnectToServer(string serverIp, int serverPort);
        public delegate void DelConnectToServerFaild(string serverIp, int serverPort,string errMsg);
        public delegate void DelDisconnected(string serverIp, int serverPort);
        public delegate void DelStartToConnect(string serverIp, int serverPort);
    }
}
