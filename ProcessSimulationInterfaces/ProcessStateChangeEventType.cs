/*
 * Callback signature; it receives a motor process system as its only argument.
 */
namespace ProcessSimulationInterfaces
{
    public delegate void ProcessStateChangeEventType(IMotorProcessSystem motorProcessSystem);
}
