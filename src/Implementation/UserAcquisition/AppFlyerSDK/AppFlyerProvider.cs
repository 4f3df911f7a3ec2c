namespace Pelsara.Implementation.UserAcquisition.AppFlyerSDK
{
    /// <summary>
    /// User-acquisition tracking registered as a service; the game makes no calls to it, so it
    /// has no members.
    /// </summary>
    public abstract class AppFlyerProvider
    {
    }
}
