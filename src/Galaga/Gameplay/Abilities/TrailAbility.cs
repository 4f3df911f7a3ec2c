/*
 * Runs a timed ability that lays a chain of pooled trail nodes behind the player ship as it moves,
 * and plays a looping sound until it ends. A routine keeps the newest node wired to the ship. Each
 * time the ship gets nodeDistance away, a fresh node is spawned at the ship, and the previous node
 * is wired to it and given a self-destruct timer. The shared nodes list is capped at the slot
 * config's numberOfNodes. Deactivation despawns every node, and the flicker calls show or hide
 * each node's beam.
 */
using System.Collections.Generic;
using Pelsara.Framework.Audio;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Routines;
using Pelsara.Galaga.Data.Ability;
using Pelsara.Galaga.Gameplay.Abilities;
using Pelsara.Galaga.Gameplay.Ship;
using Pelsara.Galaga.Pooling;
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Abilities
{
    public class TrailAbility : BaseAbility<TrailSlotConfig>
    {
        [SerializeField]
        private float nodeDistance = 15.0f;

        [SerializeField]
        private float nodeSelfDestructDuration = 5.0f;

        [SerializeField]
        AudioContext trailLoopSound;

        private AudioPlayer trailLoopAudioPlayer;

        /// <summary>
        /// Spawned nodes in order, oldest first. Entries are removed by the cap in GetTrailNode or
        /// by a node's self-destruct callback.
        /// </summary>
        private List<TrailNode> nodes;

        private Routine trailPlacementRoutine;

        public override AbilityType AbilityType { get { return AbilityType.Trail; } }

        protected override bool AutoDeactivate { get { return true; } }

        protected override float Duration { get { return AbilitySlotConfig.duration; } }

        protected override void OnActivate()
        {
            nodes = new List<TrailNode>();

            trailPlacementRoutine = Routine.Start(TrailPlacementEnumerator(), this);

            trailLoopAudioPlayer = audioService.Reference.PlaySound(trailLoopSound);
        }

        private System.Collections.IEnumerator TrailPlacementEnumerator()
        {
            TrailNode activeTrailNode = GetTrailNode(playerShip.transform.position);
            activeTrailNode.SetConnection(this.playerShip.transform);

            // Squared distances avoid a square root each frame: with nodeDistance 15 the threshold
            // is 225.
            float sqrNodeDistance = nodeDistance * nodeDistance;

            while (true)
            {
                float sqrDistance = (activeTrailNode.transform.position - playerShip.transform.position).sqrMagnitude;


                if (sqrDistance >= sqrNodeDistance)
                {
                    TrailNode newNode = GetTrailNode(playerShip.transform.position);
                    newNode.SetConnection(playerShip.transform);
                    activeTrailNode.SetConnection(newNode.transform);
                    // Only nodes that are no longer the newest get a timer. The callback drops the
                    // node from the list after the node despawns itself.
                    activeTrailNode.SetSelfDestruction(nodeSelfDestructDuration, node =>
                    {
                        nodes.Remove(node);
                    });
                    activeTrailNode = newNode;
                }

                yield return null;
            }
        }

        private TrailNode GetTrailNode(Vector3 position)
        {
            TrailNode node = SimplePool.SpawnType(GameplayPoolType.TrailNode, position).GetComponent<TrailNode>();
            nodes.Add(node);

            // With numberOfNodes 10, adding the eleventh node despawns the oldest, so the list
            // stays at that count.
            if (nodes.Count > AbilitySlotConfig.numberOfNodes)
            {
                RemoveFirstNode();
            }

            return node;
        }

        private void RemoveFirstNode()
        {
            SimplePool.Despawn(nodes[0].gameObject);
            nodes.RemoveAt(0);
        }

        protected override void OnDeactivate()
        {           
            // The player is cleared so a second deactivation does not stop the sound again.
            if (trailLoopAudioPlayer != null)
            {
                trailLoopAudioPlayer.Stop();
                trailLoopAudioPlayer = null;
            }

            trailPlacementRoutine.Stop();

            for (int i = 0; i < nodes.Count; i++)
            {
                SimplePool.Despawn(nodes[i].gameObject);
            }
        }

        protected override void OnFlickerShow()
        {
            for (int i = 0; i < nodes.Count; i++)
            {
                nodes[i].Show();
            }
        }

        protected override void OnFlickerHide()
        {
            for (int i = 0; i < nodes.Count; i++)
            {
                nodes[i].Hide();
            }
        }
    }
}
