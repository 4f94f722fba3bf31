/*
 * Abstract TCP server that accepts many clients and rebuilds XML-serialized SocketTransformData
 * requests from each connection. It asks the subclass for each reply through CreateServerResponse
 * and sends the reply back. StartServer binds and runs a listener thread that keeps one
 * BeginAccept outstanding at a time. AcceptCallback registers the client and starts a ReadCallback
 * chain, in which each callback decodes, frames and answers data, then posts the next receive.
 * Clients and the per-endpoint buffer map are shared across callback threads and are locked on
 * every change. StopServer tears everything down.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.IO;
using Cobweb.CommonUtility.Logger;
using Cobweb.CommonUtility.Serializers;

namespace Cobweb.CommonUtility.Network
{
    public abstract class SocketServer
    {
        Socket m_socketServer;
        byte[] m_buffer;        
        bool m_isStarted = false;
        /// <summary>
        /// Gates the listener loop. It is reset before each BeginAccept and set by AcceptCallback,
        /// so only one accept is outstanding at a time.
        /// </summary>
        public ManualResetEvent allDone;
        Thread m_tListener;
        /// <summary>
        /// Lock object for every change to the client list; Clients exposes the same list.
        /// </summary>
        List<SocketStateObject> m_clients;
        //一条消息的最大长度（字符），超过仍未收到结束标记的数据被丢弃
        internal const int MaxMessageLength = 1024 * 1024;
        //一条消息的结束标记
        internal const string EndTag = "</SocketTransformData>";

        #region Events

        public event DelServerStarted OnServerStarted;
        public event DelServerStopped OnServerStopped;
        public event DelClientConnected OnClientConnected;
        public event DelClientDisconnected OnClientDisconnected;
        public event DelCommandReceived OnCommandReceived;
        public event DelCommandResponse OnCommandResponse;
        public event DelSystemError OnSystemError;

        #endregion

        #region 构造函数

        public SocketServer()
        {
            try
            {
                m_buffer = new byte[2048];
                allDone = new ManualResetEvent(false);
                Clients = new List<SocketStateObject>();
            }
            catch (Exception ex)
            {
                NLogHelper.Error("SocktServiceHelper", ex);
            }
        }

        #endregion

        #region Public Methods

        public List<SocketStateObject> Clients
        {
            get { return m_clients; }
            set { m_clients = value; }
        }

        /// <summary>
        /// 启动服务
        /// </summary>
        public bool StartServer(string ip, int port)
        {
            // A second call while the server is running returns true without checking that ip and
            // port match the running server.
            if (m_isStarted) return true;
            try
            {
                // Only IPv4 literals work, because the socket is InterNetwork. A host name fails
                // Parse and ends in the catch, which closes the socket, raises OnSystemError and
                // returns false.
                IPAddress address = IPAddress.Parse(ip);
                IPEndPoint endPoint = new IPEndPoint(address, port);
                m_socketServer = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                m_socketServer.Bind(endPoint);

                // OnServerStarted fires after Bind succeeds but before Listen is called.
                if (OnServerStarted != null) OnServerStarted(ip, port);
                m_isStarted = true;

                //开始监听
                m_socketServer.Listen(10);
                m_tListener = new Thread(() => {
                    //持续不断监听客户端发来的请求 
                    while (m_isStarted)
                    {
                        allDone.Reset();
                        m_socketServer.BeginAccept(new AsyncCallback(AcceptCallback), m_socketServer);
                        // Blocks until AcceptCallback sets allDone. The loop then checks
                        // m_isStarted and issues the next accept.
                        allDone.WaitOne();
                    }
                });
                m_tListener.IsBackground = true;
                m_tListener.Start();
                NLogHelper.Debug("Tcp server is start.");
                return true;
            }
            catch (Exception ex)
            {
                NLogHelper.Error("StartServer", ex);
                if (m_socketServer != null) m_socketServer.Close();
                if (OnSystemError != null) OnSystemError(ex.Message);
                return false;
            }
        }

        public void AcceptCallback(IAsyncResult ar)
        {
            try
            {                
                // Signalled first, before EndAccept, so the listener posts the next accept even if
                // this one fails. After StopServer closes the socket, EndAccept throws and the
                // error is only logged.
                allDone.Set();
                Socket listener = (Socket)ar.AsyncState;
                Socket handler = listener.EndAccept(ar);
                SocketStateObject state = new SocketStateObject();
                state.workSocket = handler;
                lock (m_clients)
                {
                    Clients.Add(state);
                }

                if (OnClientConnected != null)
                {
                    OnClientConnected(handler.RemoteEndPoint.ToString());
                }

                // Each receive fills only the first SocketStateObject.BufferSize bytes of the
                // state buffer.
                handler.BeginReceive(state.buffer, 0, SocketStateObject.BufferSize, 0, new AsyncCallback(ReadCallback), state);                
            }
            catch (Exception ex)
            {
                NLogHelper.Error("AcceptCallback", ex);
            }
        }

        /// <summary>
        /// Keyed by the remote endpoint string, and holds the text received so far that has no
        /// closing end tag yet. Entries are removed when the client disconnects.
        /// </summary>
        Dictionary<string, string> m_RecivedMessage = new Dictionary<string, string>();//每个客户端dataMessage拼接消息队列
        /// <summary>
        /// Runs once per completed receive and posts the next receive at its end, so each
        /// connection has one receive pending. Any exception before that post is only logged, and
        /// receiving on that connection stops.
        /// </summary>
        public void ReadCallback(IAsyncResult ar)
        {
            try
            {
                string content = string.Empty;                
                SocketStateObject state = (SocketStateObject)ar.AsyncState;
                Socket handler = state.workSocket;

                //启用TCP保活：20秒无数据后开始探测，探测间隔2秒
                uint IOC_IN = 0x80000000;
                uint IOC_VENDOR = 0x18000000;
                uint SIO_KEEPALIVE_VALS = IOC_IN | IOC_VENDOR | 4;
                int SIO_KEEPALIVE_VALSVALUE = unchecked((int)SIO_KEEPALIVE_VALS);
                byte[] keepAliveValues = new byte[] { 0x01, 0x00, 0x00, 0x00, 0x20, 0x4E, 0x00, 0x00, 0xD0, 0x07, 0x00, 0x00 };
                // Applied on every receive callback, not once per connection, so the keep-alive
                // settings are sent again each time data arrives.
                handler.IOControl(SIO_KEEPALIVE_VALSVALUE, keepAliveValues, null);

                //接收数据                                                
                int bytesRead = 0;
                try
                {
                    // If EndReceive throws, bytesRead stays 0 and the connection is treated as
                    // closed below.
                    bytesRead = handler.EndReceive(ar);
                }
                catch (Exception ex)
                {
                    NLogHelper.Error("ReadCallback", ex);
                }
                if (bytesRead > 0)
                {
                    // 避免丢包，取出正常的数据
                    char[] chars = new char[state.decoder.GetCharCount(state.buffer, 0, bytesRead)];
                    // The per-connection decoder carries an incomplete UTF-8 sequence over to the
                    // next receive instead of producing a replacement character.
                    state.decoder.GetChars(state.buffer, 0, bytesRead, chars, 0);
                    state.DataContent = new string(chars);
                    content = state.DataContent.Trim();

                    // Chunks of only whitespace are neither buffered nor answered, but the next
                    // receive is still posted.
                    if (!string.IsNullOrEmpty(content))
                    {
                        #region 拼包理论
                        //1. 两个XML包会连接在一起， 假设包1总包总长度8096， 客户端先发了3096 ， 那这边的recvbyte= 3096
                        //2. 包1剩下的5000个byte和包2的3000个byte一起来了， 那recvbyre = 8000
                        //3. 那包2的2000byte和综合数据一起到的话， recvbyre = 10000

                        //4. 包1都收到了。 但是包1接近末尾的一部分数据发生丢失
                        //5. 包2剩余的3000bytes和包2的50bytes，以及另一个综合数据一块到达recvbyre = 10000
                        #endregion

                        string processed = string.Empty;

                        #region 拼包方式2

                        // A chunk that both starts with an XML declaration and ends with EndTag is
                        // taken as complete on its own. It bypasses, without clearing, any text
                        // already buffered for this endpoint.
                        if (content.StartsWith("<?xml version=\"1.0\"") && content.EndsWith(EndTag))
                        {
                            //包内容为一个完整数据包
                            processed = content;
                        }
                        else
                        {
                            //按连接（IP和端口）拼接，同一IP的多个客户端互不干扰
                            string remoteEndPoint = state.workSocket.RemoteEndPoint.ToString();

                            lock (m_RecivedMessage)
                            {
                                if (!m_RecivedMessage.ContainsKey(remoteEndPoint))
                                {
                                    m_RecivedMessage.Add(remoteEndPoint, "");
                                }
                                // The untrimmed chunk is appended, so whitespace between pieces is
                                // kept. Example: a first chunk <?xml ...><CommandName>A stays
                                // buffered and nothing is processed. A second chunk
                                // </CommandName>...</SocketTransformData> makes the buffer end
                                // with the tag, so the whole text is processed and the entry is
                                // reset to empty.
                                m_RecivedMessage[remoteEndPoint] += state.DataContent;
                                if (m_RecivedMessage[remoteEndPoint].TrimEnd().EndsWith(EndTag))
                                {
                                    processed = m_RecivedMessage[remoteEndPoint].Trim();
                                    m_RecivedMessage[remoteEndPoint] = string.Empty;

                                    NLogHelper.Error("Recived full Data:" + processed);
                                }
                                else
                                {
                                    processed = string.Empty;
                                }
                                // The buffer can only be non-empty here when no end tag was found.
                                // Past MaxMessageLength characters, the partial text is discarded
                                // so the buffer cannot grow without bound.
                                if (m_RecivedMessage[remoteEndPoint].Length > MaxMessageLength)
                                {
                                    NLogHelper.Error("Discard data without end tag from " + remoteEndPoint);
                                    m_RecivedMessage[remoteEndPoint] = string.Empty;
                                }
                            }
                        }
                        #endregion

                        if (!string.IsNullOrEmpty(processed))
                        {
                            //历遍出完整的SocketTransformData

                            List<SocketTransformData> requestes = GetSocketTransformData(processed);
                            // processed can hold several messages back to back. Each one is
                            // handled in order and gets its own response.
                            foreach (SocketTransformData request in requestes)
                            {
                                if (request != null)
                                {
                                    // The StationID of the latest request is stored on the
                                    // connection. Broadcast uses it later to find the client for a
                                    // station.
                                    state.StationID = request.StationID;

                                    if (OnCommandReceived != null) OnCommandReceived(request, processed);

                                    // The subclass builds the reply from the request and this
                                    // connection's state.
                                    SocketTransformData response = CreateServerResponse(request, state);

                                    #region send response
                                    //发送处理结果
                                    string sendStr = SerializeHelper<SocketTransformData>.SerializeToXml(response);
                                    Send(handler, sendStr);
                                    #endregion

                                    if (OnCommandResponse != null) OnCommandResponse(response);
                                }
                                else
                                {
                                    // A piece that deserialized to null is answered with the plain
                                    // text Unknown Command instead of XML.
                                    Send(handler, "Unknown Command");
                                }
                            }

                        }
                    }
                    handler.BeginReceive(state.buffer, 0, SocketStateObject.BufferSize, 0, new AsyncCallback(ReadCallback), state);
                }
                else
                {
                    //干掉断连的客户端
                    lock (m_clients)
                    {
                        // The client is removed under the list lock, then the event fires, then
                        // the partial text for this endpoint is dropped. A later client reusing
                        // the same address and port therefore starts with an empty buffer.
                        Clients.Remove(state);
                    }

                    if (OnClientDisconnected != null) OnClientDisconnected(handler.RemoteEndPoint.ToString());
                    lock (m_RecivedMessage)
                    {
                        m_RecivedMessage.Remove(handler.RemoteEndPoint.ToString());
                    }
                    //如果为 0字节，那么可以断定客户端已关闭连接，然后服务器也需要关闭连接
                    handler.Shutdown(SocketShutdown.Both);
                    handler.Close();
                }               
                
            }
            catch (Exception ex)
            {
                NLogHelper.Error("ReadCallback", ex);
            }
        }

        /// <summary>
        /// Scans xmlData one character at a time, cuts after each EndTag and deserializes every
        /// piece. Example: A&lt;/SocketTransformData&gt;B&lt;/SocketTransformData&gt; gives two
        /// items. Trailing text without the tag is ignored. If deserializing throws, the error is
        /// logged and only the items found before it are returned.
        /// </summary>
        private List<SocketTransformData> GetSocketTransformData(string xmlData)
        {
            List<SocketTransformData> requestes = new List<SocketTransformData>();
            try
            {
                string s = string.Empty;
                for (int i = 0; i < xmlData.Length; i++)
                {
                    char d = xmlData[i];
                    s += d;
                    if (s.EndsWith(EndTag))
                    {
                        SocketTransformData ssd = SerializeHelper<SocketTransformData>.DeserializeWithXML(s);
                        s = string.Empty;
                        requestes.Add(ssd);
                    }
                }
            }
            catch (Exception ex)
            {
                NLogHelper.Error("GetSocketTransformData", ex);
            }
            return requestes;
        }

        /// <summary>
        /// 广播调度消息 将消息发给每一个链接到的客户端，send message to each clients
        /// </summary>
        /// <param name="strData"></param>
        public void Broadcast(string strData, int stationId)
        {
            // Holds the client lock for the whole loop, so the list cannot change while sending.
            // The sends themselves are asynchronous and do not block here.
            lock (m_clients)
            {
                foreach (SocketStateObject user in m_clients)
                {
                    // A stationId of zero or less sends to every client. A positive one sends only
                    // to the first client whose StationID matches, and then stops.
                    if (stationId <= 0)
                    {
                        Send(user.workSocket, strData);
                    }
                    else if (user.StationID == stationId)
                    {
                        Send(user.workSocket, strData);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// 广播命令 创建通用命令体并发送
        /// </summary>
        /// <param name="commandName"></param>
        /// <param name="message"></param>
        public void BroadcastCommand(string commandName, string message, string code, int stationId)
        {
            // Null code or message become empty strings. CreateServerResponse gets a null
            // connection state because the message is not tied to one client.
            SocketTransformData response = CreateServerResponse(new SocketTransformData() { CommandName = commandName, Code = (code == null ? "" : code), Message = (message == null ? "" : message), StationID = stationId }, null);
            string sendStr = SerializeHelper<SocketTransformData>.SerializeToXml(response);
            Broadcast(sendStr, stationId);
        }

        void Send(Socket handler, String data)
        {
            // Sent as UTF-8 bytes with no extra framing. The receiving client relies on the end
            // tag inside the XML to split messages.
            byte[] byteData = Encoding.UTF8.GetBytes(data);            
            handler.BeginSend(byteData, 0, byteData.Length, 0, new AsyncCallback(SendCallback), handler);
        }

        /// <summary>
        /// 发送数据
        /// </summary>
        /// <param name="ar"></param>
        void SendCallback(IAsyncResult ar)
        {
            try
            {
                Socket handler = (Socket)ar.AsyncState;
                handler.EndSend(ar);
            }
            catch (Exception e)
            {
                // Send failures, for example on a socket that is already closed, are only written
                // to the console.
                Console.WriteLine(e.ToString());
            }
        }
       
        /// <summary>
        /// Implemented by the subclass. It is called for each received request with that
        /// connection's state, and by BroadcastCommand with null.
        /// </summary>
        public abstract SocketTransformData CreateServerResponse(SocketTransformData request, SocketStateObject socketState = null);

        /// <summary>
        /// 停止服务
        /// </summary>
        public void StopServer()
        {
            try
            {
                if (!m_isStarted) return;

                // Cleared first, so the listener loop will not post another accept once it wakes.
                m_isStarted = false;

                if (m_tListener != null && m_tListener.IsAlive)
                {
                    // Each teardown step has its own try, so a failure in one step does not stop
                    // the rest.
                    try
                    {
                        m_tListener.Abort();
                    }
                    catch (Exception ex)
                    {
                        NLogHelper.Error("StopServer", ex);
                    }
                }

                try
                {
                    m_socketServer.Close();
                }
                catch (Exception ex)
                {
                    NLogHelper.Error("StopServer", ex);
                }

                lock (m_clients)
                {
                    foreach (SocketStateObject state in Clients)
                    {
                        try
                        {
                            // Disconnect(false) means the socket cannot be reused, and Close then
                            // releases it. The pending receive for that client then completes with
                            // an error that is only logged.
                            state.workSocket.Disconnect(false);
                            state.workSocket.Close();
                        }
                        catch (Exception ex)
                        {
                            NLogHelper.Error("StopServer", ex);
                        }
                    }
                }

                lock (m_clients)
                {
                    Clients.Clear();
                }
                if (OnServerStopped != null) OnServerStopped();                
            }
            catch (Exception ex)
            {
                NLogHelper.Error("StopServer", ex);
            }
        }

        #endregion
    }
}
