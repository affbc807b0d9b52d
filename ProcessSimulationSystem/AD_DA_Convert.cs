/*
 * Converts between the motor's analog values and signed 8-bit codes: a digital input is clamped to
 * -128..127 and scaled by 0.1 into analog power, while analog speed and position are scaled by
 * their factors, clamped, truncated toward zero and delayed 1 ms to model conversion time.
 */
using System.Threading;

namespace ProcessSimulationSystem {
    public class AD_DA_Convert {
        private const int Analog2DigitalDelayTime = 1; // 假设一个AD转换数字信号的延迟时间为1
        private const double speedMeasuringFactor=10;
        private const double positionMeasuringFactor = 0.2;
        public static double DigitalInput2AnalogPower(int digitalvalue) {
            if (digitalvalue < -128) digitalvalue = -128;
            else if (digitalvalue > 127) digitalvalue = 127;
            return digitalvalue*0.1;
        }
        public static int AnalogSpeed2Digital(double analogValue) {
            analogValue *= speedMeasuringFactor;
            if (analogValue < -128) analogValue = -128;
            else if (analogValue > 127) analogValue = 127;
            Thread.Sleep(Analog2DigitalDelayTime);
            // Example: speed 3.47 becomes 34.7 and returns 34, while -20 becomes -200 and is
            // clamped to -128.
            return (int)analogValue;
        }
        public static int AnalogPosition2Digital(double analogValue) {
            analogValue *= positionMeasuringFactor;
            if (analogValue < -128) analogValue = -128;
            else if (analogValue > 127) analogValue = 127;
            Thread.Sleep(Analog2DigitalDelayTime);
            return (int)analogValue;
        }
    }
}
