/*
 * Shakes this object's position with a DOTween shake and, once the shake completes, eases it back
 * to local origin over 0.2 seconds. Killing the tracked tween before each start keeps the shake
 * and the return move from overlapping.
 */
using UnityEngine;
using DG.Tweening;

public class CameraEffects : MonoBehaviour
{
    private Tweener activeTween;

    public void Shake(float duration, Vector3 strength, int vibrato = 15, float randomness = 40, bool snapping = false)
    {
        KillActiveTween();
        activeTween = transform.DOShakePosition(duration, strength, vibrato, randomness, snapping).OnComplete(MoveToRestPosition);
    }

    private void MoveToRestPosition()
    {
        KillActiveTween();
        activeTween = transform.DOLocalMove(Vector3.zero, 0.2f);
    }

    private void KillActiveTween()
    {
        if (activeTween != null)
            activeTween.Kill();
    }

    private void Update()
    {
        // Holding S restarts the shake every frame, because Shake kills the running tween first.
        if (Input.GetKey(KeyCode.S))
        {
            Shake(0.3f, Vector3.one * 4, 15, 40, false);
        }
    }
}
