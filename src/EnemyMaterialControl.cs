/*
 * Drives per-ship shader values: a hit flash that plays over time, a rank value that follows
 * health, and a colour that turns grey on explosion and white on spawn. OnPool gathers the mesh
 * materials and subscribes to the ship's Health events. The Update helpers then write one property
 * to every gathered material. OnDespawn stops the flash and restores the hit value and colour, so
 * the next spawn starts from a clean state.
 */
using System.Collections;
using System.Collections.Generic;
using Pelsara.Framework.Routines;
using Pelsara.Galaga.Pooling;
using Pelsara.Galaga.Gameplay.Ship;
using Pelsara.Galaga.Gameplay.Ship.Enemy;
using UnityEngine;

[RequireComponent(typeof(EnemyShip))]
public class EnemyMaterialControl : MonoBehaviour, IOnDespawn, IOnPool, IOnSpawn
{
	private const string COLOR_PROPERTY_NAME		= "_Color";
	private const string HIT_PROPERTY_NAME			= "_Hit";
	private const string RANK_PROPERTY_NAME		= "_Rank";
	private const string MESH_CHILD_NAME			= "mainGeoGrp";

	[SerializeField]
	private Color			explodedColor			= new Color( 0.5f, 0.5f, 0.5f );

	[SerializeField]
	private AnimationCurve	hitCurve				= null;

	[SerializeField]
	private int rankVisual = 0;

	public int RankVisual
	{
		get { return rankVisual; }
	}

	/// <summary>
	/// Filled in OnPool from Renderer.materials, which hands back per-renderer instances, so
	/// setting properties here changes only this ship and not the shared material asset.
	/// </summary>
	private List<Material>	materials				= new List<Material>();
	private Routine			hitRoutine;
	private float			time;

	private Health				shipHealth;
	private EnemyShip			enemyShip;

	public void OnPool()
	{
		// Health comes from the EnemyShip required on this object, so the handlers below follow
		// that ship's damage and health changes.
		this.enemyShip	 = GetComponent<EnemyShip>();
		this.shipHealth	 = this.enemyShip.Health;

		// Get material
		var renderers = new List<Renderer>( transform.Find( MESH_CHILD_NAME ).GetComponentsInChildren<Renderer>() );
		for ( int i = 0; i < renderers.Count; i++ )
		{
			// Actualy get the full material from non shared one
			for ( int j = 0; j < renderers[i].materials.Length; j++ )
			{
				materials.Add( renderers[i].materials[j] );
			}
		}


		shipHealth.HealthChangedEvent	+= this.HealthChanged;
		shipHealth.OnTookDamageEvent	+= this.Hit;
	}

	private void OnDestroy()
	{
		if ( this.shipHealth == null )
		{
			return;
		}

		shipHealth.HealthChangedEvent	-= this.HealthChanged;
		shipHealth.OnTookDamageEvent	-= this.Hit;
	}

	private void HealthChanged( float previousHealth, float currentHealth )
	{
		// Zero health returns early; otherwise the rank is health rounded minus one, so health 3
		// gives rank 2, and 2.6 rounds to 3 and also gives rank 2.
		if ( currentHealth == 0 )
		{
			return;
		}

		int rankColorValue = Mathf.RoundToInt( currentHealth ) - 1;
		UpdateRankParameter(rankColorValue);
	}

	public void SetRank( int rank )
	{
		UpdateRankParameter( rank );
	}

	public void Hit()
	{
		// The previous flash is stopped, so a new hit restarts it from 0.
		if ( this.hitRoutine != null )
		{
			this.hitRoutine.Stop();
		}

		hitRoutine		   = Routine.Start( UpdateHit(), this );
	}

	public void Explode()
	{
		UpdateColorParameter( explodedColor );
	}

	private IEnumerator UpdateHit()
	{
		time		= 0;
		float hitValue;

		// Samples hitCurve once per frame starting at time 0; the flash ends once a second has
		// passed or the curve reaches zero or below, and then the hit value is forced back to 0.
		do
		{
			hitValue = hitCurve.Evaluate( time );
			UpdateHitParameter( hitValue );

			time += Time.deltaTime;
			yield return null;
		}
		while ( time < 1 && hitValue > 0 );

		this.ReturnToNormal();
	}

	private void UpdateColorParameter( Color color )
	{
		for ( int i = 0; i < materials.Count; i++ )
		{
			materials[i].SetColor( COLOR_PROPERTY_NAME, color );
		}
	}

	private void UpdateHitParameter( float hitValue )
	{
		for ( int i = 0; i < materials.Count; i++ )
		{
			materials[i].SetFloat( HIT_PROPERTY_NAME, hitValue );
		}
	}

	private void UpdateRankParameter( int rank )
	{
		for ( int i = 0; i < materials.Count; i++ )
		{
			materials[i].SetInt( RANK_PROPERTY_NAME, rank );
		}
	}

	private void ReturnToNormal()
	{
		UpdateHitParameter( 0 );
	}

	public void ResetColor()
	{
		UpdateColorParameter( Color.white );
	}

	public void OnSpawn()
	{
		ResetColor();
	}


	public void OnDespawn()
	{
		if ( this.hitRoutine != null )
		{
			this.hitRoutine.Stop();
		}

		this.ReturnToNormal();
		this.ResetColor();
	}
}
