/*
 * Three end-to-end tests of the socket layer. The first uses the library's SocketClient against
 * AnsweringServer and checks request/answer, a broadcast by station, and a long message followed
 * closely by a short one. The second stops the server under a connected client and checks that
 * StrongDisconnect ends the client's retries. The third uses raw sockets to send XML commands cut
 * mid-character and interleaved between two connections, and expects each connection to get its
 * own whole answer. Each test uses its own port, so tests that run side by side do not collide.
 */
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
        /// <summary>
        /// Every answer keeps the request's CommandName and StationID, sets Code to "OK" and puts
        /// "re: " before the Message. The tests expect broadcasts to come back to the client in
        /// this same answered form.
        /// </summary>
        public override SocketTransformData CreateServerResponse(SocketTransformData request, SocketStateObject socketState = null)
        {
            return new SocketTransformData { CommandName = request.CommandName, StationID = request.StationID, Code = "OK", Message = "re: " + request.Message };
        }
    }

    public class SocketTests
    {
        // The first XmlSerializer use is slow under Mono.
        static readonly TimeSpan Wait = TimeSpan.FromSeconds(20);

        /// <summary>
        /// Takes the next message the client received, waiting at most Wait. If nothing arrives in
        /// time, the test fails instead of hanging.
        /// </summary>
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
            // The flag is set only if the server raises its stop event, and it is checked after
            // the finally block.
            server.OnServerStopped += () => stopped = true;
            Assert.True(server.StartServer("127.0.0.1", 18761));
            SocketClient client = new SocketClient("127.0.0.1", 18761);
            BlockingCollection<SocketTransformData> received = new BlockingCollection<SocketTransformData>();
            // The client's receive callback fills the queue while the test thread blocks in Next.
            // Messages are therefore read in arrival order.
            client.OnRecivedMsg += received.Add;
            try
            {
                Assert.True(client.Connect());
                // Station 7 is the StationID the broadcasts below target. The test expects those
                // broadcasts to reach this client.
                client.SendMessageAsync(new SocketTransformData { CommandName = "Load", StationID = 7, Code = "", Message = "hello" });
                SocketTransformData answer = Next(received);
                Assert.Equal("Load", answer.CommandName);
                Assert.Equal("re: hello", answer.Message);

                server.BroadcastCommand("Notice", "stop line", null, 7);
                SocketTransformData notice = Next(received);
                Assert.Equal("Notice", notice.CommandName);
                Assert.Equal("re: stop line", notice.Message);
                Assert.Equal("OK", notice.Code);

                // A message longer than one read of the client, then another right behind it.
                string longText = new string('x', 3000);
                server.BroadcastCommand("Long", longText, null, 7);
                server.BroadcastCommand("After", "next", null, 7);
                // Both asserts expect two whole messages in send order. The 3000 characters,
                // wrapped in XML, cannot fit in one read, so a split or merged frame would fail
                // here.
                Assert.Equal("re: " + longText, Next(received).Message);
                Assert.Equal("After", Next(received).CommandName);
            }
            finally
            {
                // The server's reader may be removing the client while StopServer walks Clients.
                client.StrongDisconnect();
                server.StopServer();
            }
            Assert.True(stopped);
        }

        [Fact]
        public void StrongDisconnectEndsTheReconnectLoop()
        {
            AnsweringServer server = new AnsweringServer();
            Assert.True(server.StartServer("127.0.0.1", 18763));
            SocketClient client = new SocketClient("127.0.0.1", 18763);
            int attempts = 0;
            ManualResetEventSlim failed = new ManualResetEventSlim();
            client.OnStartToConnect += (ip, port) => Interlocked.Increment(ref attempts);
            client.OnConnectToServerFailed += (ip, port) => failed.Set();
            Assert.True(client.Connect());
            // Waits until the server has registered the connection, so StopServer below drops a
            // live client and does not race the accept.
            Assert.True(SpinWait.SpinUntil(() => server.Clients.Count == 1, Wait));

            // The server goes away: the client retries every 5 s until it is disconnected on purpose.
            server.StopServer();
            // Waits for a retry to fail, which shows the reconnect loop is running before it is
            // cut off.
            Assert.True(failed.Wait(Wait));
            client.StrongDisconnect();
            int before = attempts;
            // Six seconds is one second past the 5 s retry period. If the loop survived
            // StrongDisconnect, attempts would grow by at least one.
            Thread.Sleep(6000);
            Assert.Equal(before, attempts);
            Assert.False(client.IsConnected);
        }

        /// <summary>
        /// Builds the same bytes a client puts on the wire: the command serialized to XML, then
        /// encoded as UTF-8.
        /// </summary>
        static byte[] Request(string message)
        {
            return Encoding.UTF8.GetBytes(SerializeHelper<SocketTransformData>.SerializeToXml(
                new SocketTransformData { CommandName = "Split", StationID = 8, Code = "", Message = message }));
        }

        /// <summary>
        /// Appends reads until the text ends with the closing tag, because one Receive may return
        /// only part of the answer. A zero-length read means the server closed the connection, and
        /// the test fails at that point.
        /// </summary>
        static string Answer(Socket socket)
        {
            string answer = "";
            byte[] buffer = new byte[4096];
            while (!answer.EndsWith("</SocketTransformData>"))
            {
                int length = socket.Receive(buffer);
                Assert.True(length > 0);
                answer += Encoding.UTF8.GetString(buffer, 0, length);
            }
            return SerializeHelper<SocketTransformData>.DeserializeWithXML(answer).Message;
        }

        [Fact]
        public void CommandsSentInPiecesByTwoClientsOfOneAddressAreAnsweredWhole()
        {
            AnsweringServer server = new AnsweringServer();
            Assert.True(server.StartServer("127.0.0.1", 18762));
            try
            {
                using (Socket first = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
                using (Socket second = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
                {
                    first.Connect("127.0.0.1", 18762);
                    second.Connect("127.0.0.1", 18762);
                    // Sets a receive timeout so a missing answer makes Receive throw instead of
                    // blocking the test.
                    first.ReceiveTimeout = second.ReceiveTimeout = (int)Wait.TotalMilliseconds;
                    // Each command is cut inside its first multibyte character, and the pieces interleave.
                    byte[] one = Request("拼包 一"), two = Request("拼包 二");
                    // FindIndex finds the first non-ASCII byte, which is the lead byte of a
                    // multibyte UTF-8 character. Adding 1 cuts right after it. For a 3-byte
                    // character, the first piece ends with 1 of its 3 bytes and the rest travels
                    // in the second piece.
                    int cutOne = Array.FindIndex(one, b => b >= 0x80) + 1, cutTwo = Array.FindIndex(two, b => b >= 0x80) + 1;
                    first.Send(one, 0, cutOne, SocketFlags.None);
                    // The pauses make each piece likely to arrive as a separate read on the
                    // server.
                    Thread.Sleep(500);
                    second.Send(two, 0, cutTwo, SocketFlags.None);
                    Thread.Sleep(500);
                    first.Send(one, cutOne, one.Length - cutOne, SocketFlags.None);
                    Thread.Sleep(500);
                    second.Send(two, cutTwo, two.Length - cutTwo, SocketFlags.None);

                    Assert.Equal("re: 拼包 一", Answer(first));
                    Assert.Equal("re: 拼包 二", Answer(second));
                }
            }
            finally
            {
                server.StopServer();
            }
        }
    }
}
