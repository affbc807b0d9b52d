/*
 * Plays the web server side for WebserviceComunicator with an HttpListener on a free loopback
 * port. The test receives one posted JSON state, checks its fields against the system, answers
 * with a new input and waits until the system takes it over.
 */
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using ProcessCommunication;
using ProcessSimulationSystem;
using Xunit;

namespace ProcessSimulation.Tests
{
    public class WebserviceComunicatorTests
    {
        [Fact]
        public void SynchronizerPostsTheStateAndTakesTheAnsweredInput()
        {
            string address = "http://127.0.0.1:" + SocketCommunicatorTests.FreePort() + "/";
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(address);
            listener.Start();
            MotorProcessSystem system = new MotorProcessSystem();
            system.SystemId = 7;
            system.SetNewProcessInput(30);
            new WebserviceComunicator(system, address).StartWebServicesynchronizer();

            // Waiting at most 10 s on the async call makes a synchronizer that never posts fail
            // instead of hanging the test.
            Task<HttpListenerContext> request = listener.GetContextAsync();
            Assert.True(request.Wait(10000));
            HttpListenerContext context = request.Result;
            JsonElement state = JsonDocument.Parse(new StreamReader(context.Request.InputStream).ReadToEnd()).RootElement;
            Assert.Equal(7, state.GetProperty("systemId").GetInt32());
            Assert.Equal(30, state.GetProperty("input").GetInt32());
            Assert.Equal(system.GetProcessSpeed(), state.GetProperty("speed").GetInt32());
            Assert.Equal(system.GetProcessPosition(), state.GetProperty("position").GetInt32());
            // -12 differs from the posted 30, so its arrival in the system is visible.
            byte[] answer = Encoding.UTF8.GetBytes("{\"input\":-12}");
            context.Response.OutputStream.Write(answer, 0, answer.Length);
            context.Response.Close();

            // The answer is applied outside the test thread, so the check polls for it.
            Assert.True(SpinWait.SpinUntil(() => system.GetProcessInput() == -12, 10000));
            listener.Stop();
        }
    }
}
