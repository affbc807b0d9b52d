/*
 * Keeps a motor process system in step with a web service by polling it. A background thread
 * repeatedly posts the system's id, input, speed and position as JSON to the configured address.
 * It then applies the "input" value from the reply, so the server can set the process input
 * remotely.
 */
using System;
using System.Threading;
using System.Net;
using System.Text.Json;
using ProcessSimulationInterfaces;

namespace ProcessCommunication
{
    public class WebserviceComunicator
    {
        private IMotorProcessSystem processSystem;
        private Thread websyncThread;
        /// <summary>
        /// This value is used when the constructor gets a null or empty address.
        /// </summary>
        private string webserverAddress = "localhost";
        private volatile bool stop = false;
        private WebClient webClient = new WebClient();

        public WebserviceComunicator(IMotorProcessSystem processSystem, string webserverAddress)
        {
            this.processSystem = processSystem;
            if (webserverAddress != null && webserverAddress.Length > 0) this.webserverAddress = webserverAddress;
        }

        public void StartWebServicesynchronizer()
        {
            // The null check means repeated calls start only one synchronizer thread.
            if (websyncThread == null)
            {
                websyncThread = new Thread(new ThreadStart(WebServicesynchronizer));
                websyncThread.IsBackground = true;
                websyncThread.Start();
            }
        }

        private void WebServicesynchronizer()
        {
            while (!stop)
            {
                try
                {
                    // The header marks the posted body as JSON.
                    webClient.Headers["Content-Type"] = "application/json";
                    string state = JsonSerializer.Serialize(new
                    {
                        systemId = processSystem.SystemId,
                        input = processSystem.GetProcessInput(),
                        speed = processSystem.GetProcessSpeed(),
                        position = processSystem.GetProcessPosition()
                    });
                    string answer = webClient.UploadString(webserverAddress, state);
                    // The reply must be a JSON object with an integer "input" property, so
                    // {"input": 7} sets the process input to 7.
                    processSystem.SetNewProcessInput(JsonDocument.Parse(answer).RootElement.GetProperty("input").GetInt32());
                }
                catch (Exception)
                {
                }
                // Failures are swallowed above, so the loop keeps polling with a pause of about 5
                // ms between rounds.
                Thread.Sleep(5);
            }
        }
    }
}
