/*
 * Analytics that accepts every event and records none, so callers keep working without an
 * analytics backend.
 */
namespace Pelsara.Implementation.GameAnalytic
{
    using DeltaDNA;

    public class NonSupportedGameAnalytic : GameAnalytic
    {
        public override void RecordEvent(GameEvent targetEventBuilder = null)
        {
        }

        public override void RecordEvent(string eventName)
        {
        }
    }
}
