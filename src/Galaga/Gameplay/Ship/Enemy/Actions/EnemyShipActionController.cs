/*
 * Runs an enemy ship's actions one at a time from a list used as a queue. Each action is set up
 * with this controller before it is queued. The head of the queue is removed and executed, and the
 * action signals its end by calling ActionDone through OnComplete, which starts the next one. An
 * action may complete inside Execute, so the next action can start within the same call. Clear
 * empties the queue and stops the running action.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Ship.Enemy.Actions
{
	public class EnemyShipActionController
	{
		private static readonly Type[]	 NOT_BUSY_ACTIONS = { typeof( IdleAction ) };

		private List<EnemyShipBaseAction> actionsQueue	   = new List<EnemyShipBaseAction>();

		private EnemyShipBaseAction currentAction;
		private EnemyShip			enemyShip;

		public EnemyShipActionController( EnemyShip targetShip )
		{
			this.enemyShip = targetShip;
		}

		public EnemyShip EnemyShip
		{
			get { return this.enemyShip; }
		}

		/// <summary>
		/// False when there is no current action or when its exact type is listed in
		/// NOT_BUSY_ACTIONS; a subclass of IdleAction would still count as busy.
		/// </summary>
		public bool IsBusy
		{
			get
			{
				if ( currentAction == null )
				{
					return false;
				}

				for ( int i = 0; i < NOT_BUSY_ACTIONS.Length; i++ )
				{
					if ( this.currentAction.GetType() == NOT_BUSY_ACTIONS[i] )
					{
						return false;
					}
				}

				return true;
			}
		}

		public void AddActionToQueueAndWait( params EnemyShipBaseAction[] actions )
		{
			this.AddActionsToQueue( true, false, false, false, actions );
		}

		public void AddActionsToQueue( params EnemyShipBaseAction[] actions )
		{
			this.AddActionsToQueue( false, false, true, false, actions );
		}

		public void OverwriteCurrentActionQueue( params EnemyShipBaseAction[] actions )
		{
			this.AddActionsToQueue( true, true, true, true, actions );
		}

		public void InsertActionsToQueue( params EnemyShipBaseAction[] actions )
		{
			this.AddActionsToQueue( false, true, true, true, actions );
		}

		/// <summary>
		/// The wrappers map to these flags. AndWait clears, appends and does not execute.
		/// AddActionsToQueue appends and keeps the current action. Overwrite clears, puts the new
		/// actions first and drops the current one. Insert puts the new actions first and drops the
		/// current one. For example, Insert(A,B) on the queue [C,D] gives [A,B,C,D], and A
		/// executes.
		/// </summary>
		public void AddActionsToQueue( bool clearCurrentQueue = false, bool beforeOthersActions = false, bool automaticExecute = true,
		                               bool ignoreCurrentAction = false, params EnemyShipBaseAction[] actions )
		{
			this.SetupActions( actions );

			if ( clearCurrentQueue == true )
			{
				this.actionsQueue.Clear();
			}

			for ( int i = 0; i < actions.Length; i++ )
			{
				EnemyShipBaseAction actionToAdd = actions[i];

				if ( beforeOthersActions == true )
				{
					this.actionsQueue.Insert( i, actionToAdd );
				}
				else
				{
					this.actionsQueue.Add( actionToAdd );
				}
			}

			if ( automaticExecute == true )
			{
				// With ignoreCurrentAction set, the running action is forgotten without calling
				// Stop. Otherwise it is put back at index actions.Length, which is right after the
				// new actions when they were inserted in front.
				if ( ignoreCurrentAction == true )
				{
					this.currentAction = null;
				}
				else if ( currentAction != null )
				{
					this.actionsQueue.Insert( actions.Length, this.currentAction );
				}

				this.CheckNextAction();
			}
		}

		private void SetupActions( EnemyShipBaseAction[] actions )
		{
			for ( int i = 0; i < actions.Length; i++ )
			{
				actions[i].Setup( this );
			}
		}

		private void ExecuteNextAction()
		{
			this.currentAction = GetNextAction();

			if ( currentAction == null )
			{
				Debug.LogError( "THIS should never happen, trying to execute an null actions", enemyShip.gameObject );
				return;
			}

			this.currentAction.Execute();
		}

		public void ActionDone()
		{
			this.currentAction = null;
			this.CheckNextAction();
		}

		public void CheckNextAction()
		{
			if ( actionsQueue.Count > 0 )
			{
				this.ExecuteNextAction();
			}
		}

		private EnemyShipBaseAction GetNextAction()
		{
			if ( actionsQueue.Count == 0 )
			{
				return null;
			}

			EnemyShipBaseAction result = actionsQueue[0];
			actionsQueue.RemoveAt( 0 );

			return result;
		}

		public void Clear()
		{
			actionsQueue.Clear();

			if ( currentAction != null )
			{
				currentAction.Stop();
			}

			currentAction = null;
		}

		/// <summary>
		/// Searches only the queue, not the running action, matches the exact type, and leaves the
		/// match in the queue.
		/// </summary>
		public T GetNextActionOfType<T>() where T : EnemyShipBaseAction
		{
			for ( int i = 0; i < actionsQueue.Count; i++ )
			{
				EnemyShipBaseAction action = this.actionsQueue[i];
				if ( action.GetType() == typeof( T ) )
				{
					return ( (T) action );
				}
			}

			return null;
		}

		public EnemyShipBaseAction NextAction()
		{
			if ( actionsQueue.Count > 0 )
			{
				return this.actionsQueue[0];
			}

			return null;
		}
	}

	[Serializable]
	public abstract class EnemyShipBaseAction
	{
		protected EnemyShipActionController controller;
		protected EnemyShip				   enemyShip;

		protected EnemyShipBaseAction()
		{
		}

		public abstract void Execute();

		/// <summary>
		/// Subclasses call this when they finish; Setup must have run first, or controller is null.
		/// </summary>
		protected virtual void OnComplete()
		{
			this.controller.ActionDone();
		}

		public virtual void Setup( EnemyShipActionController enemyShipActionController )
		{
			this.controller = enemyShipActionController;
			this.enemyShip  = this.controller.EnemyShip;
		}

		public virtual void Stop()
		{
		}
	}
}
