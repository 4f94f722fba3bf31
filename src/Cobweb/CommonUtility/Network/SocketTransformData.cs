/*
 * Command message exchanged as XML between SocketClient and SocketServer; StationID lets Broadcast
 * target one client.
 */
using System;

namespace Cobweb.CommonUtility.Network
{
    [Serializable]
    public class SocketTransformData
    {
        public string CommandName { get; set; }
        public int StationID { get; set; }
        public string Code { get; set; }
        public string Message { get; set; }
    }
}
