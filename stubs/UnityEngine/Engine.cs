// Stand-in for the Unity engine's player loop (the engine is not on these machines). StandIn.Engine is what the host
// and the tests drive: frames, scenes, prefabs, input and resets. StandIn.Runtime does the engine's work: object
// registry, messages by reflection, activation, destruction, coroutines, Instantiate and scene loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Object = UnityEngine.Object;

namespace StandIn
{
    /// <summary>The host's side of the stand-in engine.</summary>
    public static class Engine
    {
        internal static event Action EarlyUpdate;
        internal static event Action PostUpdate;
        internal static event Action PhysicsStep;
        internal static event Action PostLateUpdate;
        internal static event Action Resetting;

        internal static Vector3 PointerPosition;
        internal static bool PointerHeld;
        internal static bool PointerPressedThisFrame;
        internal static bool PointerReleasedThisFrame;
        internal static bool PointerMovedThisFrame;
        internal static readonly HashSet<KeyCode> HeldKeys = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> KeysDownThisFrame = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> KeysUpThisFrame = new HashSet<KeyCode>();

        public static string PersistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "standin-persistent");
        public static int ScreenWidth { get; set; } = 1080;
        public static int ScreenHeight { get; set; } = 1920;

        /// <summary>Exceptions thrown by the game's messages and coroutines; logged and kept, as Unity goes on.</summary>
        public static List<Exception> Errors { get; } = new List<Exception>();

        /// <summary>Runs one frame of dt seconds.</summary>
        public static void Tick(float dt)
        {
            UnityEngine.Time.Advance(dt);
            EarlyUpdate?.Invoke();
            Runtime.RunStarts();
            Runtime.SendToAll("Update");
            Runtime.StepCoroutines(false);
            PostUpdate?.Invoke();
            // Physics steps once per frame here, after Update and the coroutine pass; Unity runs
            // its fixed-step physics, with FixedUpdate, before Update, zero or more times per
            // frame.
            PhysicsStep?.Invoke();
            Runtime.SendToAll("LateUpdate");
            PostLateUpdate?.Invoke();
            Runtime.StepCoroutines(true);
            Runtime.ProcessDestroys();
            Runtime.ProcessSceneLoad();
            PointerPressedThisFrame = PointerReleasedThisFrame = PointerMovedThisFrame = false;
            KeysDownThisFrame.Clear();
            KeysUpThisFrame.Clear();
        }

        public static void RegisterScene(string name, Action build)
        {
            Runtime.RegisterScene(name, build);
        }

        /// <summary>Loads a registered scene now (the host's first scene).</summary>
        public static void LoadScene(string name)
        {
            Runtime.LoadSceneNow(name);
        }

        public static string ActiveScene
        {
            get { return Runtime.ActiveScene; }
        }

        /// <summary>Marks an object as a prefab: it and its children stay out of the scene; only clones live.</summary>
        public static void MarkPrefab(GameObject gameObject)
        {
            gameObject.isPrefab = true;
        }

        public static bool IsPrefab(GameObject gameObject)
        {
            return gameObject.transform.root.gameObject.isPrefab;
        }

        public static void PointerDown(Vector2 screenPosition)
        {
            PointerPosition = screenPosition;
            PointerHeld = PointerPressedThisFrame = true;
        }

        public static void PointerMove(Vector2 screenPosition)
        {
            PointerPosition = screenPosition;
            PointerMovedThisFrame = true;
        }

        public static void PointerUp()
        {
            PointerHeld = false;
            PointerReleasedThisFrame = true;
        }

        public static void KeyDown(KeyCode key)
        {
            HeldKeys.Add(key);
            KeysDownThisFrame.Add(key);
        }

        public static void KeyUp(KeyCode key)
        {
            HeldKeys.Remove(key);
            KeysUpThisFrame.Add(key);
        }

        public static void ApplicationPause(bool paused)
        {
            Runtime.SendToAll("OnApplicationPause", paused);
        }

        public static void ApplicationQuit()
        {
            Runtime.SendToAll("OnApplicationQuit");
        }

