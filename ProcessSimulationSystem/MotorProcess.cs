/*
 * Simulates a first-order motor lag one time slice at a time: each step reads the analog input,
 * updates speed with the exact discrete solution using precomputed coefficients, integrates speed
 * into position by the trapezoid rule, and writes both to the shared outputs. The constructor and
 * reset both zero the state and publish it.
 */
namespace ProcessSimulationSystem {
    /// <summary>
    /// 要解决的过程是如下微分方程描述的过程：
    /// Tau * Cn' = -Cn + K*Mn
    /// 当前时间为tn=nT,离散化得到：
    /// cn = e^(-t/Tau) * cn + K(1-e^(-t/Tau)) * Mn, 其中 t=tn-t(n-1)=T
    /// </summary>
    public class MotorProcess {
        private readonly double K; // 增益
        private double Tau; // 惯性时间系数
        private readonly double T; // 仿真算法的时间片
        private readonly double ExpTTau; // e^(-T/Tau)的缩写
        private readonly double K1Tau; // K*(1-e^(-T/Tau))
        private double Cxn; // 位置，由速度按梯形法则积分得到
        private double Cn; // 速度
        private double Mn; // 输入
        private readonly SimAnalogValue processInput; // 过程数据的数字输入与该模块数据输入之间的接口
        private readonly SimAnalogValue processOutput; // 过程数据的模拟输出
        private readonly SimAnalogValue processxOutput; // 过程处理后的模拟位置
        public MotorProcess(double K, double Tau, double T, SimAnalogValue processInput, SimAnalogValue processOuput, SimAnalogValue processxOuput) {
            this.processInput = processInput;
            this.processOutput = processOuput;
            this.processxOutput = processxOuput;
            this.K = K;
            this.Tau = Tau;
            this.T = T;
            // Example with Tau 10 and T 0.1: ExpTTau is e^-0.01, about 0.99005, and with K 1,
            // K1Tau is about 0.00995.
            this.ExpTTau = System.Math.Exp(-this.T/this.Tau);
            this.K1Tau = K*(1-ExpTTau);
            this.Cxn = 0;
            this.Cn = 0;
            this.Mn = processInput.GetValue();
            this.processOutput.SetValue(Cn);
            this.processxOutput.SetValue(Cxn);
        }
        public void ResetProcessData() {
            this.Cxn = 0;
            this.Cn = 0;
            this.Mn = processInput.GetValue();
            this.processOutput.SetValue(Cn);
            this.processxOutput.SetValue(Cxn);
        }
        public void RunMotorProcess4OneTimeslice() {
            this.Mn = processInput.GetValue();
            // Half of the trapezoid step uses the speed before the update and half uses it after,
            // so position gains T times the average of the old and new speed.
            this.Cxn += this.Cn * T / 2;
            this.Cn = ExpTTau*this.Cn+K1Tau*this.Mn;
            this.Cxn += this.Cn * T / 2;
            this.processOutput.SetValue(Cn);
            this.processxOutput.SetValue(Cxn);
        }
    }
}
