using System.Collections;
using Pelsara.Galaga.Pooling;
using UnityEngine;

namespace Pelsara.Galaga.UI.InGame
{
    /// <summary>
    /// Shows in-game messages over the HUD: pooled texts, one prefab per MessageType, placed over a
    /// world position and taken back after their time on screen; and the warnings at the left and
    /// right border. Callers pass texts already localized.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class MessageDisplayController : MonoBehaviour
    {
        /// <summary>
        /// Indexed by MessageType.
        /// </summary>
        [SerializeField]
        private InGameMessage[] messagePrefabs;
        [SerializeField]
        private GameObject leftBorderWarning;
        [SerializeField]
        private GameObject rightBorderWarning;
        [SerializeField]
        private float borderWarningTime = 1.5f;

        private readonly Coroutine[] borderWarningRoutines = new Coroutine[2];

        /// <summary>
        /// Shows the lines over worldPosition as seen by the main camera, scaled, for the message's
        /// time on screen plus additionalTimeOnScreen seconds.
        /// </summary>
        public InGameMessage Show(Vector3 worldPosition, Vector3 scale, MessageType messageType, float additionalTimeOnScreen, params string[] lines)
        {
            var message = Spawn(messageType, scale, additionalTimeOnScreen, lines);
            var rectTransform = (RectTransform)transform;
            var camera = Camera.main;
            if (camera != null)
            {
                Vector3 viewportPosition = camera.WorldToViewportPoint(worldPosition);
                Vector2 size = rectTransform.rect.size;
                ((RectTransform)message.transform).anchoredPosition = new Vector2((viewportPosition.x - 0.5f) * size.x, (viewportPosition.y - 0.5f) * size.y);
            }
            return message;
        }

        /// <summary>
        /// Shows the lines in the middle of the screen.
        /// </summary>
        public InGameMessage Show(MessageType messageType, float additionalTimeOnScreen, params string[] lines)
        {
            return Spawn(messageType, Vector3.one, additionalTimeOnScreen, lines);
        }

        /// <summary>
        /// A new warning on the same side restarts its time.
        /// </summary>
        public void ShowBorderWarning(BorderWarningPosition position)
        {
            int side = (int)position;
            var warning = position == BorderWarningPosition.Left ? leftBorderWarning : rightBorderWarning;
            if (borderWarningRoutines[side] != null)
            {
                StopCoroutine(borderWarningRoutines[side]);
            }
            warning.SetActive(true);
            borderWarningRoutines[side] = StartCoroutine(HideAfter(warning, borderWarningTime));
        }

        private InGameMessage Spawn(MessageType messageType, Vector3 scale, float additionalTimeOnScreen, string[] lines)
        {
            var message = SimplePool.Spawn(messagePrefabs[(int)messageType].gameObject).GetComponent<InGameMessage>();
            message.transform.SetParent(transform, false);
            message.transform.localScale = scale;
            ((RectTransform)message.transform).anchoredPosition = Vector2.zero;
            message.SetLines(lines);
            StartCoroutine(DespawnAfter(message.gameObject, message.TimeOnScreen + additionalTimeOnScreen));
            return message;
        }

        private IEnumerator DespawnAfter(GameObject message, float time)
        {
            yield return new WaitForSeconds(time);
            SimplePool.Despawn(message);
        }

        private IEnumerator HideAfter(GameObject warning, float time)
        {
            yield return new WaitForSeconds(time);
            warning.SetActive(false);
        }
    }
}
