// Scene "main": every crisis but the rioter, each with the plainest prefab or ObjectData carrying its script.
using System.IO;
using System.Linq;
using UnityEngine;
using Type = CrisisData.CrisisType;

public static partial class Scenes {
    /// <summary>
    /// Builds the data for every crisis except the rioter and appends it, through the mainCrises
    /// partial hook, to the list that crisisAssets starts with the rioter. crises makes one shared
    /// effect object and one talk icon. It then builds each crisis's source with local helpers: a
    /// component on an asset, a collider on the "Objects" layer, renderers, or a worn ObjectData
    /// for country actions. Each source is wrapped in a CrisisData with its level, hp, score,
    /// happiness earned, drain per second, icon, message and tutorial comic. The returned order
    /// fixes the crises' indices after the rioter. statusCrises reports infected zombies and health
    /// bars.
    /// </summary>
    static partial void mainCrises(System.Collections.Generic.List<CrisisData> crises) => crises.AddRange(Scenes.crises());

    static CrisisData[] crises() {
        // One effect object, with SelfDestruct on it, is shared by every effect field below.
        var fx = asset("Effect", typeof(SelfDestruct));
        // One 1x1 texture serves as the talk icon for the alien, the Fourth Reich and the New
        // World Order.
        var talk = new Texture2D(1, 1);
        // Adds T to the object that asset makes from the name and the extra component types, and
        // returns T, so its fields can be set directly.
        T prefab<T>(string n, params System.Type[] others) where T : Component => asset(n, others).AddComponent<T>();
        // Taps, drones, nukes and missiles find a crisis by a collider on the "Objects" layer.
        void body(Component c, float y, float radius) {
            c.gameObject.layer = LayerMask.NameToLayer("Objects");
            // The center lifts the sphere to the body's height, e.g. the alien's sphere sits at y
            // 6 with radius 4.
            var s = c.gameObject.AddComponent<SphereCollider>();
            s.center = new Vector3(0, y, 0);
            s.radius = radius;
        }
        // Each look gets its own new Standard material, so changing one renderer's material leaves
        // the others as they are.
        Renderer look(string n, Transform parent) {
            var r = make(n, parent, typeof(MeshRenderer)).GetComponent<MeshRenderer>();
            r.sharedMaterial = new Material(Shader.Find("Standard"));
            return r;
        }
        // Wraps a model in an ObjectData with a single addition on the given joint. For country
        // actions this ObjectData, not the model, becomes the crisis's source.
        ObjectData worn(ObjectData.ObjectType type, Component model, CountryBallBase.Joint joint) {
            var o = ScriptableObject.CreateInstance<ObjectData>();
            o.name = model.name;
            o.objectType = type;
            o.additions = new[] { new ObjectData.Addition { model = model.gameObject, joint = joint } };
            return o;
        }
        // The message serves as both the crisis's only message and its tutorial title; the icon
        // and comic sprites are named n and n + "_comic".
        CrisisData crisis(string n, Type type, UnityEngine.Object source, float level, float hp, int score, float earn, float drain, string message) {
            var c = ScriptableObject.CreateInstance<CrisisData>();
            c.name = n;
            c.crisisType = type;
            c.source = source;
            c.level = level;
            c.hp = hp;
            c.score = score;
            c.happinessEarn = earn;
            c.reducePerSecond = drain;
            c.icon = new Sprite { name = n };
            c.messages = new[] { message };
            c.instructionData = new TutorialPanel.Data { title = message, images = new[] { new Sprite { name = n + "_comic" } } };
            return c;
        }

        var vest = prefab<BombVest>("BombVest");
        vest.messages = new[] { "A bomb vest went off!" };
        vest.explosionVF = fx;

        var nuke = prefab<EnemyNuke>("EnemyNuke");
        nuke.throwAnimation = clip("throw", 1);
        nuke.explosionSource = fx;

        var zombies = prefab<ZombieApocalypse>("ZombieApocalypse", typeof(AudioSource));
        zombies.zombieLook = new Texture2D(1, 1) { name = "zombie" };
        zombies.transformAnimation = clip("zombie_transform", 1);
        zombies.idleAnimation = clip("zombie_idle", 2);
        zombies.walkAnimation = clip("zombie_walk", 1);
        zombies.biteAnimation = clip("zombie_bite", 0.6f);
        zombies.particleEffect = fx;
        // The moan plays from the prefab's own AudioSource, while the bite is a bare clip.
        zombies.moaningSFX = zombies.GetComponent<AudioSource>();
        zombies.moaningSFX.clip = sound("moan");
        zombies.attackSFX = sound("bite");

        var alien = prefab<Alien>("Alien");
        body(alien, 6, 4);
        // The root is raised to y 6, the same height as the collider's center, and the vehicle and
        // suck light hang under it.
        alien.root = make("root", alien.transform).transform;
        alien.root.localPosition = new Vector3(0, 6, 0);
        alien.vehicle = look("vehicle", alien.root).transform;
        alien.suckLight = make("suckLight", alien.root);
        alien.flashingGameObject = new[] { alien.vehicle.gameObject };
        alien.talkIcon = talk;
        alien.catchphase = "We come in peace. Mostly.";
        alien.cannotIntoSpace = Resources.Load<CountryData>("country/poland");
        alien.dieEffect = fx;
        alien.suckSFX = sound("suck");
        alien.dieSFX = sound("alien_die");

        var reich = prefab<FouthReich>("FourthReich", typeof(Animation));
        body(reich, 6, 6);
        reich.renderer = reich.gameObject.AddComponent<SkinnedMeshRenderer>();
        reich.renderer.sharedMaterial = new Material(Shader.Find("Flag"));
        reich.animations = new FouthReich.Animations {
            idleAnimations = new[] { clip("reich_idle", 2) }, walkAnimation = clip("reich_walk", 1),
            jumpAnimation = clip("reich_jump", 1), dieAnimation = clip("reich_die", 1)
        };
        reich.germany = Resources.Load<CountryData>("country/germany");
        reich.groundEffect = fx;
        reich.talkIcon = talk;

        var nwo = prefab<NewWorldOrder>("NewWorldOrder", typeof(Animation), typeof(AudioSource), typeof(AudioSource));
        body(nwo, 5, 6);
        var t = nwo.transform;
        var mesh = new Mesh { vertices = new Vector3[4], uv = new Vector2[4] };
        make("bottom", t, typeof(MeshFilter)).GetComponent<MeshFilter>().sharedMesh = mesh;
        // t.Find fetches, by name, the "bottom" child made on the line before, so the planar
        // mapping sits on the object holding the four-vertex mesh.
        nwo.bottomMapping = t.Find("bottom").gameObject.AddComponent<RealTimePlanarMapping>();
        nwo.sunglasses = look("sunglasses", t);
        nwo.flashingGameObject = new[] { nwo.sunglasses.gameObject };
        nwo.upper = make("upper", t).transform;
        nwo.upper.localPosition = new Vector3(0, 5, 0);
        nwo.minigunBox = make("minigunBox", nwo.upper).transform;
        nwo.minigun = make("minigun", nwo.minigunBox).transform;
        nwo.minigun.localPosition = new Vector3(0, 0, 3);
        // Two missile holes under upper: index 0 at x -2, index 1 at x 2, both 2 units up.
        nwo.missileHoles = new[] { make("holeL", nwo.upper).transform, make("holeR", nwo.upper).transform };
        nwo.missileHoles[0].localPosition = new Vector3(-2, 2, 0);
        nwo.missileHoles[1].localPosition = new Vector3(2, 2, 0);
        nwo.missileParticle = make("missileFire", nwo.upper, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        nwo.leftLever = make("leftLever", t).transform;
        nwo.rightLever = make("rightLever", t).transform;
        nwo.rocketFire = make("rocketFire", t).transform;
        nwo.missileSource = prefab<TinyMissile>("TinyMissile");
        nwo.missileSource.hitEffectSource = fx;
        nwo.minigunHitEffect = new[] { fx };
        nwo.dieExplosionSource = fx;
        nwo.talkIcon = talk;
        // These are the two AudioSources requested in prefab above: index 0 becomes the looping
        // minigun sound and index 1 the looping shift sound; rush, missile and rotate are bare
        // clips.
        var sources = nwo.GetComponents<AudioSource>();
        nwo.soundLibrary = new NewWorldOrder.SoundLibrary {
            minigun = sources[0], shift = sources[1], rush = sound("rush"), missile = new[] { sound("missile") }, rotate = sound("rotate")
        };
        sources[0].clip = sound("minigun");
        sources[0].loop = true;
        sources[1].clip = sound("shift");
        sources[1].loop = true;

        // The zombie data is made before the array so the prefab's data field can point back to
        // it. The arguments are level 2, hp 1, score 10, earn 0.1 and drain 0.02 per second.
        var zombieData = crisis("zombie_apocalypse", Type.Event, zombies.gameObject, 2, 1, 10, 0.1f, 0.02f, "Zombies! Find the infected and put them down.");
        zombies.data = zombieData;
        var reichData = crisis("fourth_reich", Type.Character, reich.gameObject, 5, 25, 200, 0.2f, 0.015f, "The Fourth Reich rises! Knock it back down.");
        var nwoData = crisis("new_world_order", Type.Character, nwo.gameObject, 5, 30, 300, 0.2f, 0.015f, "The New World Order is here. Bring it down.");
        // Only these two are bosses; the others keep bigBoss at its default of false.
        reichData.bigBoss = nwoData.bigBoss = true;
        // With the rioter first in the final list, these sit at indices 1 to 6: bomb vest, enemy
        // nuke, zombies, alien, Fourth Reich, New World Order.
        return new[] {
            crisis("bomb_vest", Type.CountryAction, worn(ObjectData.ObjectType.Decoration, vest, CountryBallBase.Joint.Center), 1, 1, 20, 0.02f, 0.01f, "Someone wears a bomb vest! Tap the bomber before it blows."),
            crisis("enemy_nuke", Type.CountryAction, worn(ObjectData.ObjectType.Tool, nuke, CountryBallBase.Joint.HandRight), 1.5f, 3, 30, 0.03f, 0.015f, "A country got a nuke! Disarm it before it throws."),
            zombieData,
            crisis("alien", Type.Character, alien.gameObject, 2, 10, 50, 0.05f, 0.02f, "An alien is abducting countries! Shoot it down."),
            reichData,
            nwoData,
        };
    }

    // Status lines of the crises: the infected (screen point if tappable) and the health bars shown.
    public static void statusCrises(TextWriter o) {
        var zombies = Object.FindObjectsOfType<ZombieBehaviour>();
        // The line is printed only while a ZombieBehaviour exists; each entry is formatted by at.
        if (zombies.Length > 0) o.WriteLine("zombies: " + string.Join(", ", zombies.Select(at)));
        var bars = Object.FindObjectsOfType<HealthUI>().Where(h => h.target).ToArray();
        // Bars without a target are skipped; each shows its target's name and the material's
        // "_Progress" to two decimals, e.g. "Alien 0.40".
        if (bars.Length > 0) o.WriteLine("health bars: " + string.Join(", ", bars.Select(h => $"{h.target.name} {h.GetComponent<Renderer>().material.GetFloat("_Progress"):0.00}")));
    }
}
