using System;
using System.Collections.Generic;
using System.IO;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Galaga;
using Pelsara.Galaga.Gameplay.Effect;
using Pelsara.Galaga.Gameplay.Ship.Player;
using Pelsara.Galaga.StateMachine.Game;
using Pelsara.Galaga.StateMachine.Play;
using Pelsara.Implementation.Ads;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Engine")]
    public class ServiceLocatorTests
    {
        /// <summary>
        /// The process-wide singleton, so its entries carry over between tests unless they are
        /// cleared.
        /// </summary>
        private readonly ServiceLocator locator = ServiceLocator.Instance;

        /// <summary>
        /// xUnit builds a new instance for each test, so this runs before each one. It resets the
        /// engine, removes every locator entry and sets a fresh temporary folder as the persistent
        /// data path, so saved data from one test cannot reach another.
        /// </summary>
        public ServiceLocatorTests()
        {
            StandIn.Engine.Reset();
            locator.RemoveAll();
            StandIn.Engine.PersistentDataPath = Path.Combine(Path.GetTempPath(), "locator-tests-" + Guid.NewGuid());
        }

        /// <summary>Registers what a scene needs as ServiceReporter does, and removes it on unload.</summary>
        private class GameStateReporter : BaseServiceReporter
        {
            /// <summary>
            /// Puts a new GameStateMachine under its own type, which is the key that
            /// GetService&lt;GameStateMachine&gt; and ServiceReference lookups use.
            /// </summary>
            protected override void RegisterServices(ServiceLocator serviceLocator)
            {
                ServiceLocator.Instance.RegisterInstance(new GameStateMachine());
            }

            /// <summary>
            /// Removing by type leaves no GameStateMachine entry, which the end of the first test
            /// relies on.
            /// </summary>
            protected override void RemoveServices(ServiceLocator serviceLocator)
            {
                ServiceLocator.Instance.Remove<GameStateMachine>();
            }
        }

        [Fact]
        public void ReporterRegistersBeforeTheSceneAwakesAndRemovesOnUnload()
        {
            // The ship's OnEnable reads the game state; it is built before the reporter, yet runs after it.
            StandIn.Engine.RegisterScene("Main", () =>
            {
                new GameObject("Ship").AddComponent<PlayerShipMenuAnimation>();
                new GameObject("Services").AddComponent<GameStateReporter>();
            });
            // An empty scene whose only use is to make Main unload.
            StandIn.Engine.RegisterScene("Other", () => { });
            StandIn.Engine.LoadScene("Main");
            // No errors means the ship found the game state even though its object was created
            // first.
            Assert.Empty(StandIn.Engine.Errors);

            // PlayStateMachine's unassigned ServiceReference field finds the registered game machine.
            var gameStateMachine = locator.GetService<GameStateMachine>();
            var playStateMachine = new PlayStateMachine();
            playStateMachine.Start();
            gameStateMachine.Start();
            gameStateMachine.DoTransition<InitializeGameTransition>();
            // The play transition throws while the game machine has only been initialized, and
            // succeeds once StartGameTransition has run.
            Assert.Throws<InvalidOperationException>(() => playStateMachine.DoTransition<IntroCompletePlayTransition>());
            gameStateMachine.DoTransition<StartGameTransition>();
            playStateMachine.DoTransition<IntroCompletePlayTransition>();
            Assert.IsType<IntroDonePlayState>(playStateMachine.CurrentState);

            // Loading Other unloads Main, so the reporter removes the game machine.
            StandIn.Engine.LoadScene("Other");
            var reference = new ServiceLocator.ServiceReference<GameStateMachine>();
            Assert.Null(reference.Reference);
            Assert.False(reference.Exists);
            // A reference made after removal finds nothing registered, yet its CachedReference is
            // still the earlier machine. That cache survives removal and is not tied to one
            // reference object.
            Assert.Same(gameStateMachine, reference.CachedReference);
        }

        [Fact]
        public void LocatorBuiltApplicationServicesRelaysPauseAcrossSceneLoadsUntilRemoved()
        {
            StandIn.Engine.RegisterScene("Main", () => { });
            // Registered by type and implementation, so the locator creates the
            // ApplicationServices object itself instead of receiving an instance.
            locator.Register<ApplicationServices, ApplicationServices>();
            locator.RegisterInstance<RewardedVideoAdProvider>(new SupersonicRewardedVideoAdProvider());
            StandIn.Engine.LoadScene("Main");

            // Engine pause and resume reach Supersonic.Agent through the services the locator
            // built.
            StandIn.Engine.ApplicationPause(true);
            Assert.True(Supersonic.Agent.IsPaused);
            StandIn.Engine.ApplicationPause(false);
            Assert.False(Supersonic.Agent.IsPaused);
            // Keys are exact: the provider is found under the type it was registered with only.
            Assert.Null(locator.GetService<SupersonicRewardedVideoAdProvider>());
            Assert.IsType<SupersonicRewardedVideoAdProvider>(locator.GetService<RewardedVideoAdProvider>());

            locator.Remove<ApplicationServices>();
            // Removing the entry also destroys its scene object.
            Assert.Null(UnityEngine.Object.FindObjectOfType<ApplicationServices>());
        }

        [Fact]
        public void WaitForInstanceCallsBackNowOrOnRegistration()
        {
            var reference = new ServiceReference<GameStateMachine>();
            var received = new List<GameStateMachine>();
            reference.WaitForInstance(received.Add);
            // Nothing is registered yet, so the callback is kept rather than called.
            Assert.Empty(received);

            var gameStateMachine = new GameStateMachine();
            locator.RegisterInstance(gameStateMachine);
            reference.WaitForInstance(received.Add);
            // There are two entries because the pending callback fires on registration and the
            // second WaitForInstance call answers at once.
            Assert.Equal(new[] { gameStateMachine, gameStateMachine }, received);
        }

        [Fact]
        public void NullServiceStandsInUntilARealOneAndIdsAreSeparateKeys()
        {
            locator.RegisterNullService<RewardedVideoAdProvider, NonSupportedRewardedVideoAdProvider>();
            // With only the null service registered, the lookup returns the NonSupported provider.
            Assert.IsType<NonSupportedRewardedVideoAdProvider>(locator.GetService<RewardedVideoAdProvider>());

            locator.Register<ApplicationServices, ApplicationServices>();
            locator.Register<RewardedVideoAdProvider, SupersonicRewardedVideoAdProvider>("ads");
            Assert.IsType<SupersonicRewardedVideoAdProvider>(locator.GetService<RewardedVideoAdProvider>("ads"));
            // The id "ads" is a separate key, so the lookup without an id still yields the null
            // service.
            Assert.IsType<NonSupportedRewardedVideoAdProvider>(locator.GetService<RewardedVideoAdProvider>());

            // Remove<T, C> removes only an entry implemented by C.
            locator.Remove<RewardedVideoAdProvider, NonSupportedRewardedVideoAdProvider>("ads");
            Assert.IsType<SupersonicRewardedVideoAdProvider>(locator.GetService<RewardedVideoAdProvider>("ads"));
            locator.Remove<RewardedVideoAdProvider, SupersonicRewardedVideoAdProvider>("ads");
            // With the "ads" entry gone, the lookup falls back to the null service rather than to
            // null.
            Assert.IsType<NonSupportedRewardedVideoAdProvider>(locator.GetService<RewardedVideoAdProvider>("ads"));
            // GameStateMachine has no entry and no null service. Passing false makes the lookup
            // throw instead of returning null as it does elsewhere.
            Assert.Throws<InvalidOperationException>(() => locator.GetService<GameStateMachine>(false));
        }

        [Fact]
        public void PrefabServiceIsInstantiatedOnceOnFirstRequest()
        {
            var prefab = new GameObject("Prefab");
            prefab.AddComponent<ApplicationServices>();
            StandIn.Engine.MarkPrefab(prefab);
            locator.RegisterPrefab<ApplicationServices>(prefab);
            // Registering a prefab creates nothing yet, and the prefab itself is not found as a
            // scene object.
            Assert.Null(UnityEngine.Object.FindObjectOfType<ApplicationServices>());

            var service = locator.GetService<ApplicationServices>();
            // The first lookup instantiates the prefab, and the service sits on the clone, not on
            // the prefab.
            Assert.NotSame(prefab, service.gameObject);
            // Later lookups return that same instance, and it is the one found in the scene.
            Assert.Same(service, locator.GetService<ApplicationServices>());
            Assert.Same(service, UnityEngine.Object.FindObjectOfType<ApplicationServices>());
        }
    }
}
