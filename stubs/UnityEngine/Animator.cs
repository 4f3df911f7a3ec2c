// Stand-in for Unity's UnityEngine.Animator and its controller parameters (the engine is not on these machines).
// There is no state machine: the Animator keeps its parameter values (bool, float, int, trigger) and its speed.
// Parameters come from the RuntimeAnimatorController; setting a name the controller lacks adds it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType
    {
        Float = 1,
        Int = 3,
        Bool = 4,
        Trigger = 9
    }

    [Serializable]
    public class AnimatorControllerParameter
    {
        public string name;
        public AnimatorControllerParameterType type;
        public float defaultFloat;
        public int defaultInt;
        public bool defaultBool;

        public int nameHash
        {
            get { return Animator.StringToHash(name); }
        }
    }

    public class RuntimeAnimatorController : Object
    {
        // Stand-in: Unity's controller asset defines its parameters in the editor; here the host or an asset sets them.
        public AnimatorControllerParameter[] parameters = new AnimatorControllerParameter[0];
        public AnimationClip[] animationClips = new AnimationClip[0];
    }

    public class Animator : Behaviour
    {
        [SerializeField] private RuntimeAnimatorController controller;

        private float speedValue = 1f;
        private RuntimeAnimatorController valuesFrom;
        private List<AnimatorControllerParameter> parameterList;
        private Dictionary<string, float> values;

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return controller; }
            set { controller = value; parameterList = null; }
        }

        /// <summary>
        /// Speed is only stored. Nothing plays here, so it changes no parameter values, whereas in
        /// Unity it scales how fast states advance.
        /// </summary>
        public float speed
        {
            get { return speedValue; }
            set { speedValue = value; }
        }

        public AnimatorControllerParameter[] parameters
        {
            get { return Parameters.ToArray(); }
        }

        public int parameterCount
        {
            get { return Parameters.Count; }
        }

        public AnimatorControllerParameter GetParameter(int index)
        {
            return Parameters[index];
        }

        public static int StringToHash(string name)
        {
            // A CRC-32 of the UTF-8 name: stable, and equal for equal names.
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name ?? string.Empty))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
                }
            }

            return unchecked((int)~crc);
        }

        public bool GetBool(string name) { return Get(name) != 0f; }
        public bool GetBool(int id) { return GetBool(NameOf(id)); }
        public void SetBool(string name, bool value) { Set(name, AnimatorControllerParameterType.Bool, value ? 1f : 0f); }
        public void SetBool(int id, bool value) { SetBool(NameOf(id), value); }

        public float GetFloat(string name) { return Get(name); }
        public float GetFloat(int id) { return GetFloat(NameOf(id)); }
        public void SetFloat(string name, float value) { Set(name, AnimatorControllerParameterType.Float, value); }
        public void SetFloat(int id, float value) { SetFloat(NameOf(id), value); }

        public int GetInteger(string name) { return (int)Get(name); }
        public int GetInteger(int id) { return GetInteger(NameOf(id)); }
        public void SetInteger(string name, int value) { Set(name, AnimatorControllerParameterType.Int, value); }
        public void SetInteger(int id, int value) { SetInteger(NameOf(id), value); }

        // Without transitions to consume it, a trigger stays set until ResetTrigger.
        public void SetTrigger(string name) { Set(name, AnimatorControllerParameterType.Trigger, 1f); }
        public void SetTrigger(int id) { SetTrigger(NameOf(id)); }
        public void ResetTrigger(string name) { Set(name, AnimatorControllerParameterType.Trigger, 0f); }
        public void ResetTrigger(int id) { ResetTrigger(NameOf(id)); }

        private List<AnimatorControllerParameter> Parameters
        {
            get
            {
                if (parameterList == null || !ReferenceEquals(valuesFrom, controller))
                {
                    valuesFrom = controller;
                    parameterList = new List<AnimatorControllerParameter>();
                    values = new Dictionary<string, float>();
                    if (controller != null && controller.parameters != null)
                    {
                        foreach (AnimatorControllerParameter p in controller.parameters)
                        {
                            if (p != null && !values.ContainsKey(p.name ?? string.Empty))
                            {
                                parameterList.Add(p);
                                values[p.name ?? string.Empty] = Default(p);
                            }
                        }
                    }
                }

                return parameterList;
            }
        }

        private static float Default(AnimatorControllerParameter p)
        {
            switch (p.type)
            {
                case AnimatorControllerParameterType.Float: return p.defaultFloat;
                case AnimatorControllerParameterType.Int: return p.defaultInt;
                case AnimatorControllerParameterType.Bool: return p.defaultBool ? 1f : 0f;
                default: return 0f;
            }
        }

        /// <summary>
        /// An id that matches no parameter's nameHash gives a made-up name of "#" followed by the
        /// number, so a setter called with that id adds a parameter under that name. Unity instead
        /// warns that the parameter does not exist and changes nothing.
        /// </summary>
        private string NameOf(int id)
        {
            foreach (AnimatorControllerParameter p in Parameters)
            {
                if (p.nameHash == id)
                {
                    return p.name;
                }
            }

            return "#" + id;
        }

        private float Get(string name)
        {
            float value;
            return Parameters != null && values.TryGetValue(name ?? string.Empty, out value) ? value : 0f;
        }

        /// <summary>
        /// A name missing from the list is added as a parameter of the given type with no default,
        /// whereas Unity warns that the parameter does not exist and adds nothing.
        /// </summary>
        private void Set(string name, AnimatorControllerParameterType type, float value)
        {
            name = name ?? string.Empty;
            List<AnimatorControllerParameter> list = Parameters;
            if (!values.ContainsKey(name))
            {
                list.Add(new AnimatorControllerParameter { name = name, type = type });
            }

            values[name] = value;
        }
    }
}
