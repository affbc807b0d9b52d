/*
 * Runs a motor process simulation in a WPF window. The window creates one process system,
 * registers UpdateUI as its state-change callback, and lets the user start it under an id, set its
 * input by hand or reset it. A socket server or a web-service synchronizer can be attached to the
 * same system. Choosing one hides the other channel's panel and the goal panel. UpdateUI shows
 * input, speed and position, and colours the goal by how the position compares with it.
 */
using ProcessCommunication;
using ProcessSimulationInterfaces;
using ProcessSimulationSystem;
using System;
using System.Windows;
using System.Windows.Media;

namespace ProcessSimulation_WpfApplication
{
    public partial class MainWindow : Window
    {
        IMotorProcessSystemSim processSystem = new MotorProcessSystem();
        SocketCommunicator socketCom;
        WebserviceComunicator webserverCom;

        public MainWindow()
        {
            this.InitializeComponent();
            this.ManualProcessInput.Value = 0;
            this.ProcessInput.Value = 0;
            this.ProcessOutput.Value = 0;
            this.ProcessxOutput.Value = 0;
            this.ProcessGoal.Value = 64;
            // The system calls UpdateUI on each state change, possibly from a thread other than
            // the UI thread, which UpdateUI handles itself.
            this.processSystem.SetProcessStateChangeEvent(UpdateUI);
        }

        private void UpdateUI(IMotorProcessSystem motorProcesSystem)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                // WPF controls may only be touched from the thread that owns them, so the call is
                // re-run synchronously on the UI thread with the same argument.
                this.Dispatcher.Invoke(new ProcessStateChangeEventType(UpdateUI), motorProcesSystem);
            }
            else
            {
                this.ProcessInput.Value = motorProcesSystem.GetProcessInput();
                this.ProcessOutput.Value = motorProcesSystem.GetProcessSpeed();
                this.ProcessxOutput.Value = motorProcesSystem.GetProcessPosition();

                // With goal 64, position 63.5 gives diff -0.5 (blue), 64.5 gives 0.5 (red), and
                // 64.0005 falls within ±0.001 (green).
                double diff = ProcessxOutput.Value - ProcessGoal.Value;
                if (diff < -0.001) ProcessGoal.Foreground = Brushes.Blue;
                else if (diff > 0.001) ProcessGoal.Foreground = Brushes.Red;
                else ProcessGoal.Foreground = Brushes.Green;
            }
        }

        private void ButtonSetManualValue_Click(object sender, RoutedEventArgs e)
        {
            // The cast truncates toward zero, so a slider value of 12.9 is sent as 12.
            this.processSystem.SetNewProcessInput((int)this.ManualProcessInput.Value);
        }

        private void StartProcessButton_Click(object sender, RoutedEventArgs e)
        {
            this.StartProcessButton.IsEnabled = false;
            // If the text is not an integer, id stays 0, and the next lines write back the id
            // actually used, so "abc" becomes "0".
            int.TryParse(this.SystemId.Text, out int id);
            this.processSystem.SystemId = id;
            this.SystemId.Text = id.ToString();
            this.SystemId.IsEnabled = false;
            this.processSystem.StartProcess();
        }

        private void StartSocketButton_Click(object sender, RoutedEventArgs e)
        {
            this.PanelProcessGoal.Visibility = System.Windows.Visibility.Hidden;
            this.PanelWebClient.Visibility = System.Windows.Visibility.Hidden;
            this.StartSocketButton.IsEnabled = false;
            this.SocketIp.IsEnabled = false;
            this.SocketPort.IsEnabled = false;
            try
            {
                // int.Parse throws on a non-numeric port, which lands in the catch below.
                this.socketCom = new SocketCommunicator(this.processSystem,
                    this.SocketIp.Text,
                    int.Parse(this.SocketPort.Text.Trim()));
                this.socketCom.StartSocketServiceHandler();
            }
            catch (Exception ex)
            {
                // A bad address or port, or a port in use: say so and offer the channels again.
                MessageBox.Show(ex.Message);
                this.PanelProcessGoal.Visibility = System.Windows.Visibility.Visible;
                this.PanelWebClient.Visibility = System.Windows.Visibility.Visible;
                this.StartSocketButton.IsEnabled = true;
                this.SocketIp.IsEnabled = true;
                this.SocketPort.IsEnabled = true;
            }
        }

        private void StartWebClientButton_Click(object sender, RoutedEventArgs e)
        {
            this.PanelProcessGoal.Visibility = System.Windows.Visibility.Hidden;
            this.PanelSocket.Visibility = System.Windows.Visibility.Hidden;
            this.StartWebClientButton.IsEnabled = false;
            this.WebServerAddress.IsEnabled = false;
            // The synchronizer works on the same process system instance as the buttons and the
            // socket channel.
            this.webserverCom = new WebserviceComunicator(this.processSystem,
                this.WebServerAddress.Text);
            this.webserverCom.StartWebServicesynchronizer();
        }

        private void ResetProcessButton_Click(object sender, RoutedEventArgs e)
        {
            this.processSystem.ResetProcess();
        }
    }
}
