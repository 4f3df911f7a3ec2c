// Stand-in for Unity's UnityEngine.Component, Behaviour and MonoBehaviour (the engine is not on these machines).
// Messages (Awake, OnEnable, Start, Update, ...) are sent by StandIn.Runtime through reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using StandIn;

namespace UnityEngine
{
    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject?.transform; }
        }

        public override string name
        {
            get { return gameObject != null ? gameObject.name : base.name; }
            set { gameObject.name = value; }
        }

        public string tag
        {
            get { return gameObject.tag; }
            set { gameObject.tag = value; }
        }

        public bool CompareTag(string tag)
        {
            return gameObject.CompareTag(tag);
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return gameObject.GetComponent(type);
        }

        public T[] GetComponents<T>()
        {
            return gameObject.GetComponents<T>();
        }

        public void GetComponents<T>(List<T> results)
        {
            gameObject.GetComponents(results);
        }

        public T GetComponentInChildren<T>()
        {
            return gameObject.GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return gameObject.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return gameObject.GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return gameObject.GetComponentsInChildren<T>(includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            return gameObject.GetComponentInParent<T>();
        }

        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            return gameObject.GetComponentsInParent<T>(includeInactive);
        }
    }

    public class Behaviour : Component
    {
        [SerializeField]
        private bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled != value)
                {
                    m_Enabled = value;
                    Runtime.EnabledChanged(this);
                }
            }
        }

        public bool isActiveAndEnabled
        {
            get { return m_Enabled && gameObject != null && gameObject.activeInHierarchy; }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;
        internal bool enableSent;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }

            return Runtime.StartCoroutine(this, routine);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            var routine = (IEnumerator)Runtime.FindMessage(GetType(), methodName).Invoke(this, null);
            return StartCoroutine(routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            Runtime.StopCoroutines(c => c == routine);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            Runtime.StopCoroutines(c => c.owner == this && c.routine == routine);
        }

        public void StopAllCoroutines()
        {
            Runtime.StopCoroutines(c => c.owner == this);
        }

        /// <summary>
        /// Invoke and InvokeRepeating run here as coroutines owned by this behaviour, so
        /// StopAllCoroutines cancels them too; in Unity, StopAllCoroutines leaves pending Invoke
        /// calls running.
        /// </summary>
        public void Invoke(string methodName, float time)
        {
            StartCoroutine(InvokeLater(methodName, time, -1f));
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            StartCoroutine(InvokeLater(methodName, time, repeatRate));
        }

        private IEnumerator InvokeLater(string methodName, float time, float repeatRate)
        {
            yield return new WaitForSeconds(time);
            do
            {
                Runtime.Send(this, methodName);
                if (repeatRate >= 0f)
                {
                    yield return new WaitForSeconds(repeatRate);
                }
            }
            while (repeatRate >= 0f);
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }
}
