/*
 * Iris modes and moves; Auto is zero and so the default value.
 */
namespace DeviceIO
{
    public enum IrisControls
    {
        Auto,
        Manual,
        Open,
        Close,
        Stop
    }
}
