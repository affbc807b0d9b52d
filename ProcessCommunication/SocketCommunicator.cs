/*
 * Exposes a motor process system to TCP clients through a line-based text protocol. The
 * constructor fixes the address and port, and StartSocketServiceHandler binds the listener and
 * starts one background thread. That thread serves one client at a time: it reads commands until
 * "exit", then goes back to accepting the next connection. The commands read or set the process
 * input through the shared process system object.
 */
using ProcessSimulationInterfaces;
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.IO;

namespace ProcessCommunication
{
    public class SocketCommunicator
    {
        private IMotorProcessSystem processSystem;
        private IPAddress ip = IPAddress.Any;
        private string socketIP;
        private int port;
        private volatile bool stop = false;
        private Thread socketThread;
        private TcpListener tcpListener;

        public SocketCommunicator(IMotorProcessSystem processSystem, string socketIP, int port)
        {
            this.processSystem = processSystem;
            // A null or empty address keeps IPAddress.Any, so the listener accepts connections on
            // every local interface.
            if (socketIP != null && socketIP.Length > 0) ip = IPAddress.Parse(socketIP);
            this.port = port;
        }

        public void StartSocketServiceHandler()
        {
            // The null check means repeated calls bind only one listener and start only one
            // handler thread.
            if (socketThread == null)
            {
                // Listen on the caller's thread, so a port in use fails here and not on the handler thread.
                tcpListener = new TcpListener(ip, port);
                tcpListener.Start();
                socketThread = new Thread(new ThreadStart(SocketServicesHandler));
                // As a background thread, the handler does not keep the process running once the
                // foreground threads end.
                socketThread.IsBackground = true;
                socketThread.Start();
            }
        }

        private void SocketServicesHandler()
        {
            // Each pass of the outer loop serves exactly one client, so a second client waits in
            // the listener backlog until the current one sends "exit" or fails.
            while (!stop)
            {
                try
                {
                    // Disposed even when the client drops or sends a bad command, so it is never left open.
                    using Socket socket = tcpListener.AcceptSocket();
                    NetworkStream networkStream = new NetworkStream(socket);
                    StreamWriter streamWriter = new StreamWriter(networkStream);
                    StreamReader streamReader = new StreamReader(networkStream);
                    string command;
                    do
                    {
                        // Commands are case-insensitive and split on single spaces, so " SetInput
                        // 42 " becomes ["setinput", "42"].
                        string commandLine = streamReader.ReadLine().Trim().ToLower();
                        string[] splittedCommand = commandLine.Split(' ');
                        command = splittedCommand[0];
                        switch (command)
                        {
                            case "setinput":
                                // A missing or non-integer argument throws here, and the outer
                                // catch then ends this client's session.
                                int setValue = Int32.Parse(splittedCommand[1]);
                                processSystem.SetNewProcessInput(setValue);
                                // The reply echoes the parsed value, so "setinput 42" is answered
                                // with "ok 42".
                                streamWriter.WriteLine("ok " + setValue);
                                streamWriter.Flush();
                                break;
                            case "getinput":
                                int getValue = processSystem.GetProcessInput();
                                streamWriter.WriteLine($"{getValue}");
                                streamWriter.Flush();
                                break;
                            // An "exit" sends no reply; it only ends the do loop so the connection
                            // is closed.
                            case "exit":
                                break;
                            default:
                                streamWriter.WriteLine("unknown");
                                streamWriter.Flush();
                                break;
                        }
                    } while (command != "exit");
                    streamWriter.Close();
                    streamReader.Close();
                    networkStream.Close();
                    socket.Close();
                }
                catch (Exception ex)
                {
                    // Any failure from one client is only logged, and the outer loop goes on to
                    // accept the next connection.
                    Console.WriteLine("socket client: " + ex.Message);
                }
            }
        }
    }
}
