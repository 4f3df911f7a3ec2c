/*
 * Starts the DeltaDNA SDK on construction and forwards events to it. It tags events with the app
 * version, raises logging to debug in debug builds, turns off three automatic SDK events and
 * always starts with the live environment key. UI interactions are sent as a uiInteraction event
 * with name, action and type parameters.
 */
namespace Pelsara.Implementation.GameAnalytic {
    using DeltaDNA;
    using UnityEngine;

    public class DeltaDnaGameAnalytic : GameAnalytic {
        public const string ENVIRONMENT_KEY_LIVE = "YOUR_DELTADNA_LIVE_ENVIRONMENT_KEY";
        public const string ENVIRONMENT_KEY_DEV = "YOUR_DELTADNA_DEV_ENVIRONMENT_KEY"; //Environment Key
        public const string COLLECT_URL = "http://collect8127glgwr.deltadna.net/collect/api";
        public const string ENGAGE_URL = "http://engage8127glgwr.deltadna.net";

        public DeltaDnaGameAnalytic() {
            DDNA.Instance.ClientVersion = Application.version;
            string ENVIRONMENT_KEY = ENVIRONMENT_KEY_LIVE;
            if (Debug.isDebugBuild) {
                DDNA.Instance.SetLoggingLevel(DeltaDNA.Logger.Level.DEBUG);
            }
            DDNA.Instance.Settings.OnFirstRunSendNewPlayerEvent = false;
            DDNA.Instance.Settings.OnInitSendClientDeviceEvent = false;
            DDNA.Instance.Settings.OnInitSendGameStartedEvent = false;
            // The settings above are applied before the SDK is started.
            DDNA.Instance.StartSDK(ENVIRONMENT_KEY, COLLECT_URL, ENGAGE_URL);
        }

        public override void RecordEvent(GameEvent targetEventBuilder) {
            DDNA.Instance.RecordEvent(targetEventBuilder);
        }

        public override void RecordEvent(string eventName) {
            DDNA.Instance.RecordEvent(eventName);
        }

        /// <summary>
        /// Shorthand for the common case: records the interaction as a click on a button.
        /// </summary>
        public void RecordUIEvent(string targetEventName) {
            this.RecordUIEvent(targetEventName, "click", "button");
        }

        public void RecordUIEvent(string targetEventName, string action, string type) {
            GameEvent newEvent = new GameEvent("uiInteraction");
            newEvent.AddParam("UIName", targetEventName);
            newEvent.AddParam("UIAction", action);
            newEvent.AddParam("UIType", type);
            this.RecordEvent(newEvent);
        }
    }
}
