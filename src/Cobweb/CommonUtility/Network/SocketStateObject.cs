using System.Net.Sockets;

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

        public SocketStateObject()
        {
            buffer = new byte[2048];
        }
    }
  
}
