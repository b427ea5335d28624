/*
 * Two-state Off/On setting; Off is zero and so the default value.
 */
namespace DeviceIO
{
    public enum AuxControls
    {
        Off,
        On
    }
}
