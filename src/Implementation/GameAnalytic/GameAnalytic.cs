/*
 * Declares the event-recording interface shared by the DeltaDNA-backed and no-op analytics
 * classes.
 */
namespace Pelsara.Implementation.GameAnalytic
{
    using DeltaDNA;

    public abstract class GameAnalytic
    {
        public abstract void RecordEvent(GameEvent targetEventBuilder = null);
        public abstract void RecordEvent(string eventName);
    }
}
