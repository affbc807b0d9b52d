/*
 * Adds a state-change callback plus start and reset controls to the motor process.
 */
namespace ProcessSimulationInterfaces
{
    public interface IMotorProcessSystemSim : IMotorProcessSystem
    {
        void SetProcessStateChangeEvent(ProcessStateChangeEventType e);
        void StartProcess();
        void ResetProcess();
    }
}
