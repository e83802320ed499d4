// Part of the player: the prefabs a battle loads by path (Resources): the enemies "Enemies/1".."23"
// (uID 0..22), the turrets "Turrets/1".."7", their looks "Turrets/animations/<id>", the projectiles
// (turrets/rocket_proj, turrets/aa_proj, turrets/bolt) and the generator's energy ball
// (turrets/eBall); and the health bar the scene holds. An enemy prefab holds its stats as a Unity
// prefab does (read here from EnemiesConfig, the enemy's line); a turret prefab holds zeros, as
// DBUnits adds its TurretsConfig lines to them. What the configs can't say is chosen here: flying,
// Transparency, stop distance, one-lane shooting, projectiles, turning speed, colliders and the two
// auras (the healer's and the psycho turret's).
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Example
{
    static class BattlePrefabs
    {
        public const int EnemyCount = 23, TurretCount = 7;

        /// <summary>The enemy that heals the enemies around it (uID 8, the Mender), and its aura (health a second).</summary>
        public const int HealerID = 8;

        /// <summary>The enemy that goes past every turret but the generators (uID 6, the Sapper).</summary>
        const int SapperID = 6;
        public const float HealerAuraRadius = 1.5f, HealerHealth = 2f;

        /// <summary>The psycho turret's aura: percent of damage and attack speed, over the eight cells around it.</summary>
        public const float PsychoAuraRadius = 1.2f, PsychoDamage = 30f, PsychoAttackSpeed = 30f;

        /// <summary>The turret types the psycho turret buffs (not the generator).</summary>
        const string PsychoTargets = "gun:rocket:aa:slow:bash:electro";

        public static void Register()
        {
            for (int n = 1; n <= EnemyCount; n++)
            {
                int id = n - 1;
                Engine.RegisterPrefab("Enemies/" + n, () => Enemy(id));
            }
            for (int n = 1; n <= TurretCount; n++)
            {
                int type = n;
                Engine.RegisterPrefab("Turrets/" + n, () => Turret(type));
                for (int variant = 0; variant <= 8; variant++)
                {
                    int look = n * 10 + variant;
                    Engine.RegisterPrefab("Turrets/animations/" + look, () => TurretLook(look));
                }
            }
            Engine.RegisterPrefab("turrets/rocket_proj", () => Projectile("rocket_proj", 5f));
            Engine.RegisterPrefab("turrets/aa_proj", () => Projectile("aa_proj", 8f));
            Engine.RegisterPrefab("turrets/bolt", Bolt);
            Engine.RegisterPrefab("turrets/eBall", EnergyBall);
        }

        /// <summary>The config line whose first field is id, split at ':'; null when there is none.</summary>
        static string[] ConfigLine(string config, int id)
        {
            var asset = Resources.Load<TextAsset>(config);
            if (asset == null) return null;
            foreach (string line in asset.text.Split('\n'))
            {
                string[] fields = line.Trim().Split(':');
                if (fields.Length > 1 && int.TryParse(fields[0], out int lineId) && lineId == id) return fields;
            }
            return null;
        }

        static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

        static GameObject Child(GameObject parent, string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        static GameObject Enemy(int id)
        {
            string[] c = ConfigLine("EnemiesConfig", id);
            var go = new GameObject(c != null ? c[1] : "Enemy" + id) { layer = IgnoreRaycast };
            var stats = go.AddComponent<UnitStats>();
            stats.uID = id;
            if (c != null)
            {
                stats.uName = c[1];
                stats.unitHP = F(c[2]);
                stats.damage = F(c[3]);
                stats.attackSpeed = F(c[4]);
                stats.fireDistance = F(c[5]);
                stats.uSpeed = F(c[6]);
                stats.playerDmg = int.Parse(c[7]);
                stats.type = c[8];
                stats.experience = int.Parse(c[9]);
            }
            stats.flying = stats.type == "fly";
            // Flyers fly over the turrets shooting; the healer only heals; the sapper stops only
            // at generators; the others stop at a turret in their lane and fight it.
            stats.Transperency = stats.flying ? global::Enemy.Transparency.stopNothing
                : id == HealerID ? global::Enemy.Transparency.notAttack
                : id == SapperID ? global::Enemy.Transparency.stopGenerator : global::Enemy.Transparency.stopAll;
            stats.stopDistance = stats.fireDistance;
            stats.unitObj = go;
            go.AddComponent<AudioSource>();
            // The body that auras find; the healer has none, so that it heals the others, not itself.
            if (id != HealerID)
            {
                var body = go.AddComponent<BoxCollider>();
                body.center = new Vector3(0f, 0.4f, 0f);
                body.size = new Vector3(0.6f, 0.8f, 0.6f);
            }

            // The health bar's anchor and the look (sprite and animation)
            Child(go, "GameObject").transform.localPosition = new Vector3(0f, 0.8f, 0f);
            GameObject image = Child(go, "Image");
            image.AddComponent<SpriteRenderer>().sprite = Art.Sprite("enemy_" + id);
            image.AddComponent<Animator>();
            go.AddComponent<EnemyController>().Image = image;

            if (id == HealerID) Aura(go, "Enemy", "heal", HealerAuraRadius, EnemyTypes(), HealerHealth, 0f, 0f);
            return go;
        }

        /// <summary>Every enemy type in EnemiesConfig, ':'-separated, as Aura.targetTypes reads them.</summary>
        static string EnemyTypes()
        {
            var types = new List<string>();
            for (int id = 0; id < EnemyCount; id++)
            {
                string[] c = ConfigLine("EnemiesConfig", id);
                if (c != null && !types.Contains(c[8])) types.Add(c[8]);
            }
            return string.Join(":", types);
        }

        const int IgnoreRaycast = 2;

        /// <summary>An aura under unit: a trigger sphere on the "Ignore Raycast" layer (taps go through it).</summary>
        static void Aura(GameObject unit, string tag, string buffType, float radius, string targets, float health, float damage, float attackSpeed)
        {
            GameObject go = Child(unit, "Aura");
            go.tag = tag;
            go.layer = IgnoreRaycast;
            go.AddComponent<SpriteRenderer>().sprite = Art.Sprite("aura_" + buffType);
            var sphere = go.AddComponent<SphereCollider>();
            sphere.isTrigger = true;
            sphere.radius = radius;
            var aura = go.AddComponent<Aura>();
            BridgeScene.SetField(aura, "bufftype", buffType);
            BridgeScene.SetField(aura, "targetTypes", targets);
            BridgeScene.SetField(aura, "health", health);
            BridgeScene.SetField(aura, "damage", damage);
            BridgeScene.SetField(aura, "AS", attackSpeed);
        }

        /// <summary>A base turret (type 1..7); its stats come from its TurretsConfig lines, its look from Turrets/animations.</summary>
        static GameObject Turret(int n)
        {
            string[] c = ConfigLine("TurretsConfig", n * 10);
            string type = c != null ? c[7] : string.Empty;
            var go = new GameObject(c != null ? c[1] : "Turret" + n) { tag = "Turret" };
            var stats = go.AddComponent<UnitStats>();
            stats.isTurret = true;
            stats.unitObj = go;
            stats.buttonSprite = Art.Sprite("turret_button_" + n);
            // Projectiles: rockets, anti-air, the electro bolt and the generator's energy ball.
            stats.shootingProjectile = type == "rocket" || type == "aa" || type == "electro" || type == "generator";
            // Guns, rockets, anti-air and electro turn to their target anywhere in range; the
            // slower keeps to its lane; the generator and the psycho turret don't shoot.
            bool turning = type == "gun" || type == "rocket" || type == "aa" || type == "electro";
            stats.oneLineShootingOnly = !turning;
            stats.rotatingSpeed = type == "aa" ? 150f : type == "rocket" ? 75f : 120f;
            go.AddComponent<AudioSource>();
            var box = go.AddComponent<BoxCollider>();
            box.center = new Vector3(0f, 0.5f, 0f);
            box.size = new Vector3(0.9f, 1f, 0.9f);
            var controller = go.AddComponent<TurretController>();
            controller.buttonSprite = stats.buttonSprite;
            BridgeScene.SetField(controller, "shootingProjectile", stats.shootingProjectile);
            BridgeScene.SetField(controller, "fakeTurret", Child(go, "fakeTurret"));
            if (type == "psycho") Aura(go, "Turret", "psycho", PsychoAuraRadius, PsychoTargets, 0f, PsychoDamage, PsychoAttackSpeed);
            return go;
        }

        static GameObject TurretLook(int id)
        {
            var go = new GameObject("look" + id) { tag = "animation" };
            go.AddComponent<SpriteRenderer>().sprite = Art.Sprite("turret_" + id);
            go.AddComponent<Animator>();
            return go;
        }

        static GameObject Projectile(string name, float speed)
        {
            var go = new GameObject(name);
            var projectile = go.AddComponent<ProjectileController>();
            BridgeScene.SetField(projectile, "speed", speed);
            projectile.Image = Child(go, "Image");
            projectile.Image.AddComponent<SpriteRenderer>().sprite = Art.Sprite(name);
            projectile.Explosion = Child(go, "Explosion");
            projectile.Explosion.AddComponent<SpriteRenderer>().sprite = Art.Sprite("explosion");
            return go;
        }

        static GameObject Bolt()
        {
            var go = new GameObject("bolt");
            go.AddComponent<SpriteRenderer>().sprite = Art.Sprite("bolt");
            go.AddComponent<FPUniversalDespawner>();
            return go;
        }

        static GameObject EnergyBall()
        {
            var go = new GameObject("eBall") { tag = "EnergyBall" };
            go.AddComponent<SpriteRenderer>().sprite = Art.Sprite("energy_ball");
            go.AddComponent<SphereCollider>().radius = 0.4f;
            go.AddComponent<EnergyBall>();
            return go;
        }

        /// <summary>The health bar DBUnits gives its units: a back and the "slider" that shrinks with the health.</summary>
        public static GameObject HealthBar()
        {
            return Engine.MakePrefab(() =>
            {
                var go = new GameObject("HealthBar");
                go.AddComponent<SpriteRenderer>().sprite = Art.Sprite("health_back");
                Child(go, "slider").AddComponent<SpriteRenderer>().sprite = Art.Sprite("health_bar");
                return go;
            });
        }
    }
}
