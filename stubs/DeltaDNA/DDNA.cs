// Stand-in for the DeltaDNA analytics SDK (can't be had here): nothing leaves the machine. Every recorded event is
// kept, with a copy of its parameters, in DDNA.Instance.RecordedEvents for tests and the host to read.
using System;
using System.Collections.Generic;

namespace DeltaDNA
{
    public class DDNA
    {
        private static DDNA instance;
        private readonly List<GameEvent> recordedEvents = new List<GameEvent>();

        static DDNA()
        {
            StandIn.Engine.Resetting += () => instance = null;
        }

        private DDNA() { }

        public static DDNA Instance => instance ??= new DDNA();

        public string ClientVersion { get; set; }
        public Settings Settings { get; } = new Settings();
        public Logger.Level LoggingLevel { get; private set; } = Logger.Level.WARN;
        public bool HasStarted { get; private set; }
        public string EnvironmentKey { get; private set; }

        /// <summary>Events in the order they were recorded; each holds the parameters it had when recorded.</summary>
        public IReadOnlyList<GameEvent> RecordedEvents => recordedEvents;

        public void SetLoggingLevel(Logger.Level level) => LoggingLevel = level;

        public void StartSDK(string environmentKey, string collectURL, string engageURL)
        {
            EnvironmentKey = environmentKey;
            HasStarted = true;
        }

        public void RecordEvent(GameEvent gameEvent)
        {
            if (gameEvent == null) return;
            recordedEvents.Add(new GameEvent(gameEvent.Name, new Dictionary<string, object>(gameEvent.Parameters)));
        }

        public void RecordEvent(string eventName) => RecordEvent(new GameEvent(eventName));

        public static string GetCurrentTimestamp() => DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fff");
    }

    public class GameEvent
    {
        public GameEvent(string name) : this(name, new Dictionary<string, object>()) { }

        internal GameEvent(string name, Dictionary<string, object> parameters)
        {
            Name = name;
            Parameters = parameters;
        }

        public string Name { get; }
        public Dictionary<string, object> Parameters { get; }

        /// <summary>Adds a parameter; a key added again takes the later value.</summary>
        public GameEvent AddParam(string key, object value)
        {
            Parameters[key] = value;
            return this;
        }
    }

    public class Settings
    {
        public bool OnFirstRunSendNewPlayerEvent { get; set; } = true;
        public bool OnInitSendClientDeviceEvent { get; set; } = true;
        public bool OnInitSendGameStartedEvent { get; set; } = true;
    }

    public static class Logger
    {
        public enum Level { DEBUG, INFO, WARN, ERROR }
    }
}
