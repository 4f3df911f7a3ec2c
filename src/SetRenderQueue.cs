/*
 * Sets the render queue on this object's renderer material, once in Start and, if update is set,
 * again every frame.
 */
using UnityEngine;

public class SetRenderQueue : MonoBehaviour
{
	[SerializeField]
	private bool update;

	public int renderQueue = 3000;


	void Start ()
	{
		SetQueue();
	}

	void SetQueue()
	{
		Renderer foundRenderer = GetComponent<Renderer>();

		if(foundRenderer == null)
		{
			ParticleSystem pSystem = GetComponent<ParticleSystem>();
			if(pSystem != null)
			{
				foundRenderer = pSystem.GetComponent<Renderer>();
			}
		}
		// If no renderer is found, nothing changes.
		if(foundRenderer != null)
		{
			foundRenderer.material.renderQueue = renderQueue;
		}
	}

	void Update()
	{
		if(update)
		SetQueue();
	}
}
