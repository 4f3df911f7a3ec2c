/*
 * Checks the trigger volume's enter, re-entry and exit events for a target that counts only while
 * its point is in the camera's view. Build resets the engine, places a main camera at z -10 and
 * puts the trigger sphere and the target at one position; tests then move or toggle objects, tick,
 * and compare the three event counters.
 */
using System.IO;
using Pelsara.Framework.Gameplay;
using Pelsara.Galaga.Gameplay.Triggers;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Engine")]
    public class TriggerVolumeTests
    {
        private GameObject target;
        private InFieldTriggerVolume volume;
        /// <summary>
        /// Counters raised by the volume's three events, compared as tuples in the asserts.
        /// </summary>
        private int enters, alreadyContained, exits;

        // A camera at z = -10 looking along +z, a trigger volume and a target with a point-in-view
        // check, both at the given position.
        private void Build(Vector3 position)
        {
            StandIn.Engine.Reset();
            StandIn.Engine.PersistentDataPath = Directory.CreateTempSubdirectory().FullName;
            // The MainCamera tag lets the camera be found as Camera.main.
            var camera = new GameObject("Camera") { tag = "MainCamera" };
            camera.AddComponent<Camera>();
            camera.transform.position = new Vector3(0f, 0f, -10f);

            var volumeObject = new GameObject("Bullet");
            volumeObject.AddComponent<SphereCollider>().isTrigger = true;
            volumeObject.transform.position = position;
            volume = volumeObject.AddComponent<InFieldTriggerVolume>();
            volume.OnTriggerEnterEvent += (v, c) => enters++;
            volume.OnTriggerEnterWhenAlreadyContainedEvent += (v, c) => alreadyContained++;
            volume.OnTriggerExitEvent += (v, c) => exits++;

            target = new GameObject("Enemy");
            target.AddComponent<SphereCollider>();
            target.AddComponent<PointInFieldTriggerable>();
            target.transform.position = position;
        }

        [Fact]
        public void ReenteringWithoutAnExitFiresAlreadyContainedAndLeavingFiresExit()
        {
            Build(Vector3.zero);
            StandIn.Engine.Tick(0.1f);
            // The first tick, with both objects overlapping at the origin in view, gives one plain
            // enter.
            Assert.Equal((1, 0, 0), (enters, alreadyContained, exits));

            // Deactivated inside the volume (as a despawn does): no exit, so the return is a re-entry.
            target.SetActive(false);
            StandIn.Engine.Tick(0.1f);
            target.SetActive(true);
            StandIn.Engine.Tick(0.1f);
            Assert.Equal((1, 1, 0), (enters, alreadyContained, exits));

            // Moving the target 50 units up takes it out of the overlap, which gives the first
            // exit.
            target.transform.position = new Vector3(0f, 50f, 0f);
            StandIn.Engine.Tick(0.1f);
            Assert.Equal((1, 1, 1), (enters, alreadyContained, exits));
        }

        [Fact]
        public void TargetOverlappingBeforeItIsInViewEntersOnceItComesIntoView()
        {
            // At x 500 both objects overlap, but far outside the view, so no enter fires.
            Build(new Vector3(500f, 0f, 0f));
            StandIn.Engine.Tick(0.1f);
            StandIn.Engine.Tick(0.1f);
            Assert.Equal(0, enters);

            // Moving both to the origin brings the overlap into view, which counts as a first
            // enter and not as a re-entry.
            volume.transform.position = Vector3.zero;
            target.transform.position = Vector3.zero;
            StandIn.Engine.Tick(0.1f);
            StandIn.Engine.Tick(0.1f);
            Assert.Equal((1, 0), (enters, alreadyContained));
        }
    }
}
