/*
 * Focus modes and moves; Auto is zero and so the default value.
 */
namespace DeviceIO
{
    public enum FocusControls
    {
        Auto,
        Manual,
        Near,
        Far,
        Stop
    }
}
