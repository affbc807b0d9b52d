/*
 * Checks the motor simulation at three levels: the running MotorProcessSystem, the AD_DA_Convert
 * scaling between digital and analog values, and a single MotorProcess step. Steps of the running
 * system happen on a background thread, so those tests poll or wait on the state change callback.
 * The others call the code directly.
 */
using System;
using System.Threading;
using ProcessSimulationInterfaces;
using ProcessSimulationSystem;
using Xunit;

namespace ProcessSimulation.Tests
{
    public class MotorProcessSystemTests
    {
        [Fact]
        public void StartedProcessRisesWithInputAndResetBringsItBackToZero()
        {
            IMotorProcessSystemSim system = new MotorProcessSystem();
            AutoResetEvent stateChanged = new AutoResetEvent(false);
            system.SetProcessStateChangeEvent(s => stateChanged.Set());
            system.StartProcess();
            system.SetNewProcessInput(50);

            // SpinUntil polls for up to 10 s, so a simulation that never moves fails instead of
            // hanging the run.
            Assert.True(SpinWait.SpinUntil(() => system.GetProcessSpeed() > 0 && system.GetProcessPosition() > 0, 10000));
            Assert.Equal(50, system.GetProcessInput());

            // Reset just after a step, while the simulation thread sleeps, as a click between steps would.
            Assert.True(stateChanged.WaitOne(1000));
            system.ResetProcess();
            Assert.Equal(0, system.GetProcessInput());
            Assert.Equal(0, system.GetProcessSpeed());
            Assert.Equal(0, system.GetProcessPosition());
        }

        /// <summary>
        /// Digital values are clamped to -128..127 and then scaled by 0.1. So 200 becomes 127 and
        /// gives 12.7, -200 becomes -128 and gives -12.8, and 50 stays as it is and gives 5.0.
        /// </summary>
        [Theory]
        [InlineData(200, 12.7)]
        [InlineData(-200, -12.8)]
        [InlineData(50, 5.0)]
        public void DigitalInputIsClampedThenScaledToAnalogPower(int digital, double analog)
        {
            Assert.Equal(analog, AD_DA_Convert.DigitalInput2AnalogPower(digital), 10);
        }

        /// <summary>
        /// 29 for 2.99 and -29 for -2.99 show that the scaled value is cut toward zero for both
        /// signs, since flooring would give -30.
        /// </summary>
        [Theory]
        [InlineData(20.0, 127)]
        [InlineData(-20.0, -128)]
        [InlineData(2.99, 29)]
        [InlineData(-2.99, -29)]
        public void AnalogSpeedIsScaledThenClampedAndTruncated(double analog, int digital)
        {
            Assert.Equal(digital, AD_DA_Convert.AnalogSpeed2Digital(analog));
        }

        [Theory]
        [InlineData(1000.0, 127)]
        [InlineData(-1000.0, -128)]
        [InlineData(104.9, 20)]
        public void AnalogPositionIsScaledThenClampedAndTruncated(double analog, int digital)
        {
            Assert.Equal(digital, AD_DA_Convert.AnalogPosition2Digital(analog));
        }

        [Fact]
        public void OneTimesliceFollowsTheDifferenceEquationAndTrapezoidPosition()
        {
            SimAnalogValue input = new SimAnalogValue();
            SimAnalogValue speed = new SimAnalogValue();
            SimAnalogValue position = new SimAnalogValue();
            // With input 5, the expected values trace speed(k+1) = e·speed(k) + 2·(1-e)·input with
            // e = exp(-0.1/10). Position adds the trapezoid (old + new speed)·0.1/2 each step.
            // After the first step this gives a speed of about 0.0995 and a position of about
            // 0.004975.
            MotorProcess process = new MotorProcess(2, 10, 0.1, input, speed, position);
            input.SetValue(5);

            process.RunMotorProcess4OneTimeslice();
            double e = Math.Exp(-0.1 / 10);
            double c1 = 2 * (1 - e) * 5;
            Assert.Equal(c1, speed.GetValue(), 10);
            Assert.Equal(c1 * 0.1 / 2, position.GetValue(), 10);

            process.RunMotorProcess4OneTimeslice();
            double c2 = e * c1 + 2 * (1 - e) * 5;
            Assert.Equal(c2, speed.GetValue(), 10);
            Assert.Equal(c1 * 0.1 / 2 + (c1 + c2) * 0.1 / 2, position.GetValue(), 10);
        }

        [Fact]
        public void RawInputStaysUnclampedWhileTheAnalogSideIsClamped()
        {
            MotorProcessSystem system = new MotorProcessSystem();
            int steps = 0;
            system.SetProcessStateChangeEvent(s => Interlocked.Increment(ref steps));
            // The input is set before the start, so the first step already sees 500, far above the
            // 127 clamp.
            system.SetNewProcessInput(500);
            system.StartProcess();

            // After 100 steps an unclamped power of 50 would drive the speed past 30; clamped at
            // 12.7 it stays below 12.7.
            Assert.True(SpinWait.SpinUntil(() => Volatile.Read(ref steps) > 100, 10000));
            Assert.Equal(500, system.GetProcessInput());
            Assert.InRange(system.ProcessOutputAnalog.GetValue(), 5.0, 12.7);
        }
    }
}
