/*
 * Sound playback options, each a distinct bit, so Looping | Tracking combines to 5.
 */
namespace Pelsara.Framework.Audio
{
    public enum AudioOption
    {
        Looping = 1,
        Persistent = 2,
        Tracking = 4,
        UniqueSource = 8,
        AllowOverflow = 0x10,
        Sound_2D = 0x20,
        SingleInstance = 0x40
    }
}
