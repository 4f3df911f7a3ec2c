using UnityEngine;

namespace Pelsara.Galaga.Animations
{
    /// <summary>
    /// Inspector hint on a string field: the string names an Animator parameter of the given type.
    /// It has no effect at run time.
    /// </summary>
    public class AnimatorParameterAttribute : PropertyAttribute
    {
        private readonly AnimatorControllerParameterType parameterType;

        public AnimatorParameterAttribute(AnimatorControllerParameterType parameterType)
        {
            this.parameterType = parameterType;
        }
    }
}
