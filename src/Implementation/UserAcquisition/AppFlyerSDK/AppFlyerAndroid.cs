namespace Pelsara.Implementation.UserAcquisition.AppFlyerSDK
{
    /// <summary>
    /// The Android user-acquisition provider ServiceReporter registers.
    /// </summary>
    public class AppFlyerAndroid : AppFlyerProvider
    {
    }
}
