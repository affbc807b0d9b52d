/*
 * Motor process contract: set and read an integer input; read speed and position.
 */
namespace ProcessSimulationInterfaces
{
    public interface IMotorProcessSystem
    {
        int SystemId { get; set; }
        void SetNewProcessInput(int value);
        int GetProcessInput();
        int GetProcessSpeed();
        int GetProcessPosition();
    }
}
