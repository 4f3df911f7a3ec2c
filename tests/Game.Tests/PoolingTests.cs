/*
 * Tests SimplePool with an EffectPoolController that preloads one instance of a prefab.
 * PoolCallbackCounter sits on the prefab and counts the IOnPool, IOnSpawn and IOnDespawn
 * callbacks, so each test can check how often an instance was pooled, handed out and returned.
 * Every test first builds and loads the Main scene through LoadSceneWithEffectPool, since the pool
 * is filled by that scene's controller.
 */
using Host;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Pelsara.Galaga.Pooling;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Engine")]
    public class PoolingTests
    {
        public class PoolCallbackCounter : MonoBehaviour, IOnPool, IOnSpawn, IOnDespawn
        {
            /// <summary>
            /// Public fields so assertions read the counts directly; each instance keeps its own
            /// counts.
            /// </summary>
            public int Pooled, Spawned, Despawned;
            public void OnPool() { Pooled++; }
            public void OnSpawn() { Spawned++; }
            public void OnDespawn() { Despawned++; }
        }

        // A "Main" scene with an EffectPoolController that preloads one TransformSparkle prefab.
        private static void LoadSceneWithEffectPool()
        {
            StandIn.Engine.Reset();
            // A new folder per test keeps saved data from carrying over between tests.
            StandIn.Engine.PersistentDataPath = Directory.CreateTempSubdirectory().FullName;
            var prefab = new GameObject("Sparkle");
            prefab.AddComponent<PoolCallbackCounter>();
            StandIn.Engine.MarkPrefab(prefab);

            // The builder runs on each load of Main, so a reload makes a new controller and pool
            // entry.
            StandIn.Engine.RegisterScene("Main", () =>
            {
                var entry = new EffectPoolData();
                Wire.Set(entry, "prefab", prefab);
                Wire.Set(entry, "type", EffectPoolType.TransformSparkle);
                Wire.Set(entry, "preloadAmount", 1);
                var controller = new GameObject("Pools").AddComponent<EffectPoolController>();
                Wire.Set(controller, "data", new List<EffectPoolData> { entry });
            });
            StandIn.Engine.LoadScene("Main");
        }

        [Fact]
        public void PooledObjectGetsOnPoolOnceAndOnSpawnAndOnDespawnEachTime()
        {
            LoadSceneWithEffectPool();

            GameObject first = SimplePool.SpawnType(EffectPoolType.TransformSparkle, new Vector3(1f, 2f, 3f), Quaternion.identity);
            var counter = first.GetComponent<PoolCallbackCounter>();
            // The preloaded instance was pooled once at scene load and is handed out first: (1, 1,
            // 0).
            Assert.Equal((1, 1, 0), (counter.Pooled, counter.Spawned, counter.Despawned));
            Assert.True(first.activeInHierarchy);
            Assert.Null(first.transform.parent);
            Assert.Equal(new Vector3(1f, 2f, 3f), first.transform.position);

            SimplePool.Despawn(first);
            // Despawning an instance already back in the pool is ignored, so OnDespawn stays at 1.
            SimplePool.Despawn(first);
            Assert.Equal(1, counter.Despawned);
            Assert.False(first.activeSelf);
            Assert.NotNull(first.transform.parent);

            GameObject again = SimplePool.SpawnType(EffectPoolType.TransformSparkle, Vector3.zero, Quaternion.identity);
            // With the one preloaded instance returned, the next spawn reuses it: Spawned goes to
            // 2 while Pooled stays 1.
            Assert.Same(first, again);
            Assert.Equal((1, 2, 1), (counter.Pooled, counter.Spawned, counter.Despawned));

            GameObject second = SimplePool.SpawnType(EffectPoolType.TransformSparkle, Vector3.zero, Quaternion.identity);
            // The only instance is out, so the pool makes a new one, which gets its own single
            // OnPool.
            Assert.NotSame(first, second);
            Assert.Equal(1, second.GetComponent<PoolCallbackCounter>().Pooled);
        }

        [Fact]
        public void SceneReloadDestroysPooledInstancesAndTheyAreNotHandedOutAgain()
        {
            LoadSceneWithEffectPool();
            GameObject before = SimplePool.SpawnType(EffectPoolType.TransformSparkle, Vector3.zero, Quaternion.identity);
            SimplePool.Despawn(before);

            StandIn.Engine.LoadScene("Main");

            // Unity's overloaded == reports a destroyed object as null even while the C# reference
            // remains.
            Assert.True(before == null);
            GameObject after = SimplePool.SpawnType(EffectPoolType.TransformSparkle, Vector3.zero, Quaternion.identity);
            Assert.True(after != null && after.activeInHierarchy);
            // A fresh instance from the reloaded pool, spawned once; the destroyed one was not
            // handed out.
            Assert.Equal(1, after.GetComponent<PoolCallbackCounter>().Spawned);
        }

        [Fact]
        public void SpawnWithDurationDespawnsAfterItUnlessDespawnedAndReusedBefore()
        {
            LoadSceneWithEffectPool();
            GameObject timed = SimplePool.SpawnType(EffectPoolType.TransformSparkle, Vector3.zero, Quaternion.identity, 0.5f);
            // Six 0.1 s ticks make 0.6 s, past the 0.5 s duration.
            for (int i = 0; i < 6; i++)
            {
                StandIn.Engine.Tick(0.1f);
            }

            Assert.False(timed.activeSelf);
            Assert.Equal(1, timed.GetComponent<PoolCallbackCounter>().Despawned);

            timed = SimplePool.SpawnType(EffectPoolType.TransformSparkle, Vector3.zero, Quaternion.identity, 0.5f);
            SimplePool.Despawn(timed);
            GameObject reused = SimplePool.SpawnType(EffectPoolType.TransformSparkle, Vector3.zero, Quaternion.identity);
            // The timed instance was despawned by hand and respawned without a duration; 0.6 s of
            // ticks must not let the old 0.5 s timer despawn the reused object.
            for (int i = 0; i < 6; i++)
            {
                StandIn.Engine.Tick(0.1f);
            }

            Assert.Same(timed, reused);
            Assert.True(reused.activeSelf);
        }
    }
}
