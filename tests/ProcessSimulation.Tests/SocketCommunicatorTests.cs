/*
 * Tests SocketCommunicator's line-based command protocol over loopback TCP. Each test starts the
 * service, connects with TcpClient and exchanges text lines. Commands set or read the process
 * input, exit or a malformed command drops the connection, and a port already in use makes the
 * start call throw.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using ProcessCommunication;
using ProcessSimulationSystem;
using Xunit;

namespace ProcessSimulation.Tests
{
    public class SocketCommunicatorTests
    {
        [Fact]
        public void CommandsReachTheProcessSystemAndExitLetsTheNextClientIn()
        {
            int port = FreePort();
            MotorProcessSystem system = new MotorProcessSystem();
            new SocketCommunicator(system, "127.0.0.1", port).StartSocketServiceHandler();

            using (TcpClient client = Connect(port))
            {
                StreamReader reader = new StreamReader(client.GetStream());
                // AutoFlush sends each command at once; without it the line stays buffered and
                // ReadLine waits forever.
                StreamWriter writer = new StreamWriter(client.GetStream()) { AutoFlush = true };
                writer.WriteLine("SetInput 42");
                // The command word matches in any case, and the reply echoes the stored value.
                Assert.Equal("ok 42", reader.ReadLine());
                Assert.Equal(42, system.GetProcessInput());
                // Changing the input directly on the system shows that getinput reads the live
                // value.
                system.SetNewProcessInput(-7);
                writer.WriteLine("getinput");
                Assert.Equal("-7", reader.ReadLine());
                writer.WriteLine("speed");
                Assert.Equal("unknown", reader.ReadLine());
                writer.WriteLine("exit");
                // After exit the server closes the socket, so ReadLine returns null.
                Assert.Null(reader.ReadLine());
            }

            // Once the first client has exited, a new connection is served and sees the same
            // system state.
            using (TcpClient client = Connect(port))
            {
                StreamReader reader = new StreamReader(client.GetStream());
                StreamWriter writer = new StreamWriter(client.GetStream()) { AutoFlush = true };
                writer.WriteLine("getinput");
                Assert.Equal("-7", reader.ReadLine());
            }
        }

        [Fact]
        public void MalformedSetinputClosesTheConnection()
        {
            int port = FreePort();
            new SocketCommunicator(new MotorProcessSystem(), "127.0.0.1", port).StartSocketServiceHandler();

            using (TcpClient client = Connect(port))
            {
                // With this timeout, a connection the server keeps open makes ReadLine throw after
                // 10 s instead of blocking the test forever.
                client.ReceiveTimeout = 10000;
                StreamReader reader = new StreamReader(client.GetStream());
                StreamWriter writer = new StreamWriter(client.GetStream()) { AutoFlush = true };
                writer.WriteLine("setinput abc");
                Assert.Null(reader.ReadLine());
            }
        }

        [Fact]
        public void StartingOnAPortInUseThrowsToTheCaller()
        {
            // Port 0 lets the system choose a port, and keeping the listener started holds that
            // port so the service cannot bind to it.
            TcpListener taken = new TcpListener(IPAddress.Loopback, 0);
            taken.Start();
            SocketCommunicator socketCom = new SocketCommunicator(new MotorProcessSystem(), "127.0.0.1", ((IPEndPoint)taken.LocalEndpoint).Port);
            Assert.Throws<SocketException>(() => socketCom.StartSocketServiceHandler());
            taken.Stop();
        }

        internal static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private static TcpClient Connect(int port)
        {
            return new TcpClient("127.0.0.1", port);
        }
    }
}
