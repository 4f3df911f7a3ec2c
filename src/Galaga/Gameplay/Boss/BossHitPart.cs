/*
 * A damageable boss part that ignores damage until made hittable, owns its own Health and reacts
 * to it. Each hit that leaves it alive shakes the camera, and on death it runs a different shake
 * plus a destroy animation. Initialize must run before the part can die, because the death handler
 * uses the animator that Initialize stores.
 */
using UnityEngine;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Routines;
using Pelsara.Framework.Time;
using Pelsara.Galaga.Animations;
using Pelsara.Galaga.Gameplay.Damage;
using Pelsara.Galaga.Gameplay.Ship;

namespace Pelsara.Galaga.Gameplay.Boss
{
    public class BossHitPart : MonoBehaviour, IDamageable
    {
        /// <summary>
        /// Starts as Protected, and only Protect and SetHittable change it.
        /// </summary>
        public enum State
        {
            Protected,
            Hittable,
        }
        
        [SerializeField]
        [AnimatorParameter(AnimatorControllerParameterType.Bool)]
        private string destroyAnimationTrigger;

        public Health Health
        {
            get { return health; }
        }
        
        private Health health = new Health();
        private Animator animator;
        private State state = State.Protected;
        private ServiceReference<CameraController> cameraController = new ServiceReference<CameraController>();

        private void Awake()
        {
            // The handler runs whenever this Health raises its death event.
            health.OnDiedEvent += OnDestroyedEvent;
        }
        
        public void Initialize(Animator animator, int startHealth)
        {
            health.ChangeHealth(startHealth);
            this.animator = animator;
        }

        public void Protect()
        {
            state = State.Protected;
        }

        public void SetHittable()
        {
            state = State.Hittable;
        }

        /// <summary>
        /// Protected parts drop the hit entirely, so health and the shake stay untouched. A lethal
        /// hit skips the shake here, and the death shake comes from OnDestroyedEvent instead.
        /// </summary>
        public void OnReceiveDamage(float damage)
        {
            if (state == State.Protected)
            {
                return;
            }
            
            health.DepleteHealth(damage);
            
            if (health.IsDead == false)
            {
                cameraController.Reference.Effects.Shake(0.1f, Vector3.one * 0.5f, 15, 40, false);
            }
        }

        private void OnDestroyedEvent()
        {
            cameraController.Reference.Effects.Shake(1.5f, Vector3.one * 5, 15, 40, false);
            // The bool is set here and cleared a frame later, so it behaves like a one-shot
            // trigger for the animator.
            animator.SetBool(destroyAnimationTrigger, true);
            Routine.WaitForNumberOfFrames(1, () =>  //Hackfix as sometimes the object will already be state after 1 frame.
            {
                animator.SetBool(destroyAnimationTrigger, false);
            });
        }

        public DamageableType DamageableType
        {
            get { return DamageableType.Enemy; }
        }
    }
}
