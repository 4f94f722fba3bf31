/*
 * Callback signatures for a socket server: start with IP and port, stop, client connect and
 * disconnect by station string, responses and commands as SocketTransformData, and error text.
 */
using Cobweb.CommonUtility.Serializers;
using System;
using System.Net.Sockets;



namespace Cobweb.CommonUtility.Network
{
    public delegate void DelServerStarted(string ip, int port);
    public delegate void DelServerStopped();

    //通知连接成功
    public delegate void DelClientConnected(string station);
    public delegate void DelClientDisconnected(string station);

    public delegate void DelCommandResponse(SocketTransformData response);

    public delegate void DelSystemError(String errMsg);

    //收到命令时
    public delegate void DelCommandReceived(SocketTransformData command, string strCmd);

}
