/*
 * Moves the player ship toward the pointer's point on the ground plane while a drag is pressed,
 * keeps it inside a screen margin, and offers scripted moves to the start position or the origin.
 * Start hooks the intro state and the player's death and revive events, which set the movement
 * lock that Update checks; OnDestroy removes the same handlers. Each frame Update records the
 * movement delta. Then, if movement is unlocked and a drag exists, FollowFingerUpdate builds a
 * target, steps toward it at moveSpeed and clamps the result through CheckBoundaries.
 */
using Pelsara.Framework.Core;
using Pelsara.Framework.Routines;
using Pelsara.Framework.Time;
using Pelsara.Galaga.Gameplay.Input;
using System.Collections;
using System;
using UnityEngine;
using Pelsara.Galaga.StateMachine.Play;

namespace Pelsara.Galaga.Gameplay.Ship.Player
{
    public class PlayerShipMovement : BaseShipMovement
    {
        [SerializeField] private float moveSpeed = 70;
        /// <summary>
        /// Margins as fractions of the screen: x left, y top, z right, w bottom, matching how
        /// CheckBoundaries reads them.
        /// </summary>
        [SerializeField, Header("Left, Top, Right, Botton")] private Vector4 screenBorder = new Vector4(0.05f, 0.05f, .05f, 0.05f);
        [SerializeField] private Vector3 fingerOffset;
        /// <summary>
        /// Set by UpdateLerpedOffset; a lerpedOffsetValue of 0 leaves the finger point unchanged,
        /// and 1 replaces it entirely with lerpedOffset.
        /// </summary>
        private Vector3 lerpedOffset;
        private float lerpedOffsetValue;
        public float MoveSpeed
        {
            get { return moveSpeed; }
            set { moveSpeed = value; }
        }

        public Vector3 MovementDelta
        {
            get { return movementDelta; }
        }

        public Vector3 StartPosition
        {
            get { return startPosition; }
        }

        private ServiceReference<InputController> inputService = default(ServiceReference<InputController>);
        private ServiceReference<GameplayController> gameplayService = default(ServiceReference<GameplayController>);
        private ServiceReference<FieldController> fieldService = default(ServiceReference<FieldController>);

        /// <summary>
        /// Last frame's position minus the current one, so it points opposite to the motion; for
        /// example, moving from x 0 to x 2 gives x -2.
        /// </summary>
        private Vector3 movementDelta;
        private Vector3 lastFramePosition;
        private bool playerMovementLocked;
        private Vector3 startPosition;
        private Plane inputXZPlane;

        private void Start()
        {
            startPosition = transform.position;
            // A horizontal plane through the world origin; pointer rays are projected onto it to
            // find the finger's ground point.
            inputXZPlane = new Plane(Vector3.up, Vector3.zero);

            var introState = gameplayService.Reference.PlayStateMachine.GetState<IntroPlayState>();
            introState.OnEnterEvent += OnIntroEnter;
            introState.OnExitEvent += OnIntroExit;

            gameplayService.Reference.Player.OnPlayerRevivedEvent += OnPlayerRevived;
            gameplayService.Reference.Player.OnPlayerDiedEvent += OnPlayerDied;
        }

        private void OnIntroEnter()
        {
            LockPlayerMovement(false);

            // Ramps speed from 0 to 200 over one second (100 at half a second), then sets 400 when
            // the ramp completes.
            Routine.UpdateSeconds(this, 1, (timer) =>
            {
                moveSpeed = Mathf.Lerp(0, 200, timer.NormalizedTime);
            }, () =>
            {
                moveSpeed = 400;
            });
        }

        private void OnIntroExit()
        {
            LockPlayerMovement(false);
        }

        private void OnPlayerDied()
        {
            LockPlayerMovement(true);
        }

        private void OnPlayerRevived()
        {
            LockPlayerMovement(false);
        }

        private void OnDestroy()
        {
            var introState = gameplayService.Reference.PlayStateMachine.GetState<IntroPlayState>();
            introState.OnEnterEvent -= OnIntroEnter;
            introState.OnExitEvent -= OnIntroExit;

            gameplayService.Reference.Player.OnPlayerRevivedEvent -= OnPlayerRevived;
            gameplayService.Reference.Player.OnPlayerDiedEvent -= OnPlayerDied;
        }

