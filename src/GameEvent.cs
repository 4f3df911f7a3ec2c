/*
 * Base for a gameplay phase: the public StartGameEvent stores the completion callback and runs the
 * subclass start, and the subclass calls Complete to invoke it.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Galaga.Gameplay;
using Pelsara.Galaga.UI;
using System;
using UnityEngine;

public abstract class GameEvent : MonoBehaviour {
    protected Action completeCallback = null;
    protected ServiceReference<GameplayController> gameplayController;

    public void StartGameEvent(Action completeCallback) {
        this.completeCallback = completeCallback;
        StartGameEvent();
    }

    protected abstract void StartGameEvent();

    protected void Complete() {
        completeCallback();
    }
}
