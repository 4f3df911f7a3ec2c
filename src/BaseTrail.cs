/*
 * Shows a pooled trail effect for a set time after each spawn, then returns the object to the
 * pool, while the required FollowTransform moves it along whatever target SetFollowTarget assigns.
 */
using Pelsara.Framework.Routines;
using Pelsara.Framework.Time;
using Pelsara.Galaga.Pooling;
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(FollowTransform))]
public class BaseTrail : MonoBehaviour, IOnDespawn, IOnPool, IOnSpawn
{
    [SerializeField] private GameObject trailEffect;
    [SerializeField] protected float maxLife = 5;
    /// <summary>
    /// Cached once, because a pooled instance keeps its components across spawns.
    /// </summary>
    private Routine trailRoutine;
    private FollowTransform followTransform;

    private void Awake()
    {
        followTransform = GetComponent<FollowTransform>();
    }

    public void OnPool()
    {
        trailEffect.SetActive(false);
    }

    public virtual void OnSpawn()
    {
        // Stopping the previous run first keeps a reused instance from having two timers that
        // would each despawn it.
        trailRoutine?.Stop();
        trailRoutine = Routine.Start(TrailRoutine());
    }

    public void OnDespawn()
    {
        trailRoutine?.Stop();
        trailEffect.SetActive(false);
    }

    private IEnumerator TrailRoutine()
    {
        yield return null;
        trailEffect.SetActive(true);
        yield return new WaitForSeconds(maxLife);
        trailEffect.SetActive(false);

        SimplePool.Despawn(gameObject);
    }

    public void SetFollowTarget(Transform transform)
    {
        followTransform.Target = transform;
    }
}
