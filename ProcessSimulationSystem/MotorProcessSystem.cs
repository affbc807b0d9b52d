/*
 * Connects a motor simulation to a digital front end. Callers set an 8-bit drive value, which is
 * converted to analog power. A background thread steps the motor, logs input, speed and position
 * to the console, and raises ProcessStateChangeEvent. Readers get speed and position back as
 * clamped digital codes. The digital input, analog input and two outputs are shared between
 * callers and the thread through locked value holders.
 */
using System;
using System.Threading;
using ProcessSimulationInterfaces;

namespace ProcessSimulationSystem {
    public class MotorProcessSystem : IMotorProcessSystem, IMotorProcessSystemSim {
        private const double K = 1; // 增益
        private const double Tau = 10; // 时间常数
        private const double T = 0.1; // 仿真算法的时间片
        private volatile bool stop = false; // 停止实时仿真线程的运行与否
        private Thread processThread;
        private MotorProcess motorProcess;
        public event ProcessStateChangeEventType ProcessStateChangeEvent;
        public void SetProcessStateChangeEvent(ProcessStateChangeEventType e) {
            // Assignment replaces every handler already attached through the event, rather than
            // adding one.
            ProcessStateChangeEvent = e;
        }
        public int SystemId { get; set; }
        public DigitalValue ProcessInputDigital { get; private set; }
        SimAnalogValue processInputAnalog { get; set; }
        public SimAnalogValue ProcessOutputAnalog { get; private set; }
        public SimAnalogValue ProcessxOutputAnalog { get; private set; }
        public MotorProcessSystem():this(K,Tau,T){ }
        /// <summary>
        /// 初始化的构造函数
        /// </summary>
        public MotorProcessSystem(double K, double Tau, double T) {
            this.ProcessInputDigital = new DigitalValue();
            this.processInputAnalog = new SimAnalogValue();
            this.ProcessOutputAnalog = new SimAnalogValue();
            this.ProcessxOutputAnalog = new SimAnalogValue();
            this.motorProcess = new MotorProcess(K, Tau, T, this.processInputAnalog, this.ProcessOutputAnalog, this.ProcessxOutputAnalog);
        }
        public void ResetProcess() {
            this.ProcessInputDigital.SetValue(0);
            this.processInputAnalog.SetValue(0);
            this.motorProcess.ResetProcessData();
        }
        public void SetNewProcessInput(int value) {
            ProcessInputDigital.SetValue(value);
            // The converted analog input takes effect at once, and the loop also reconverts the
            // digital value before every step.
            processInputAnalog.SetValue(AD_DA_Convert.DigitalInput2AnalogPower(ProcessInputDigital.GetValue()));
            ProcessStateChangeEvent?.Invoke(this);
        }
        public int GetProcessInput() {
            return ProcessInputDigital.GetValue();
        }
        public int GetProcessSpeed() {
            return AD_DA_Convert.AnalogSpeed2Digital(ProcessOutputAnalog.GetValue());
        }
        public int GetProcessPosition() {
            return AD_DA_Convert.AnalogPosition2Digital(ProcessxOutputAnalog.GetValue());
        }
        public void RunProcess() {
            // stop is volatile so that a write from another thread is seen by this loop.
            while (!stop) {
                // 数字处理模块的输出送给AD转换的数字量，经过D/A转换得到模拟量，然后送给过程处理系统中，得到过程处理的模拟量输出
                this.processInputAnalog.SetValue(AD_DA_Convert.DigitalInput2AnalogPower(ProcessInputDigital.GetValue()));
                this.motorProcess.RunMotorProcess4OneTimeslice();
                // 记录处理后的数据
                Console.WriteLine("i=" + this.processInputAnalog.GetValue().ToString("F8") + " o=" + this.ProcessOutputAnalog.GetValue().ToString("F8") + " ox=" + this.ProcessxOutputAnalog.GetValue().ToString("F8") + " ");
                ProcessStateChangeEvent?.Invoke(this);
                // Each iteration advances simulated time by T (0.1 s by default) but sleeps only 4
                // ms plus conversion and logging time, so the simulation runs faster than real
                // time.
                Thread.Sleep(4);
            }
        }
        /// <summary>
        /// 启动过程处理系统模块工作的方法，一旦该过程处理的实时仿真线程启动，该线程就会在后台不断地运行过程处理工作
        /// </summary>
        public void StartProcess() {
            // The null check makes repeated calls start only one thread, and as a background
            // thread it does not keep the process alive.
            if (this.processThread == null) {
                this.processThread = new Thread(RunProcess);
                this.processThread.IsBackground = true;
                this.processThread.Start();
            }
        }
    }
}
