/*
 * Publish/subscribe hub for stage flow. Callers subscribe to the game start, stage start and stage
 * complete events, and each Dispatch method raises its event, passing the stage config where there
 * is one. Each Dispatch checks for a null event first, so raising one with no subscribers does
 * nothing.
 */
using UnityEngine;
using Pelsara.Framework.Gameplay;
using System.Runtime.CompilerServices;
using Pelsara.Galaga.Data;

namespace Pelsara.Galaga.Gameplay
{
	public class StageEventBusService
	{
		public event VoidDelegate OnGameStartEvent;

		public event StageStartDelegate OnStageStartEvent;
		
		public event StageEventDelegate OnStageCompleteEvent;

		public delegate void VoidDelegate();

		public delegate void StageStartDelegate(StageConfig stageData);

		public delegate void StageEventDelegate(StageConfig stageData);

		public void DispatchOnGameStartEvent()
		{
			if (OnGameStartEvent != null)
			{
				OnGameStartEvent();
			}
		}

		public void DispatchOnStageStartEvent(StageConfig stageData)
		{
			if (OnStageStartEvent != null)
			{
				OnStageStartEvent(stageData);
			}
		}

		public void DispatchOnStageCompleteEvent(StageConfig stageData)
		{
			if (OnStageCompleteEvent != null)
			{
				OnStageCompleteEvent(stageData);
			}
		}
	}
}
