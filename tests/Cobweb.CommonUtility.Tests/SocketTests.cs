using System;
using System.Collections.Concurrent;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Cobweb.CommonUtility.Network;
using Cobweb.CommonUtility.Serializers;
using Xunit;

namespace Cobweb.CommonUtility.Tests
{
    /// <summary>
    /// A server as the library's callers write it: it answers each command.
    /// </summary>
    public class AnsweringServer : SocketServer
    {
        public override SocketTransformData CreateServerResponse(SocketTransformData request, SocketStateObject socketState = null)
        {
            return new SocketTransformData { CommandName = request.CommandName, StationID = request.StationID, Code = "OK", Message = "re: " + request.Message };
        }
    }

    public class SocketTests
    {
        // The first XmlSerializer use is slow under Mono.
        static readonly TimeSpan Wait = TimeSpan.FromSeconds(20);

        static SocketTransformData Next(BlockingCollection<SocketTransformData> received)
        {
            SocketTransformData data;
            Assert.True(received.TryTake(out data, Wait));
            return data;
        }

        [Fact]
        public void ClientCommandsAreAnsweredAndBroadcastsReachTheirStation()
        {
            AnsweringServer server = new AnsweringServer();
            bool stopped = false;
            server.OnServerStopped += () => stopped = true;
            Assert.True(server.StartServer("127.0.0.1", 18761));
            SocketClient client = new SocketClient("127.0.0.1", 18761);
            BlockingCollection<SocketTransformData> received = new BlockingCollection<SocketTransformData>();
            client.OnRecivedMsg += received.Add;
            try
            {
                Assert.True(client.Connect());
                client.SendMessageAsync(new SocketTransformData { CommandName = "Load", StationID = 7, Code = "", Message = "hello" });
                SocketTransformData answer = Next(received);
                Assert.Equal("Load", answer.CommandName);
                Assert.Equal("re: hello", answer.Message);

                server.BroadcastCommand("Notice", "stop line", null, 7);
                SocketTransformData notice = Next(received);
                Assert.Equal("Notice", notice.CommandName);
                Assert.Equal("re: stop line", notice.Message);
                Assert.Equal("OK", notice.Code);
            }
            finally
            {
                client.StrongDisconnect();
                // StopServer walks Clients while the server's own reader removes a client that left.
                SpinWait.SpinUntil(() => server.Clients.Count == 0, Wait);
                server.StopServer();
            }
            Assert.True(stopped);
        }

        [Fact]
        public void ACommandSentInTwoPiecesIsAnsweredOnceWhole()
        {
            AnsweringServer server = new AnsweringServer();
            Assert.True(server.StartServer("127.0.0.1", 18762));
            try
            {
                using (Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
                {
                    socket.Connect("127.0.0.1", 18762);
                    socket.ReceiveTimeout = (int)Wait.TotalMilliseconds;
                    byte[] request = Encoding.UTF8.GetBytes(SerializeHelper<SocketTransformData>.SerializeToXml(
                        new SocketTransformData { CommandName = "Split", StationID = 8, Code = "", Message = "in pieces" }));
                    socket.Send(request, 0, request.Length / 2, SocketFlags.None);
                    Thread.Sleep(500);
                    socket.Send(request, request.Length / 2, request.Length - request.Length / 2, SocketFlags.None);

                    string answer = "";
                    byte[] buffer = new byte[4096];
                    while (!answer.EndsWith("</SocketTransformData>"))
                    {
                        int length = socket.Receive(buffer);
                        Assert.True(length > 0);
                        answer += Encoding.UTF8.GetString(buffer, 0, length);
                    }
                    Assert.Equal("re: in pieces", SerializeHelper<SocketTransformData>.DeserializeWithXML(answer).Message);
                }
            }
            finally
            {
                server.StopServer();
            }
        }
    }
}