        /// <summary>Forgets every object, scene, coroutine and input state, and resets time (for tests).</summary>
        public static void Reset()
        {
            Runtime.Reset();
            UnityEngine.Time.Reset();
            PointerPosition = Vector3.zero;
            PointerHeld = PointerPressedThisFrame = PointerReleasedThisFrame = PointerMovedThisFrame = false;
            HeldKeys.Clear();
            KeysDownThisFrame.Clear();
            KeysUpThisFrame.Clear();
            Errors.Clear();
            Resetting?.Invoke();
        }
    }

    /// <summary>The engine's work behind the UnityEngine stand-in types.</summary>
    internal static class Runtime
    {
        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();
        private static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        private static readonly List<string> sceneOrder = new List<string>();
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        private static int suppressMessages;
        private static string pendingScene;

        internal static string ActiveScene { get; private set; }

        internal static void Reset()
        {
            // As when Unity unloads everything: references kept in static fields now compare equal to null.
            foreach (GameObject gameObject in objects)
            {
                gameObject.isDestroyed = true;
                gameObject.components.ForEach(c => c.isDestroyed = true);
            }

            objects.Clear();
            coroutines.Clear();
            pendingDestroys.Clear();
            sceneBuilders.Clear();
            sceneOrder.Clear();
            suppressMessages = 0;
            pendingScene = null;
            ActiveScene = null;
        }

        #region Registry

        internal static void Register(GameObject gameObject)
        {
            objects.Add(gameObject);
        }

        internal static IEnumerable<GameObject> LiveObjects()
        {
            return objects.Where(go => !go.isDestroyed && !Engine.IsPrefab(go)).ToList();
        }

        internal static IEnumerable<T> Live<T>() where T : Component
        {
            return LiveOf(typeof(T)).Cast<T>();
        }

        internal static IEnumerable<Component> LiveOf(Type type)
        {
            return LiveObjects().SelectMany(go => go.LiveComponents()).Where(type.IsInstanceOfType).ToList();
        }

        internal static bool IsActive(Component component)
        {
            return component && component.gameObject.activeInHierarchy && (!(component is Behaviour behaviour) || behaviour.enabled);
        }

        private static bool Suppressed(GameObject gameObject)
        {
            return suppressMessages > 0 || gameObject.isDestroyed || Engine.IsPrefab(gameObject);
        }

        #endregion

        #region Messages

        internal static MethodInfo FindMessage(Type type, string message)
        {
            if (!messages.TryGetValue((type, message), out MethodInfo method))
            {
                for (Type current = type; method == null && current != null && current != typeof(MonoBehaviour) && current != typeof(ScriptableObject); current = current.BaseType)
                {
                    method = current.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == message && !m.IsGenericMethodDefinition);
                }

                messages[(type, message)] = method;
            }

            return method;
        }

        /// <summary>Calls a message on one object if it has it; exceptions are logged and kept, as in Unity.</summary>
        internal static void Send(object target, string message, params object[] args)
        {
            MethodInfo method = FindMessage(target.GetType(), message);
            if (method == null)
            {
                return;
            }

            ParameterInfo[] parameters = method.GetParameters();
            if (parameters.Length > args.Length)
            {
                return;
            }

            try
            {
                object result = method.Invoke(target, parameters.Length == 0 ? null : args.Take(parameters.Length).ToArray());
                // Any message that returns an IEnumerator is started as a coroutine here; Unity
                // does this for Start but not for Awake or Update.
                if (result is IEnumerator routine && target is MonoBehaviour behaviour)
                {
                    StartCoroutine(behaviour, routine);
                }
            }
            catch (TargetInvocationException exception)
            {
                Report(exception.InnerException);
            }
        }

        internal static void Report(Exception exception)
        {
            Engine.Errors.Add(exception);
            UnityEngine.Debug.LogException(exception);
        }

        internal static void SendToObject(GameObject gameObject, string message, bool includeDisabled, params object[] args)
        {
            if (Suppressed(gameObject))
            {
                return;
            }

            foreach (MonoBehaviour behaviour in gameObject.LiveComponents().OfType<MonoBehaviour>().ToList())
            {
                if (includeDisabled || behaviour.enabled && gameObject.activeInHierarchy)
                {
                    Send(behaviour, message, args);
                }
            }
        }

        internal static void SendToAll(string message, params object[] args)
        {
            foreach (MonoBehaviour behaviour in ActiveBehaviours(message))
            {
                if (IsActive(behaviour))
                {
                    Send(behaviour, message, args);
                }
            }
        }

        private static List<MonoBehaviour> ActiveBehaviours(string message)
        {
            return LiveObjects().Where(go => go.activeInHierarchy)
                .SelectMany(go => go.LiveComponents().OfType<MonoBehaviour>())
                .Where(b => b.enabled && FindMessage(b.GetType(), message) != null)
                .OrderBy(b => OrderOf(b.GetType()))
                .ToList();
        }

        private static int OrderOf(Type type)
        {
            return type.GetCustomAttribute<DefaultExecutionOrder>(true)?.order ?? 0;
        }

        internal static void RunStarts()
        {
            foreach (MonoBehaviour behaviour in LiveObjects().Where(go => go.activeInHierarchy)
                         .SelectMany(go => go.LiveComponents().OfType<MonoBehaviour>())
                         .Where(b => b.enabled && b.awoken && !b.started)
                         .OrderBy(b => OrderOf(b.GetType())).ToList())
            {
                if (IsActive(behaviour) && !behaviour.started)
                {
                    behaviour.started = true;
                    Send(behaviour, "Start");
                }
            }
        }

        #endregion

        #region Activation and destruction

        internal static void ComponentAdded(Component component)
        {
            if (component is MonoBehaviour && !Suppressed(component.gameObject) && component.gameObject.activeInHierarchy)
            {
                Activate(component.gameObject, false);
            }
        }

        internal static void ActiveChanged(GameObject gameObject, bool wasActive)
        {
            bool isActive = gameObject.activeInHierarchy;
            if (isActive && !wasActive)
            {
                Activate(gameObject, true);
            }
            else if (!isActive && wasActive)
            {
                Deactivate(gameObject);
            }
        }

        internal static void EnabledChanged(Behaviour behaviour)
        {
            if (!(behaviour is MonoBehaviour mono) || !mono.gameObject.activeInHierarchy || Suppressed(mono.gameObject) || !mono.awoken)
            {
                return;
            }

            if (mono.enabled && !mono.enableSent)
            {
                mono.enableSent = true;
                Send(mono, "OnEnable");
            }
            else if (!mono.enabled && mono.enableSent)
            {
                mono.enableSent = false;
                Send(mono, "OnDisable");
            }
        }

        /// <summary>Awake (once) and OnEnable for the behaviours of an object that is now active.</summary>
        private static void Activate(GameObject gameObject, bool withChildren)
        {
            if (Suppressed(gameObject))
            {
                return;
            }

            foreach (MonoBehaviour behaviour in gameObject.LiveComponents().OfType<MonoBehaviour>().ToList())
            {
                AwakeAndEnable(behaviour);
            }

            if (withChildren)
            {
                foreach (Transform child in gameObject.transform.children.ToList())
                {
                    if (child.gameObject.activeSelf && gameObject.activeInHierarchy)
                    {
                        Activate(child.gameObject, true);
                    }
                }
            }
        }

        private static void AwakeAndEnable(MonoBehaviour behaviour)
        {
            if (!behaviour || !behaviour.gameObject.activeInHierarchy)
            {
                return;
            }

            if (!behaviour.awoken)
            {
                behaviour.awoken = true;
                Send(behaviour, "Awake");
            }

            if (behaviour && behaviour.enabled && !behaviour.enableSent && behaviour.gameObject.activeInHierarchy)
            {
                behaviour.enableSent = true;
                Send(behaviour, "OnEnable");
            }
        }

        private static void Deactivate(GameObject gameObject)
        {
            foreach (GameObject member in gameObject.Hierarchy(true).ToList())
            {
                foreach (MonoBehaviour behaviour in member.LiveComponents().OfType<MonoBehaviour>().ToList())
                {
                    StopCoroutines(c => c.owner == behaviour);
                    if (behaviour.enableSent)
                    {
                        behaviour.enableSent = false;
                        Send(behaviour, "OnDisable");
                    }
                }
            }
        }

        /// <summary>Awake and OnEnable, in execution order, for every active behaviour not yet awake (after a scene load).</summary>
        private static void AwakePass()
        {
            foreach (MonoBehaviour behaviour in LiveObjects().Where(go => go.activeInHierarchy)
                         .SelectMany(go => go.LiveComponents().OfType<MonoBehaviour>())
                         .Where(b => !b.awoken)
                         .OrderBy(b => OrderOf(b.GetType())).ToList())
            {
                AwakeAndEnable(behaviour);
            }
        }

        internal static void ScheduleDestroy(Object target, float delay)
        {
            pendingDestroys.Add(new KeyValuePair<Object, float>(target, UnityEngine.Time.time + delay));
        }

        internal static void ProcessDestroys()
        {
            foreach (KeyValuePair<Object, float> due in pendingDestroys.Where(p => p.Value <= UnityEngine.Time.time).ToList())
            {
                pendingDestroys.Remove(due);
                DestroyNow(due.Key);
            }
        }

        internal static void DestroyNow(Object target)
        {
            if (!target)
            {
                return;
            }

            if (target is GameObject gameObject)
            {
                DestroyGameObject(gameObject);
            }
            else if (target is Transform transform)
            {
                // Destroying a Transform removes its whole GameObject here; Unity refuses to
                // destroy a Transform component and logs an error instead.
                DestroyGameObject(transform.gameObject);
            }
            else if (target is Component component)
            {
                if (component is MonoBehaviour behaviour)
                {
                    StopCoroutines(c => c.owner == behaviour);
                    if (behaviour.enableSent)
                    {
                        behaviour.enableSent = false;
                        Send(behaviour, "OnDisable");
                    }

                    if (behaviour.awoken)
                    {
                        Send(behaviour, "OnDestroy");
                    }
                }

                component.isDestroyed = true;
                component.gameObject.components.Remove(component);
            }
            else
            {
                // Other objects, such as a ScriptableObject, are only flagged as destroyed here;
                // Unity also sends a ScriptableObject OnDisable and OnDestroy.
                target.isDestroyed = true;
            }
        }

        private static void DestroyGameObject(GameObject gameObject)
        {
            if (gameObject.activeInHierarchy)
            {
                Deactivate(gameObject);
            }

            List<GameObject> members = gameObject.Hierarchy(true).ToList();
            foreach (MonoBehaviour behaviour in members.SelectMany(go => go.LiveComponents().OfType<MonoBehaviour>()).ToList())
            {
                StopCoroutines(c => c.owner == behaviour);
                if (behaviour.awoken)
                {
                    Send(behaviour, "OnDestroy");
                }
            }

            gameObject.transform.parent?.children.Remove(gameObject.transform);
            foreach (GameObject member in members)
            {
                foreach (Component component in member.components)
                {
                    component.isDestroyed = true;
                }

                member.isDestroyed = true;
                objects.Remove(member);
            }
        }

        #endregion

        #region Coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        internal static void StopCoroutines(Func<Coroutine, bool> which)
        {
            foreach (Coroutine coroutine in coroutines.Where(which).ToList())
            {
                coroutine.done = true;
                coroutines.Remove(coroutine);
            }
        }

        internal static void StepCoroutines(bool endOfFrame)
        {
            foreach (Coroutine coroutine in coroutines.ToList())
            {
                // A coroutine that was stepped in the Update pass is not stepped again in the same
                // frame, so one that yields WaitForEndOfFrame there misses this frame's end pass;
                // in Unity it resumes at the end of the same frame.
                if (!coroutine.done && coroutine.lastStepFrame != UnityEngine.Time.frameCount && (coroutine.waitingFor is WaitForEndOfFrame) == endOfFrame && Ready(coroutine))
                {
                    Step(coroutine);
                }
            }
        }

        private static bool Ready(Coroutine coroutine)
        {
            switch (coroutine.waitingFor)
            {
                case WaitForSeconds _:
                    return UnityEngine.Time.time >= coroutine.resumeAt;
                case CustomYieldInstruction custom:
                    return !custom.keepWaiting;
                case Coroutine other:
                    return other.done;
                // WaitForFixedUpdate, null and any other yielded value land here and resume in the
                // next frame's Update pass; Unity resumes WaitForFixedUpdate after the next fixed
                // physics step.
                default:
                    return true;
            }
        }

        private static void Step(Coroutine coroutine)
        {
            coroutine.lastStepFrame = UnityEngine.Time.frameCount;
            bool more;
            try
            {
                more = coroutine.routine.MoveNext();
            }
            catch (Exception exception)
            {
                Report(exception);
                more = false;
            }

            if (!more)
            {
                coroutine.done = true;
                coroutines.Remove(coroutine);
                return;
            }

            object yielded = coroutine.routine.Current;
            if (yielded is WaitForSeconds wait)
            {
                coroutine.resumeAt = UnityEngine.Time.time + wait.seconds;
            }
            else if (yielded is IEnumerator nested && !(yielded is CustomYieldInstruction))
            {
                yielded = StartCoroutine(coroutine.owner, nested);
            }

            coroutine.waitingFor = yielded;
        }

        #endregion

        #region Instantiate

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (!original)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }

            var map = new Dictionary<Object, Object>();
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                map[original] = copy;
                CopyFields(original, copy, map, 0);
                copy.name = original.name + "(Clone)";
                return copy;
            }

            GameObject clone;
            suppressMessages++;
            try
            {
                clone = CloneHierarchy(source, map);
                foreach (KeyValuePair<Object, Object> pair in map.ToList())
                {
                    if (pair.Key is Component && !(pair.Key is Transform))
                    {
                        CopyFields(pair.Key, pair.Value, map, 0);
                    }
                }

                clone.name = source.name + "(Clone)";
                Transform cloneTransform = clone.transform;
                cloneTransform.position = source.transform.position;
                cloneTransform.rotation = source.transform.rotation;
                if (parent != null)
                {
                    cloneTransform.SetParent(parent, worldPositionStays);
                    if (!worldPositionStays)
                    {
                        cloneTransform.localPosition = source.transform.localPosition;
                        cloneTransform.localRotation = source.transform.localRotation;
                    }
                }

                if (position.HasValue)
                {
                    cloneTransform.position = position.Value;
                    cloneTransform.rotation = rotation.Value;
                }
            }
            finally
            {
                suppressMessages--;
            }

            if (clone.activeInHierarchy)
            {
                Activate(clone, true);
            }

            return map[original];
        }

        private static GameObject CloneHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            var clone = new GameObject(source.name) { layer = source.layer, tag = source.tag };
            map[source] = clone;
            if (source.transform is RectTransform)
            {
                clone.AddComponent(typeof(RectTransform));
            }

            Transform from = source.transform, to = clone.transform;
            to.localPosition = from.localPosition;
            to.localRotation = from.localRotation;
            to.localScale = from.localScale;
            map[from] = to;
            foreach (Component component in source.LiveComponents().Skip(1))
            {
                var copy = (Component)Activator.CreateInstance(component.GetType(), true);
                clone.Attach(copy);
                map[component] = copy;
            }

            foreach (Transform child in from.children)
            {
                GameObject childClone = CloneHierarchy(child.gameObject, map);
                childClone.transform.SetParent(to, false);
                childClone.SetActive(child.gameObject.activeSelf);
            }

            clone.SetActive(source.activeSelf);
            if (source.transform is RectTransform)
            {
                CopyFields(from, to, map, 0);
            }

            return clone;
        }

        private static readonly HashSet<Type> EngineBases = new HashSet<Type>
        {
            typeof(Object), typeof(Component), typeof(MonoBehaviour), typeof(Transform), typeof(ScriptableObject)
        };

        /// <summary>Copies the fields Unity serializes (public or [SerializeField]) of every class of the object.</summary>
        internal static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth)
        {
            for (Type type = source.GetType(); type != null && !EngineBases.Contains(type); type = type.BaseType)
            {
                foreach (FieldInfo field in SerializedFields(type))
                {
                    object value = CopyValue(field.GetValue(source), field.FieldType, map, depth, out bool copied);
                    if (copied)
                    {
                        field.SetValue(target, value);
                    }
                }
            }
        }

        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            return type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                .Where(f => !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)));
        }

        private static object CopyValue(object value, Type type, Dictionary<Object, Object> map, int depth, out bool copied)
        {
            copied = true;
            // A null field of a [Serializable] class, array or List type stays null in the clone
            // here; Unity's serializer does not keep null for these and gives the clone an empty
            // instance or collection.
            if (value == null || value is string || type.IsPrimitive || type.IsEnum)
            {
                return value;
            }

            if (value is Object unityObject)
            {
                return map.TryGetValue(unityObject, out Object mapped) ? mapped : value;
            }

            // Arrays and lists are copied element by element even when nested, as an array of
            // arrays or a list of lists; Unity's serializer skips such nested collections.
            if (value is Array array)
            {
                Type elementType = type.GetElementType() ?? value.GetType().GetElementType();
                Array result = Array.CreateInstance(elementType, array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    result.SetValue(CopyValue(array.GetValue(i), elementType, map, depth, out _), i);
                }

                return result;
            }

            Type valueType = value.GetType();
            if (valueType.IsGenericType && valueType.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type elementType = valueType.GetGenericArguments()[0];
                var result = (IList)Activator.CreateInstance(valueType);
                foreach (object item in (IList)value)
                {
                    result.Add(CopyValue(item, elementType, map, depth, out _));
                }

                return result;
            }

            if (valueType.Namespace == "UnityEngine" && valueType.IsValueType)
            {
                return value;
            }

            if (!valueType.IsDefined(typeof(SerializableAttribute), false) || depth > 10)
            {
                // A value type without [Serializable] is still copied as it is here; Unity does
                // not serialize such a field, so the clone keeps the value it was constructed
                // with.
                copied = valueType.IsValueType;
                return value;
            }

            object copy = valueType.IsValueType ? value : CreateUninitialized(valueType);
            CopyFields(value, copy, map, depth + 1);
            return copy;
        }

        private static object CreateUninitialized(Type type)
        {
            ConstructorInfo constructor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return constructor != null ? constructor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(type);
        }

        #endregion

        #region Scenes

        internal static void RegisterScene(string name, Action build)
        {
            sceneBuilders[name] = build;
            if (!sceneOrder.Contains(name))
            {
                sceneOrder.Add(name);
            }
        }

        internal static string SceneNameAt(int index)
        {
            return sceneOrder[index];
        }

        internal static int SceneIndexOf(string name)
        {
            return sceneOrder.IndexOf(name);
        }

        internal static void RequestSceneLoad(string name)
        {
            if (!sceneBuilders.ContainsKey(name))
            {
                // An unregistered name throws here; Unity logs an error for a scene missing from
                // the build settings and loads nothing, with no exception.
                throw new ArgumentException("Scene '" + name + "' couldn't be loaded because it has not been registered.");
            }

            pendingScene = name;
        }

        internal static void ProcessSceneLoad()
        {
            if (pendingScene != null)
            {
                string name = pendingScene;
                pendingScene = null;
                LoadSceneNow(name);
            }
        }

        internal static void LoadSceneNow(string name)
        {
            foreach (GameObject root in objects.Where(go => go.transform.parent == null && !go.dontDestroyOnLoad && !go.isPrefab && !go.isDestroyed).ToList())
            {
                DestroyNow(root);
            }

            ActiveScene = name;
            UnityEngine.Time.timeSinceLevelLoad = 0f;
            suppressMessages++;
            try
            {
                sceneBuilders[name]();
            }
            finally
            {
                suppressMessages--;
            }

            AwakePass();
        }

        #endregion
    }
}
