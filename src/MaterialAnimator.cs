using UnityEngine;

public class MaterialAnimator : MonoBehaviour
{
    private Material material;

    private Vector2 startTiling;
    private Vector2 startOffset;
    private Vector2 tiling;
    private Vector2 offset;

    private void Awake()
    {
        // Renderer.material returns a per-renderer instance, so other objects sharing the material
        // are not animated.
        material = GetComponent<Renderer>().material;
        startTiling = material.mainTextureScale;
        startOffset = material.mainTextureOffset;

        tiling = startTiling;
        offset = startOffset;
    }

    /// <summary>
    /// Random walk on tiling and offset. Each frame a component moves by up to 10% of its start
    /// value and is clamped to between half and double that start, whatever its sign. A start
    /// tiling x of 2 moves at most 0.2 per frame within 1 to 4. A start component of zero never
    /// moves.
    /// </summary>
    private void Update()
    {
        tiling.x = Mathf.Clamp(
                                tiling.x + Random.Range(-0.1f, 0.1f) * startTiling.x,
                                Mathf.Min(0.5f * startTiling.x, 2.0f * startTiling.x),
                                Mathf.Max(0.5f * startTiling.x, 2.0f * startTiling.x));

        tiling.y = Mathf.Clamp(
                                tiling.y + Random.Range(-0.1f, 0.1f) * startTiling.y,
                                Mathf.Min(0.5f * startTiling.y, 2.0f * startTiling.y),
                                Mathf.Max(0.5f * startTiling.y, 2.0f * startTiling.y));

        material.mainTextureScale = tiling;

        offset.x = Mathf.Clamp(offset.x + Random.Range(-0.1f, 0.1f) * startOffset.x,
                                Mathf.Min(0.5f * startOffset.x, 2.0f * startOffset.x),
                                Mathf.Max(0.5f * startOffset.x, 2.0f * startOffset.x));

        offset.y = Mathf.Clamp(offset.y + Random.Range(-0.1f, 0.1f) * startOffset.y,
                                Mathf.Min(0.5f * startOffset.y, 2.0f * startOffset.y),
                                Mathf.Max(0.5f * startOffset.y, 2.0f * startOffset.y));

        material.mainTextureOffset = offset;
    }
}
