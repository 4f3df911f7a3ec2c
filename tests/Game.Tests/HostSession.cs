using System;
using System.IO;
using Host;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Galaga.UI;
using StandIn;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The set-up the job tests share: a fresh host session (seed 1 unless given, PlayerPrefs in a temp folder) booted to the
    /// menu, torn down with the engine and the service locator after the test.
    /// </summary>
    public abstract class HostSession : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "host-tests-" + Guid.NewGuid().ToString("N"));
        protected readonly Session session;

        protected HostSession(int seed = 1)
        {
            ServiceLocator.Instance.RemoveAll();
            session = new Session(folder, seed);
            session.Wait(8f);
        }

        public void Dispose()
        {
            Engine.Reset();
            ServiceLocator.Instance.RemoveAll();
            Directory.Delete(folder, true);
        }

        protected static T Service<T>() where T : class
        {
            return ServiceLocator.Instance.GetService<T>();
        }

        /// <summary>Clicks the button at the path, which must answer nothing (it was there, active and interactable).</summary>
        protected void Click(string path)
        {
            Assert.Equal(string.Empty, session.Run("click " + path));
        }

        /// <summary>The menu's play button, then the intro, until the HUD shows.</summary>
        protected void Play()
        {
            Click("Canvas/UIManager/Menu/PlayButton");
            Assert.True(Service<UIManager>().IsScreenShown("Intro"));
            session.Wait(8f);
            Assert.True(Service<UIManager>().IsScreenShown("In Game"));
        }
    }
}