        private void Update()
        {
            // Runs before the lock check so the delta stays current while movement is locked.
            UpdateData();

            if (playerMovementLocked)
            {
                return;
            }

            if (inputService.Reference.DragPointerEventData == null)
            {
                return;
            }

            FollowFingerUpdate();
        }

        private void UpdateData()
        {
            movementDelta = lastFramePosition - transform.position;
            lastFramePosition = transform.position;
        }

        private void FollowFingerUpdate()
        {
            if (!inputService.Reference.Pressing)
            {
                return;
            }

            Ray ray = Camera.main.ScreenPointToRay(UnityEngine.Input.mousePosition);
            inputXZPlane.Raycast(ray, out var distance);
            var point = ray.GetPoint(distance);
            var screenPoint = point + fingerOffset;
            // With a strength of 0.5, the target sits halfway between the finger point and
            // lerpedOffset.
            var lerpedPosition = Vector3.Lerp(screenPoint, lerpedOffset, lerpedOffsetValue);

            // Steps at most moveSpeed times frame time (for example, 400 × 0.02 = 8 units), so the
            // ship trails a fast pointer instead of jumping to it.
            var target = Vector3.MoveTowards(transform.position, lerpedPosition, moveSpeed * Time.deltaTime);
            transform.position = CheckBoundaries(target);
        }

        /// <summary>
        /// Converts the candidate to normalized screen coordinates and clamps each axis into the
        /// margins. Only if a clamp happened does it convert back and replace x and z, keeping the
        /// candidate's height. With a 0.05 border, a point at screen x 0.97 is pulled to 0.95.
        /// </summary>
        private Vector3 CheckBoundaries(Vector3 newPosition)
        {
            bool hit = false;
            var position = fieldService.Reference.GetScreenPositionFromWorld(newPosition);
            if (position.x < screenBorder.x)
            {
                hit = true;
                position.x = screenBorder.x;
            }
            else if (position.x > 1 - screenBorder.z)
            {
                hit = true;
                position.x = 1 - screenBorder.z;
            }

            if (position.y > 1 - screenBorder.y)
            {
                hit = true;
                position.y = 1 - screenBorder.y;
            }
            else if (position.y < screenBorder.w)
            {
                hit = true;
                position.y = screenBorder.w;
            }

            if (hit)
            {
                var worldPosition = fieldService.Reference.GetScreenPosition(position);
                newPosition.x = worldPosition.x;
                newPosition.z = worldPosition.z;
            }
            return newPosition;
        }

        /// <summary>
        /// Both values are read every frame by FollowFingerUpdate, so a change takes effect on the
        /// next pressed frame.
        /// </summary>
        public void UpdateLerpedOffset(Vector3 offsetPosition, float strength)
        {
            lerpedOffset = offsetPosition;
            lerpedOffsetValue = strength;
        }

        public void UpdateFingerOffset(Vector3 offset)
        {
            fingerOffset = offset;
        }

        public void LockPlayerMovement(bool locked)
        {
            playerMovementLocked = locked;
        }

        public void MoveBackToStartPosition(Action onComplete)
        {
            Routine.Start(MoveToPosition(startPosition, onComplete), this);
        }

        public void MoveToCenter(Action onComplete)
        {
            Routine.Start(MoveToPosition(Vector3.zero, onComplete), this);
        }

        private IEnumerator MoveToPosition(Vector3 targetPosition, Action onComplete)
        {
            // Loops until the squared distance is 0.1 or less, about 0.32 units, then snaps
            // exactly onto the target before the callback; the movement lock is not consulted.
            while (Vector3.SqrMagnitude(transform.position - targetPosition) > 0.1f)
            {
                transform.position = Vector3.MoveTowards(transform.position, targetPosition, moveSpeed * Time.deltaTime);
                yield return null;
            }
            transform.position = targetPosition;
            onComplete?.Invoke();
        }
    }
}
