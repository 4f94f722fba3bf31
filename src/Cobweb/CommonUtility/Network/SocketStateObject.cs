/*
 * Per-connection state that SocketServer passes through its receive callbacks. It holds the client
 * socket, the receive buffer, a UTF-8 decoder that persists between reads, and the StationID from
 * the latest request.
 */
using System.Net.Sockets;
using System.Text;

namespace Cobweb.CommonUtility.Network
{
    public class SocketStateObject
    {
        public Socket workSocket = null;
        public const int BufferSize = 1024;
        public byte[] buffer;
        public string StationName = null;
        public int StationID = 0;
        public string DataContent;
        //本连接的解码器，保留跨两次接收的多字节字符
        public Decoder decoder = Encoding.UTF8.GetDecoder();

        public SocketStateObject()
        {
            buffer = new byte[2048];
        }
    }
  
}
