/*
 * Builds the gameplay prefabs in code and records them in scene.Prefabs by object name, so the
 * pool controllers can later find one for each enum value through a name derived from that value.
 * Register makes everything that needs no config and also registers some of it with the assets.
 * Build needs the loaded config for the twin ship data, so it makes the twin ships and then the
 * four pool controllers. Helpers create objects, add components with named serialized fields, and
 * make trigger spheres and layer masks. Damage prefabs are made before ships, because the ships
 * take their cannon ammo from the bullet prefabs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelsara.Framework.Audio;
using Pelsara.Framework.Gameplay;
using Pelsara.Framework.Time;
using Pelsara.Galaga;
using Pelsara.Galaga.Data.Gacha;
using Pelsara.Galaga.Gameplay;
using Pelsara.Galaga.Gameplay.Abilities;
using Pelsara.Galaga.Gameplay.Damage;
using Pelsara.Galaga.Gameplay.Deployable;
using Pelsara.Galaga.Gameplay.Effect;
using Pelsara.Galaga.Gameplay.Hazards;
using Pelsara.Galaga.Gameplay.Pickups;
using Pelsara.Galaga.Gameplay.Ship;
using Pelsara.Galaga.Gameplay.Ship.Enemy;
using Pelsara.Galaga.Gameplay.Ship.Player;
using Pelsara.Galaga.Gameplay.Triggers;
using Pelsara.Galaga.Pooling;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The prefabs Unity's project held for play: ships, bullets, damage, effects, pickups, abilities and twin ship
    /// visuals, and the pool controllers that hand them out by type. Colliders and layers are real: player bullets
    /// (Default layer) hit ENEMY ships, enemy bullets (ENEMY layer) hit PLAYER ships, pickups (their own layer) are
    /// seen by player ships and magnets only. Names are listed in host/PrefabNames.md.
    /// </summary>
    public static class Prefabs
    {
        /// <summary>Pickups: only player ships and magnet fields look at this layer.</summary>
        public const int PickupLayer = 11;

        /// <summary>The field volume and magnet fields (Unity's "Ignore Raycast" layer).</summary>
        public const int VolumeLayer = 2;

        /// <summary>Makes every prefab and registers those the asset data names. Runs before Config.json is loaded.</summary>
        public static void Register(MainContext scene)
        {
            // A new dictionary on each run, so prefabs from an earlier build do not carry over;
            // Pool later looks entries up by exact name.
            scene.Prefabs = new Dictionary<string, GameObject>();
            // Skips the first EffectPoolType name, takes the next six and adds two more names
            // given directly; each becomes a plain pooled particle prefab named after its string.
            foreach (string effect in Enum.GetNames(typeof(EffectPoolType)).Skip(1).Take(6).Concat(new[] { "AbilitySlotsParticles", "ActivateAbilityEffect" }))
            {
                Prefab(scene, Particles(effect, typeof(PoolableParticle)));
            }

            // The ordinary explosion is kept as a component because the enemy ships, the trail
            // explosion and the player explosion's continue child all point at it.
            Explosion explosion = Prefab(scene, Particles("Explosion", typeof(Explosion))).GetComponent<Explosion>();
            // The player explosion carries both Explosion and PlayerExplosion; its
            // ContinueExplosion child, built before the object is registered, spawns the ordinary
            // explosion.
            GameObject playerExplosion = Particles("PlayerExplosion", typeof(Explosion), typeof(PlayerExplosion));
            Add<SpawnExplosionOnContinue>(Obj("ContinueExplosion", playerExplosion.transform), ("explosion", explosion));
            Prefab(scene, playerExplosion);
            Prefab(scene, Particles("ExplosionTrail", typeof(ExplosionTrail)));
            GameObject trailExplosion = Obj("EnemyShipTrailExplosion");
            // A Rigidbody with gravity turned off; unlike the ability volumes, it is not made
            // kinematic.
            trailExplosion.AddComponent<Rigidbody>().useGravity = false;
            // The array holds eleven references to the same explosion object.
            Add<EnemyShipTrailExplosion>(trailExplosion, ("enemiesExplosionPrefabs", Enumerable.Repeat(explosion.gameObject, 11).ToArray()));
            Prefab(scene, trailExplosion);

            // BuildShips reads the EnemyBullet and PlayerBullet entries from scene.Prefabs, so
            // BuildDamage must run before it; BuildShips also receives both explosions made above.
            BuildDamage(scene);
            BuildShips(scene, explosion, playerExplosion.GetComponent<Explosion>());
            BuildPickups(scene);
            BuildAbilities(scene);

            // A blank sprite and a blank clip are registered with the assets by name, for data
            // that asks for them.
            scene.Assets.Register("BlankSprite", Blank.Make(typeof(Sprite), null, "BlankSprite"));
            scene.Assets.Register("BlankClip", Blank.Make(typeof(AudioClip), null, "BlankClip"));
            scene.Assets.Register("MissionVisual", Prefab(scene, Obj("MissionVisual")));
            // Makes one visual per GachaVisual value, named GachaVisual_ plus the value name, and
            // registers it both as a prefab and with the assets under that same name.
            foreach (GachaVisual visual in Enum.GetValues(typeof(GachaVisual)))
            {
                scene.Assets.Register("GachaVisual_" + visual, Prefab(scene, Obj("GachaVisual_" + visual)));
            }

            // Unlike the visuals, the gacha particles are registered with the assets as their
            // ParticleController component rather than as the object.
            scene.Assets.Register("GachaOpenParticles", Prefab(scene, Particles("GachaOpenParticles", typeof(ParticleController))).GetComponent<ParticleController>());
        }

        /// <summary>The pool controllers, under the gameplay root, with a prefab for every value they are keyed on.</summary>
        public static void Build(MainContext scene)
        {
            // Twin ships are made here rather than in Register because each is wired with its
            // ship's entry from the player ships config, which is loaded between the two calls.
            foreach (PlayerShipType type in Enum.GetValues(typeof(PlayerShipType)))
            {
                GameObject twin = Obj("TwinShip_" + type);
                Add<TwinShipVisual>(twin, ("playerShipData", scene.Config.PlayerShipsConfig.GetPlayerShipConfig(type)));
                // The model child gets four empty clips; ReleasedAnimation lasts 2.2 s and the
                // others 1 s.
                Clips(Obj("Model", twin.transform), ("StartIdle", 1f), ("ReleasedAnimation", 2.2f), ("EndIdle", 1f), ("FlyAwayFromPlayer", 1f));
                Prefab(scene, twin);
            }

            // All four pool controllers go on this one Pools object; Add reuses a component only
            // of exactly the same type, so each controller type gets its own.
            GameObject pools = Obj("Pools", scene.Gameplay.transform);
            // Each pool gets an entry only for enum values whose derived name matches a registered
            // prefab; for example, GameplayPoolType.JumboBullet finds the JumboBullet bullet, and
            // a value with no prefab is skipped.
            Pool<GameplayPoolController, GameplayPoolData, GameplayPoolType>(scene, pools, t => t.ToString());
            Pool<EffectPoolController, EffectPoolData, EffectPoolType>(scene, pools, t => t.ToString());
            // BuildAbilities names ability prefabs type + Ability, so AbilityType.Ghost maps to
            // GhostAbility; AbilityType.None maps to NoneAbility, which is never made, so it gets
            // no entry.
            Pool<AbilityPoolController, AbilityPoolData, AbilityType>(scene, pools, t => t + "Ability");
            // The TwinShip_ names match the twin ships made at the top of this method, which is
            // why those are made first.
            Pool<TwinShipPoolController, TwinShipPoolData, PlayerShipType>(scene, pools, t => "TwinShip_" + t);
        }

        #region Helpers (also used by GameplayScene)

        internal static GameObject Obj(string name, Transform parent = null, Vector3 position = default(Vector3), int layer = 0)
        {
            // The layer is set only on this object; children made with Obj start on layer 0 unless
            // given one, so a ship's Model child is not on the ship's layer.
            var gameObject = new GameObject(name) { layer = layer };
            // Parenting with worldPositionStays false and then setting localPosition makes the
            // position relative to the parent; with no parent the object sits at the root and the
            // position is in world space.
            gameObject.transform.SetParent(parent, false);
            gameObject.transform.localPosition = position;
            return gameObject;
        }

        /// <summary>
        /// Adds a component (or takes the one of exactly that type a RequireComponent already added, as the editor
        /// does) and sets its serialized fields by name.
        /// </summary>
        internal static T Add<T>(GameObject gameObject, params (string Field, object Value)[] fields) where T : Component
        {
            // Matching on the exact type keeps a subclass from being reused: Add<TriggerVolume> on
            // an object that already has an InFieldTriggerVolume adds a new TriggerVolume.
            T component = gameObject.GetComponents<T>().FirstOrDefault(c => c.GetType() == typeof(T)) ?? gameObject.AddComponent<T>();
            foreach ((string field, object value) in fields)
            {
                // Fields are set by serialized name, in the order given.
                Wire.Set(component, field, value);
            }

            return component;
        }

        internal static SphereCollider Sphere(GameObject gameObject, float radius)
        {
            var collider = gameObject.AddComponent<SphereCollider>();
            // Every collider made here is a trigger, so objects report overlaps without colliding
            // physically.
            collider.isTrigger = true;
            collider.radius = radius;
            return collider;
        }

        internal static LayerMask Mask(params int[] layers)
        {
            // ORs one bit per layer into an int that converts to a LayerMask: Mask(2, 11) is 4 |
            // 2048 = 2052, and Mask() with no layers is 0.
            return layers.Aggregate(0, (mask, layer) => mask | 1 << layer);
        }

        /// <summary>A legacy Animation with blank clips of the given names and lengths.</summary>
        internal static Animation Clips(GameObject gameObject, params (string Name, float Length)[] clips)
        {
            var animation = gameObject.AddComponent<Animation>();
            foreach ((string name, float length) in clips)
            {
                // Each clip is stored under its own name and has a length but no curves.
                animation.AddClip(new AnimationClip { name = name, length = length }, name);
            }

            return animation;
        }

        /// <summary>A sound of one blank one-second clip.</summary>
        internal static AudioContext Sound(AudioOption options = 0)
        {
            var clip = (AudioClip)Blank.Make(typeof(AudioClip), null, "Clip");
            // The one blank clip goes into the ScriptableObject's clips array next to the given
            // options; with no argument the options value is 0.
            return Wire.Set(Wire.Set(ScriptableObject.CreateInstance<AudioContext>(), "clips", new[] { clip }), "options", options);
        }

        internal static AnimationCurve Fade()
        {
            // Starts at 1 and falls to 0 by 0.3; the enemy ships use it as their hit curve.
            return new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(0.3f, 0f));
        }

        internal static Transform[] Points(GameObject parent, params Vector3[] positions)
        {
            // Points are named FirePoint0, FirePoint1 and so on by index and are placed at the
            // given local positions under the parent.
            return positions.Select((position, i) => Obj("FirePoint" + i, parent.transform, position).transform).ToArray();
        }

        #endregion

        private static GameObject Prefab(MainContext scene, GameObject gameObject)
        {
            // Registers under the object's name, so a later object with the same name replaces the
            // entry. It returns the object it was given, not what Blank.Prefab made, so callers
            // keep working on the built object.
            scene.Prefabs[gameObject.name] = Blank.Prefab(gameObject);
            return gameObject;
        }

        /// <summary>A one-second particle effect with the given components.</summary>
        private static GameObject Particles(string name, params Type[] components)
        {
            GameObject gameObject = Obj(name);
            // Every effect runs once for 1 s, and its particles live 0.5 s.
            ParticleSystem.MainModule main = gameObject.AddComponent<ParticleSystem>().main;
            main.duration = 1f;
            main.loop = false;
            main.startLifetime = 0.5f;
            foreach (Type type in components)
            {
                gameObject.AddComponent(type);
            }

            return gameObject;
        }

        private static void Pool<TController, TData, TEnum>(MainContext scene, GameObject pools, Func<TEnum, string> prefabName)
            where TController : Component where TData : BasePoolData<TEnum> where TEnum : struct, IConvertible
        {
            // An empty list is still assigned when no value matches, so the controller is always
            // added.
            var data = new List<TData>();
            // Enum.GetValues lists values sorted by their underlying numbers, so the entries come
            // out in that order.
            foreach (TEnum type in Enum.GetValues(typeof(TEnum)))
            {
                if (scene.Prefabs.TryGetValue(prefabName(type), out GameObject prefab))
                {
                    // Activator is called with nonPublic true, so a non-public parameterless
                    // constructor on the data type is enough.
                    var entry = (TData)Activator.CreateInstance(typeof(TData), true);
                    data.Add(Wire.Set(Wire.Set(entry, "prefab", prefab), "type", type));
                }
            }

            Add<TController>(pools, ("data", data));
        }

        private static void BuildDamage(MainContext scene)
        {
            // Player bullets move at 300 or 200 (homing at 150) and hit ENEMY objects; the two
            // enemy bullets move at 120 and 100 and hit PLAYER objects.
            GameObject bullet = Bullet<BaseBullet>(scene, "PlayerBullet", true, 300f);
            Bullet<BaseBullet>(scene, "RedPlayerBullet", true, 300f);
            Bullet<BaseBullet>(scene, "BarrageBullet", true, 200f);
            // The pairs after the speed are the bullet type's own fields, set after speed, targets
            // and damageableType.
            Bullet<RicochetBullet>(scene, "RicochetBullet", true, 200f, ("enemyDeflectionAngle", 90f), ("screenBoundsDeflectionAngle", 45f));
            Bullet<PiercingBullet>(scene, "PiercingBullet", true, 300f, ("pierceEffect", EffectPoolType.PiercingBulletHitEffect));
            // Homing and explosive bullets name one of the damage pool types made in the loop
            // below, plus an explosion radius; JumboBullet uses the ExplosiveBullet component with
            // JumboBulletDamage instead.
            Bullet<HomingBullet>(scene, "HomingBullet", true, 150f, ("explosionType", GameplayPoolType.ExplosionDamage), ("explosionRadius", 15f));
            // Only the ExplosiveBullet prefab gets the debris spawner, added to the object Bullet
            // returns.
            Bullet<ExplosiveBullet>(scene, "ExplosiveBullet", true, 200f, ("explosionType", GameplayPoolType.ExplosionDamage), ("explosionRadius", 20f))
                .AddComponent<ExplosiveShotDebrisSpawner>();
            Bullet<ExplosiveBullet>(scene, "JumboBullet", true, 200f, ("explosionType", GameplayPoolType.JumboBulletDamage), ("explosionRadius", 15f));
            Bullet<BaseBullet>(scene, "EnemyBullet", false, 120f);
            Bullet<BaseBullet>(scene, "BossBullet", false, 100f);

            foreach (string name in new[] { "ExplosionDamage", "JumboBulletDamage", "GhostReemergenceDamage", "EnemyJumboBulletDamage" })
            {
                // Only EnemyJumboBulletDamage comes from enemies: it sits on ENEMY and looks for
                // PLAYER, while the other three sit on Default and look for ENEMY.
                bool fromPlayer = name != "EnemyJumboBulletDamage";
                GameObject damage = Obj(name, layer: fromPlayer ? 0 : Layers.ENEMY);
                Volume<InFieldTriggerVolume>(damage, fromPlayer ? Layers.ENEMY : Layers.PLAYER, 1f);
                // Each damage object is given its target side twice, once as a damageable type
                // list and once as a layer mask.
                Add<ExplosionDamage>(damage, ("targets", Targets(fromPlayer)), ("collisitoMask", Mask(fromPlayer ? Layers.ENEMY : Layers.PLAYER)));
                Prefab(scene, damage);
            }

            // The mine is a trigger of radius 10 that looks for ENEMY objects; no fields are set
            // on the Mine component.
            GameObject mine = Obj("Mine");
            Volume<InFieldTriggerVolume>(mine, Layers.ENEMY, 10f);
            mine.AddComponent<Mine>();
            Prefab(scene, mine);

            // Debris has a radius 3 volume that sees ENEMY and damages the Enemy type on hit.
            GameObject debris = Obj("DebrisHazard");
            Volume<InFieldTriggerVolume>(debris, Layers.ENEMY, 3f);
            Add<OnHitDamageTrigger>(debris, ("targets", Targets(true)));
            Prefab(scene, debris);

            GameObject node = Obj("TrailNode");
            // The node holds its edge trigger box and a beam as children, and it damages the Enemy
            // type through AbilityVolume.
            var edge = Obj("Edge", node.transform).AddComponent<BoxCollider>();
            edge.isTrigger = true;
            Add<TrailNode>(node, ("edgeCollider", edge), ("beam", Beam(Obj("Beam", node.transform))));
            AbilityVolume(node, DamageableType.Enemy);
            Prefab(scene, node);

            GameObject rocketTrail = Obj("RocketTrail");
            // The rocket trail has no collider or layer mask.
            rocketTrail.AddComponent<FollowTransform>();
            rocketTrail.AddComponent<BaseTrail>();
            Prefab(scene, rocketTrail);

            GameObject asteroid = Obj("HyperspaceAstroid");
            // The asteroid uses a plain TriggerVolume of radius 5 that sees PLAYER; Volume returns
            // it so it can be handed to the Hazard.
            Add<Hazard>(asteroid, ("triggerVolume", Volume<TriggerVolume>(asteroid, Layers.PLAYER, 5f)));
            Prefab(scene, asteroid);
            // A standalone electric beam prefab, separate from the beam under each trail node.
            Prefab(scene, Beam(Obj("ElectricBeam")).gameObject);
        }

        /// <summary>An electric beam with the one mesh (and renderer) whose material it scrolls.</summary>
        private static ElectricBeam Beam(GameObject gameObject)
        {
            GameObject mesh = Obj("Mesh", gameObject.transform);
            mesh.AddComponent<MeshRenderer>();
            // The beam's one MeshFilter sits on a child that also has a renderer and goes in as a
            // one-element array.
            return Add<ElectricBeam>(gameObject, ("meshFilters", new[] { mesh.AddComponent<MeshFilter>() }));
        }

        private static List<DamageableType> Targets(bool fromPlayer)
        {
            // Makes a new one-element list on every call, so no two components share a list.
            return new List<DamageableType> { fromPlayer ? DamageableType.Enemy : DamageableType.Player };
        }

        private static T Volume<T>(GameObject gameObject, int seenLayer, float radius) where T : TriggerVolume
        {
            // The radius sets the trigger sphere, and seenLayer sets the mask of the T component
            // added after it.
            Sphere(gameObject, radius);
            return Add<T>(gameObject, ("collisionMask", Mask(seenLayer)));
        }

        /// <summary>A bullet: a player bullet on the Default layer hits ENEMY, an enemy bullet on ENEMY hits PLAYER.</summary>
        private static GameObject Bullet<T>(MainContext scene, string name, bool fromPlayer, float speed, params (string, object)[] fields) where T : BaseBullet
        {
            // All bullets share a radius 1.5 volume; the layer and the mask both come from
            // fromPlayer, so a bullet never sees its own layer.
            GameObject bullet = Obj(name, layer: fromPlayer ? 0 : Layers.ENEMY);
            Volume<InFieldTriggerVolume>(bullet, fromPlayer ? Layers.ENEMY : Layers.PLAYER, 1.5f);
            if (!fromPlayer)
            {
                // Hittable (by the plasma barrier) once on screen.
                bullet.AddComponent<PointInFieldTriggerable>();
            }

            // The common fields come first and the extra pairs after them, so an extra pair that
            // repeats a common name is set last.
            Add<T>(bullet, new (string, object)[]
            {
                ("speed", speed), ("targets", Targets(fromPlayer)),
                ("damageableType", fromPlayer ? DamageableType.PlayerBullet : DamageableType.EnemyBullet),
            }.Concat(fields).ToArray());
            return Prefab(scene, bullet);
        }

        /// <summary>A ship's collider, with the in-field point that lets bullets count it as hit only once it is on screen.</summary>
        private static void Hull(GameObject ship, int seenLayer, float radius)
        {
            // Ships use a plain TriggerVolume rather than the in-field one that bullets use.
            Volume<TriggerVolume>(ship, seenLayer, radius);
            ship.AddComponent<PointInFieldTriggerable>();
        }

        private static void BuildShips(MainContext scene, Explosion explosion, Explosion playerExplosion)
        {
            // Every enemy type fires the one EnemyBullet prefab read back from scene.Prefabs.
            BaseBullet enemyBullet = scene.Prefabs["EnemyBullet"].GetComponent<BaseBullet>();
            foreach (Enemy.Type type in Enum.GetValues(typeof(Enemy.Type)))
            {
                GameObject enemy = Obj("Enemy_" + type, layer: Layers.ENEMY);
                // Commander and SpecialCommander start with 2 health; every other type starts with
                // 1.
                float health = type == Enemy.Type.Commander || type == Enemy.Type.SpecialCommander ? 2f : 1f;
                EnemyShip ship = Add<EnemyShip>(enemy, ("type", type), ("initialHealth", health), ("explosionPrefab", explosion));
                Add<EnemyShipCannon>(enemy, ("ammoPrefab", new[] { enemyBullet }));
                enemy.AddComponent<EnemyShipMovement>();
                // Enemy hulls have radius 6 and look for PLAYER.
                Hull(enemy, Layers.PLAYER, 6f);
                Add<EnemyMaterialControl>(enemy, ("hitCurve", Fade()));
                GameObject model = Obj("mainGeoGrp", enemy.transform);
                // A blank placeholder material, so the hit flash, colour and rank have somewhere to go.
                model.AddComponent<MeshRenderer>().sharedMaterial = (Material)Blank.Make(typeof(Material), model.transform, "EnemyMaterial");
                model.AddComponent<RendererVisibilityChecker>();
                model.AddComponent<Animator>();
                if (type == Enemy.Type.SpecialCommander)
                {
                    // Only the SpecialCommander carries a twin ship, with its pickup offset 12
                    // units back along z.
                    Add<TwinShipContainer>(enemy, ("pickupOffset", new Vector3(0f, 0f, -12f)));
                }

                // Enemies are registered with the assets as their EnemyShip component; player
                // ships below are registered as the whole object.
                scene.Assets.Register(enemy.name, Prefab(scene, enemy).GetComponent<EnemyShip>());
            }

            BaseBullet bullet = scene.Prefabs["PlayerBullet"].GetComponent<BaseBullet>();
            foreach (PlayerShipType type in Enum.GetValues(typeof(PlayerShipType)))
            {
                GameObject ship = Obj("PlayerShip_" + type, layer: Layers.PLAYER);
                GameObject model = Obj("Model", ship.transform);
                Clips(model, ("PlayerShip_Shop", 1f)); // the ship select screen's swing
                GameObject invulnerable = Obj("Invulnerability", ship.transform);
                invulnerable.SetActive(false);
                // The beam connectors are children placed 5 units left and right of the ship.
                Add<PlayerShip>(ship, ("explosionPrefab", playerExplosion), ("playerShipModel", model),
                    ("playerShipRenderer", model.AddComponent<MeshRenderer>()), ("invulnerabilityVisuals", invulnerable),
                    ("beamConnectorPointLeft", Obj("BeamLeft", ship.transform, new Vector3(-5f, 0f, 0f)).transform),
                    ("beamConnectorPointRight", Obj("BeamRight", ship.transform, new Vector3(5f, 0f, 0f)).transform));
                // The player hull's volume looks for the pickup layer with radius 5; enemy bullets
                // find the ship through their own PLAYER masks.
                Hull(ship, PickupLayer, 5f);
                // Player ships fire PlayerBullet at fireRate 5 and start with no main offensive
                // ability.
                Add<PlayerShipCannon>(ship, ("ammoPrefab", new[] { bullet }), ("fireRate", 5f));
                Add<PlayerShipAbilityController>(ship, ("mainOffensiveAbilityType", AbilityType.None));
                ship.AddComponent<ShipSwing>();
                scene.Assets.Register(ship.name, Prefab(scene, ship));
            }
        }

        private static void BuildPickups(MainContext scene)
        {
            (Type Component, PickUpType Type, EffectPoolType Effect)[] pickups =
            {
                (typeof(CoinsPickUp), PickUpType.Coins, EffectPoolType.CoinPickupSparkle),
                (typeof(HyperspaceCoinsPickUp), PickUpType.HyperSpaceCoins, EffectPoolType.CoinPickupSparkle),
                (typeof(AbilityPickUp), PickUpType.Ability, EffectPoolType.AbilityPickupSparkle),
                (typeof(FireRatePickUp), PickUpType.FireRate, EffectPoolType.FireRatePickupSparkle),
                (typeof(WarpCapsulePickUp), PickUpType.WarpCapsule, EffectPoolType.CoinPickupSparkle),
            };
            // Coins, warp capsules and hyperspace coins share the coin sparkle. Each pickup has
            // only a radius 4 trigger sphere on the pickup layer and no volume of its own; player
            // hulls and magnets find it through their masks.
            foreach ((Type component, PickUpType type, EffectPoolType effect) in pickups)
            {
                GameObject pickup = Obj("PickUp_" + type, layer: PickupLayer);
                Sphere(pickup, 4f);
                // Only hyperspace coins get a lens flare child.
                if (type == PickUpType.HyperSpaceCoins)
                {
                    Obj("Flare", pickup.transform).AddComponent<LensFlare>();
                }

                // The component is added by Type, so its fields are set through Wire.Set rather
                // than through Add.
                Wire.Set(Wire.Set(pickup.AddComponent(component), "type", type), "pickupEffect", effect);
                Prefab(scene, pickup);
            }
        }

        /// <summary>
        /// An ability's damage volume on the object: a kinematic body, so that the trigger messages of the colliders
        /// below it reach it, and an AbilityDamageTrigger that sees ENEMY-layer objects and hits the target type.
        /// </summary>
        private static void AbilityVolume(GameObject gameObject, DamageableType target)
        {
            gameObject.AddComponent<Rigidbody>().isKinematic = true;
            Add<AbilityDamageTrigger>(gameObject, ("targets", new List<DamageableType> { target }));
            // The volume sees ENEMY, which also holds enemy bullets, so the plasma barrier's
            // EnemyBullet target is reached through the same mask.
            Add<InFieldTriggerVolume>(gameObject, ("collisionMask", Mask(Layers.ENEMY)));
        }

        private static GameObject Ability<T>(MainContext scene, AbilityType type, Func<GameObject, (string, object)[]> fields = null) where T : BaseAbility
        {
            // The name type + Ability is what the ability pool looks up.
            GameObject ability = Obj(type + "Ability");
            // The turret and the plasma barrier are placed once, ahead of the ship; the others move with it.
            if (type != AbilityType.Turret && type != AbilityType.PlasmaBarrier)
            {
                ability.AddComponent<FollowTransform>();
            }

            // The fields callback runs before T is added, so any children, colliders or bodies it
            // creates are already in place; with no callback, T gets no fields.
            Add<T>(ability, fields == null ? new (string, object)[0] : fields(ability));
            return Prefab(scene, ability);
        }

        private static void BuildAbilities(MainContext scene)
        {
            foreach (AbilityType magnet in new[] { AbilityType.MainMagnet, AbilityType.SAMagnet })
            {
                // The main magnet stays on, is not upgradeable and has coin multiplier 0; the SA
                // magnet auto-deactivates, is upgradeable and multiplies coins by 2.
                bool main = magnet == AbilityType.MainMagnet;
                Ability<MagnetPickUpField>(scene, magnet, go =>
                {
                    // The magnet object moves to layer 2 and watches the pickup layer through a
                    // radius 30 volume, matching its radius field.
                    go.layer = VolumeLayer;
                    Volume<TriggerVolume>(go, PickupLayer, 30f);
                    return new (string, object)[] { ("abilityType", magnet), ("autoDeactivate", !main), ("upgradeable", !main), ("radius", 30f), ("coinMultipler", main ? 0 : 2) };
                });
            }

            // One shared offset, 6 units forward, for the single fire points below.
            Vector3 ahead = new Vector3(0f, 0f, 6f);
            // Ghost names the GhostReemergenceDamage pool type made in BuildDamage.
            Ability<GhostAbility>(scene, AbilityType.Ghost, go => new (string, object)[] { ("abilityType", AbilityType.Ghost), ("explosionType", GameplayPoolType.GhostReemergenceDamage) });
            Ability<JumboShotAbility>(scene, AbilityType.JumboShot, go => new (string, object)[]
                { ("abilityType", AbilityType.JumboShot), ("bulletType", GameplayPoolType.JumboBullet), ("fireRate", 2f), ("firePoints", Points(go, ahead)) });
            Ability<MineAbility>(scene, AbilityType.Mines);
            Ability<PiercingBulletAbility>(scene, AbilityType.PiercingBullets, go => new (string, object)[] { ("firePoints", Points(go, ahead)) });
            Ability<PlasmaBarrierAbility>(scene, AbilityType.PlasmaBarrier, go =>
            {
                // The wall is 10 wide at scale 1, so scaleTransform's x of width / 10 makes it the slot's width.
                GameObject scale = Obj("Scale", go.transform);
                var wall = scale.AddComponent<BoxCollider>();
                wall.isTrigger = true;
                wall.size = new Vector3(10f, 4f, 4f);
                // The barrier's volume targets EnemyBullet, the damageable type that enemy bullets
                // carry.
                AbilityVolume(go, DamageableType.EnemyBullet);
                return new (string, object)[]
                {
                    ("flickerGameObject", Obj("Flicker", go.transform)), ("scaleTransform", scale.transform),
                    ("leftParticle", Obj("LeftParticle", go.transform).AddComponent<ParticleSystem>().transform),
                    ("rightParticle", Obj("RightParticle", go.transform).AddComponent<ParticleSystem>().transform),
                };
            });
            // Explosive shots fire ExplosiveBullet and aim a laser up to 300 long that sees ENEMY;
            // the laser child has three pulse clips.
            Ability<ExplosiveShotAbility>(scene, AbilityType.ExplosiveShot, go => new (string, object)[]
            {
                ("bulletType", GameplayPoolType.ExplosiveBullet), ("firePoints", Points(go, ahead)), ("laserMaxLength", 300f), ("collisionMask", Mask(Layers.ENEMY)),
                ("laserAnimation", Clips(Obj("Laser", go.transform), ("ExplosiveBulletTargetingSlowPulse", 1f), ("ExplosiveBulletTargetingMidPulse", 1f), ("ExplosiveBulletTargetingFastPulse", 1f))),
            });
            Ability<RicochetBulletAbility>(scene, AbilityType.RicochetBullets, go => new (string, object)[] { ("duration", 8f), ("fireRate", 4f), ("firePoints", Points(go, ahead)) });
            // Two fire points sit 5 left and right and 4 ahead; the bullet types follow the same
            // order, PlayerBullet and then RedPlayerBullet.
            Ability<TwinZapperAbility>(scene, AbilityType.TwinZapper, go => new (string, object)[]
            {
                ("firePoints", Points(go, new Vector3(-5f, 0f, 4f), new Vector3(5f, 0f, 4f))),
                ("firePointBullets", new[] { GameplayPoolType.PlayerBullet, GameplayPoolType.RedPlayerBullet }),
            });
            Ability<TrailAbility>(scene, AbilityType.Trail);
            Ability<TwinLaserAbility>(scene, AbilityType.TwinLaser, go =>
            {
                // The two fire points serve as the lasers; each gets a Tip child and its own
                // ParticleSystem.
                Transform[] lasers = Points(go, new Vector3(-5f, 0f, 4f), new Vector3(5f, 0f, 4f));
                return new (string, object)[]
                {
                    ("lasers", lasers.Select(l => l.gameObject).ToArray()), ("laserTips", lasers.Select(l => Obj("Tip", l)).ToArray()),
                    ("laserParticles", lasers.Select(l => l.gameObject.AddComponent<ParticleSystem>()).ToArray()),
                    ("damage", 1f), ("laserRadius", 5f), ("collisionMask", Mask(Layers.ENEMY)), ("targets", Targets(true)),
                };
            });
            Ability<MissileBarrageAbility>(scene, AbilityType.MissileBarrage, go => new (string, object)[] { ("firePoints", Points(go, new Vector3(-5f, 0f, 0f), new Vector3(5f, 0f, 0f))) });
            Ability<CircleBarrageAbility>(scene, AbilityType.CircleBarrage, go =>
            {
                // new Vector3[8] makes eight points at the local origin, which are then turned
                // about y in 45 degree steps: index 2 faces 90 and index 7 faces 315.
                Transform[] points = Points(go, new Vector3[8]);
                for (int i = 0; i < points.Length; i++)
                {
                    points[i].localRotation = Quaternion.Euler(0f, i * 45f, 0f);
                }

                return new (string, object)[] { ("firePoints", points) };
            });
            Ability<SpreadshotAbility>(scene, AbilityType.Spreadshot, go => new (string, object)[]
                { ("bulletType", GameplayPoolType.PlayerBullet), ("damage", 1f), ("firerate", 5f), ("bulletAngle", 10f) });
            Ability<TurretAbility>(scene, AbilityType.Turret, go =>
            {
                // The fire point hangs under RotationPoint, 6 ahead of it, so turning that point
                // aims it.
                GameObject rotation = Obj("RotationPoint", go.transform);
                return new (string, object)[] { ("bulletType", GameplayPoolType.ExplosiveBullet), ("rotationPoint", rotation.transform), ("fireRate", 2f), ("firePoints", Points(rotation, ahead)) };
            });
            Ability<RamShieldAbility>(scene, AbilityType.RamShield);
        }
    }
}
