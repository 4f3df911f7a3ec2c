/*
 * Tilts a ship around one chosen local axis according to its sideways speed, easing the angle each
 * frame and writing it as the object's whole local rotation.
 */
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Ship
{
    public class ShipSwing : MonoBehaviour
    {
        [SerializeField] float lerpSpeed = 20;
        [SerializeField] FloatRange steeringAngle;
        private Vector3 prevPosition;
        private float prevAngle;

        public enum SwingAxis
        {
            X, Y, Z
        }

        private Vector3 defaultRotation = Vector3.zero;
        private SwingAxis swingAxis = SwingAxis.Z;

        public void SetSwingAxis(SwingAxis swingAxis)
        {
            this.swingAxis = swingAxis;
            this.defaultRotation = Vector3.zero;
        }

        private void Start()
        {
            prevPosition = transform.position;
        }

        private void Update()
        {
            // A zero frame time, as when the game is paused, would divide by zero below.
            if (Time.deltaTime == 0)
            {
                return;
            }
            var currentPosition = transform.position;
            var velocity = (currentPosition - prevPosition) / Time.deltaTime;
            // The factor is a tenth of the sideways speed, so 5 units per second passes 0.5;
            // moving right flips the angle's sign.
            float targetAngle = steeringAngle.Lerp(Mathf.Abs(velocity.x) * 0.1f);
            if (velocity.x > 0)
            {
                targetAngle = -targetAngle;
            }

            // Eases toward the target by lerpSpeed × frame time; for example, 20 × 0.016 covers
            // about a third of the gap each frame.
            prevAngle = Mathf.Lerp(prevAngle, targetAngle, lerpSpeed * Time.deltaTime);

            switch (swingAxis)
            {
                case SwingAxis.X:
                    defaultRotation.x = prevAngle;
                    break;
                case SwingAxis.Y:
                    defaultRotation.y = -prevAngle;
                    break;
                case SwingAxis.Z:
                    defaultRotation.z = prevAngle;
                    break;
            }

            transform.localEulerAngles = defaultRotation;

            prevPosition = currentPosition;
        }
    }
}
