using System;
using System.Collections.Generic;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Galaga.Core;
using UnityEngine;

namespace Pelsara.Galaga.UI
{
    /// <summary>
    /// Owns the screens under its GameObject, found by GameObject name. One screen is the current
    /// one, reached through ChangeScreenTo; others can be shown on top of it as overlays. A stack of
    /// screen names is what the Android back key goes back through.
    /// </summary>
    public class UIManager : MonoBehaviour
    {
        public delegate void ScreenChangedDelegate(UIBaseScreen previous, UIBaseScreen current);

        /// <summary>
        /// Raised after ChangeScreenTo; never for the first screen, so previous is never null.
        /// </summary>
        public event ScreenChangedDelegate OnScreenChangedEvent;

        [SerializeField]
        private string startScreenName = ScreenName.Menu;

        private readonly List<UIBaseScreen> screens = new List<UIBaseScreen>();
        private readonly List<string> screenStack = new List<string>();
        private UIBaseScreen currentScreen;
        private Action onBackButtonPressed;
        private bool backButtonBlocked;

        #region MonoBehaviour

        /// <summary>
        /// Registers this object as the UIManager service; ServiceReporter does not.
        /// </summary>
        protected virtual void Awake()
        {
            ServiceLocator.Instance.RegisterInstance<UIManager>(this);
            screens.AddRange(GetComponentsInChildren<UIBaseScreen>(true));
        }

        /// <summary>
        /// Runs after every Awake, so the screens' initializers find their services. Every screen
        /// is initialized and turned off before the start screen is shown.
        /// </summary>
        private void Start()
        {
            foreach (var screen in screens)
            {
                screen.InitializeScreen();
            }

            // Turned off without Hide, so no hide logic runs for screens that were never shown.
            foreach (var screen in screens)
            {
                screen.gameObject.SetActive(false);
            }

            ChangeScreenTo(startScreenName);
        }

        protected virtual void OnDestroy()
        {
            ServiceLocator.Instance.Remove<UIManager>();
        }

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                OnBackButtonPressed();
            }
        }

        #endregion

        #region Screens

        /// <summary>
        /// Hides every shown screen but the target and shows the target. The screen left is pushed on
        /// the back stack when useScreenStack is set; going to a screen already on the stack drops it
        /// and everything above it, and the start screen clears the stack.
        /// </summary>
        public virtual void ChangeScreenTo(UIBaseScreen targetScreen, bool useScreenStack = true)
        {
            var previousScreen = currentScreen;
            int stackIndex = screenStack.LastIndexOf(targetScreen.name);

            if (targetScreen.name == startScreenName)
            {
                screenStack.Clear();
            }
            else if (stackIndex >= 0)
            {
                screenStack.RemoveRange(stackIndex, screenStack.Count - stackIndex);
            }
            else if (useScreenStack && previousScreen != null && previousScreen != targetScreen)
            {
                screenStack.Add(previousScreen.name);
            }

            foreach (var screen in screens.ToArray())
            {
                if (screen != targetScreen && screen.gameObject.activeSelf)
                {
                    screen.Hide();
                }
            }

            currentScreen = targetScreen;
            targetScreen.Show();

            if (previousScreen != null && OnScreenChangedEvent != null)
            {
                OnScreenChangedEvent(previousScreen, targetScreen);
            }
        }

        /// <summary>
        /// Goes through the virtual overload, so subclasses see every screen change.
        /// </summary>
        public void ChangeScreenTo(string targetScreenName)
        {
            var screen = GetScreenByName(targetScreenName);
            if (screen != null)
            {
                ChangeScreenTo(screen);
            }
        }

        /// <summary>
        /// Shows a screen on top of the current one, without changing the current screen or the
        /// stack.
        /// </summary>
        public void ShowScreen(UIBaseScreen screen)
        {
            screen.Show();
        }

        public void ShowScreen(string screenName)
        {
            var screen = GetScreenByName(screenName);
            if (screen != null)
            {
                ShowScreen(screen);
            }
        }

        public void HideScreen(UIBaseScreen screen)
        {
            if (screen.gameObject.activeSelf)
            {
                screen.Hide();
            }
        }

        public void HideScreen(string screenName)
        {
            var screen = GetScreenByName(screenName);
            if (screen != null)
            {
                HideScreen(screen);
            }
        }

        public bool IsScreenShown(string screenName)
        {
            var screen = GetScreenByName(screenName);
            return screen != null && screen.gameObject.activeSelf;
        }

        /// <summary>
        /// Returns the screen whose GameObject has this name, or null with an error logged.
        /// </summary>
        public UIBaseScreen GetScreenByName(string screenName)
        {
            var screen = screens.Find(s => s != null && s.name == screenName);
            if (screen == null)
            {
                Debug.LogError("UIManager: no screen named " + screenName);
            }
            return screen;
        }

        #endregion

        #region Back button

        public void AddScreenToStack(string screenName)
        {
            screenStack.Add(screenName);
        }

        public void ClearScreenStack()
        {
            screenStack.Clear();
        }

        /// <summary>
        /// The handler replaces the stack for the back key until it is cleared.
        /// </summary>
        public void SetOnBackButtonPressed(Action onBackButtonPressed)
        {
            this.onBackButtonPressed = onBackButtonPressed;
        }

        public void ClearOnBackButtonPressedEvent()
        {
            onBackButtonPressed = null;
        }

        public void AllowBackButton()
        {
            backButtonBlocked = false;
        }

        public void BlockBackButton()
        {
            backButtonBlocked = true;
        }

        /// <summary>
        /// A blocked key does nothing; a set handler runs instead of the stack; otherwise the current
        /// screen is told where back leads, and the top of the stack is shown without pushing.
        /// </summary>
        private void OnBackButtonPressed()
        {
            if (backButtonBlocked)
            {
                return;
            }

            if (onBackButtonPressed != null)
            {
                onBackButtonPressed();
                return;
            }

            if (screenStack.Count == 0)
            {
                return;
            }

            string targetScreenName = screenStack[screenStack.Count - 1];
            var targetScreen = GetScreenByName(targetScreenName);
            if (targetScreen == null)
            {
                screenStack.RemoveAt(screenStack.Count - 1);
                return;
            }

            if (currentScreen != null)
            {
                currentScreen.OnBackPressed(targetScreenName);
            }
            ChangeScreenTo(targetScreen, false);
        }

        #endregion
    }
}
