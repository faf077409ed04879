/*
 * Runs a boss on the planet surface that loops through randomly chosen attack and movement
 * coroutines. OnEnable records rest poses and calls doNextAction, which picks and starts one
 * coroutine; each action coroutine ends by calling doNextAction again, with the running one held
 * in currentCoroutine. Hits go through damage to a child RepulsiveObject, arm ready2escape to bias
 * the next pick, and on an Electric hit interrupt everything with doShock. Update deals contact
 * damage each frame, and goDie deals area damage before destroying the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class NewWorldOrder : MonoBehaviour , IHittable {

    [System.Serializable]
    public class Animations {
        public AnimationClip idleAnimation;
        public AnimationClip shiftAnimation;
        public AnimationClip rocketAnimation;
        public AnimationClip rushAnimation;
        public AnimationClip dieAnimation;
    }

    [System.Serializable]
    public class SoundLibrary {
        public AudioSource minigun;
        public AudioSource shift;
        public AudioClip rush;
        public AudioClip[] missile;
        public AudioClip rotate;
    }

    public Animations animations = new Animations();
    public SoundLibrary soundLibrary = new SoundLibrary();

    /// <summary>
    /// Handle of the running action; doNextAction and an electric hit stop it before starting
    /// another, and goDie stops it before the death sequence.
    /// </summary>
    [System.NonSerialized]
    public Coroutine currentCoroutine;

    /// <summary>
    /// Armed by each hit while hp remains; the next doNextAction reads it once, biasing that single
    /// pick toward doShift, then clears it.
    /// </summary>
    bool ready2escape;
    public RealTimePlanarMapping bottomMapping;
    public Renderer sunglasses;

    public Transform upper;
    public Transform minigunBox;
    public Transform minigun;

    public Transform[] missileHoles;
    public ParticleSystem missileParticle;

    public Transform leftLever;
    public Transform rightLever;
    public Transform rocketFire;

    Quaternion leftLeverOriRot;
    Quaternion rightLeverOriRot;
    Vector3 upperOriPos;

    public TinyMissile missileSource;

    public GameObject[] minigunHitEffect;

    public Texture talkIcon;

    public GameObject[] flashingGameObject;

    [System.Serializable]
    public class DifficultySetting {
        public float walkDamage = 1f;
        public float rushDamage = 3f;
        public float dieDamage = 5f;
        public float dieRadius = 20;
    }

    public DifficultySetting difficultySetting;

    void Awake () {
        soundLibrary.minigun.volume = MusicSoundController.soundVolume;
        updateAnimation();
        GameController.instance.setHealthUI(transform, 30, false);
    }

    void Start() {
        GameController.registerCrisis(this);
    }

    private void OnDestroy() {
        GameController.unregisterCrisis(this);
    }

    void OnDrawGizmos() {

        foreach (var missileHole in missileHoles) {
            Gizmos.DrawWireSphere(missileHole.position, 0.5f);
        }

    }

    /// <summary>
    /// Rest poses are read before the first action moves anything, so the electric-hit reset has
    /// the right targets.
    /// </summary>
    void OnEnable() {
        rocketFire.gameObject.SetActive(false);
        leftLeverOriRot = leftLever.localRotation;
        rightLeverOriRot = rightLever.localRotation;
        upperOriPos = upper.localPosition;

        doNextAction();
        GameController.instance.countrySpeak(talkIcon, "The Goyim Know.");
    }

    public void updateAnimation() {
    }

    public void doNextAction() {
        if (currentCoroutine != null) {
            StopCoroutine(currentCoroutine);
        }
        
        // Idle and rotate weights come from getLearningLerp(2, 1); minigun and missile stay at 1.
        List<CountryBallBase.RandomChoice> randomList = new List<CountryBallBase.RandomChoice>() {
            new CountryBallBase.RandomChoice() {
                name = "doIdle",
                weight = GameController.instance.getLearningLerp(2f, 1f),
            },
            new CountryBallBase.RandomChoice() {
                name = "doRotate",
                weight = GameController.instance.getLearningLerp(2f, 1f),
            },
            new CountryBallBase.RandomChoice() {
                name = "doMinigun",
                weight = 1f,
            },
            new CountryBallBase.RandomChoice() {
                name = "doMissile",
                weight = 1f,
            }
        };

        // After a hit, shift weighs 20 and rush 2, and clearing the flag limits this to one pick.
        // With idle and rotate at 1 the total is 26, so shift wins 20/26, about 77%.
        if (ready2escape) {
            randomList.Add(new CountryBallBase.RandomChoice() {
                name = "doShift",
                weight = 20f,
            });
            randomList.Add(new CountryBallBase.RandomChoice() {
                name = "doRush",
                weight = 2f,
            });

            ready2escape = false;
        } else {
            randomList.Add(new CountryBallBase.RandomChoice() {
                name = "doRush",
                weight = 1f,
            });
        }

        // Drops each choice whose permission is below the highest, so only top-permission choices
        // compete on weight; i-- keeps the index right after RemoveAt shifts the list left.
        float maxPermission = 0f;
        foreach (var item in randomList) {
            if (item.permission > maxPermission) {
                maxPermission = item.permission;
            }
        }
        for (int i = 0; i < randomList.Count; i++) {
            if (randomList[i].permission != maxPermission) {
                randomList.RemoveAt(i);
                i--;
            }
        }

        float weightSum = 0f;
        foreach (var c in randomList) {
            weightSum += c.weight;
        }
        // Draws a point in [0, weightSum] and subtracts weights in list order until it reaches
        // zero or below. With weights 1,1,1,1,1 a draw of 2.4 goes 1.4, 0.4, -0.6 and picks
        // doMinigun.
        float random = Random.Range(0, weightSum);
        CountryBallBase.RandomChoice selectedItem = null;
        foreach (var c in randomList) {
            random -= c.weight;
            if (random <= 0) {
                selectedItem = c;
                break;
            }
        }

        if (selectedItem.name == "doIdle") {
            currentCoroutine = StartCoroutine("doIdle");
        } else if (selectedItem.name == "doMissile") {
            currentCoroutine = StartCoroutine("doMissile");
        } else if (selectedItem.name == "doRotate") {
            currentCoroutine = StartCoroutine("doRotate");
        } else if (selectedItem.name == "doMinigun") {
            currentCoroutine = StartCoroutine("doMinigun");
        } else if (selectedItem.name == "doShift") {
            currentCoroutine = StartCoroutine("doShift");
        } else if (selectedItem.name == "doRush") {
            currentCoroutine = StartCoroutine("doRush");
        }
    }

    /// <summary>
    /// Dips upper 0.6 down, holds for getLearningLerp(2, 0.8) seconds, raises it back over 0.2 s
    /// and pauses another 0.5 to 1 second before the next pick.
    /// </summary>
    IEnumerator doIdle() {

        Vector3 pos = upper.transform.localPosition;
        upper.transform.DOLocalMoveY(pos.y - 0.6f, 0.2f);
        yield return new WaitForSeconds(GameController.instance.getLearningLerp(2f, 0.8f));
        upper.transform.DOLocalMoveY(pos.y, 0.2f);
        yield return new WaitForSeconds(0.2f);

        yield return new WaitForSeconds(Random.Range(0.5f, 1f));
        doNextAction();
    }

    IEnumerator doRotate() {
        MusicSoundController.playSound(soundLibrary.rotate);

        Quaternion target = transform.rotation * Quaternion.Euler(0, Random.Range(0, 360f), 0);
        // speed is the whole angle; each frame turns it over the time left, so steps grow as time
        // runs out and the last frame, via Max(time, deltaTime), lands on target. For 90 degrees
        // at 0.02 s frames the first step is 90 / 0.98 * 0.02, about 1.84 degrees.
        float speed = Quaternion.Angle(target, transform.rotation);

        float time = 1f;
        while (time > 0f ) {
            time -= Time.deltaTime;
            transform.rotation = Quaternion.RotateTowards(transform.rotation,target, speed / Mathf.Max(time, Time.deltaTime) * Time.deltaTime);

            yield return null;
        }

        doNextAction();
    }

    /// <summary>
    /// Tilts upper 12 degrees, fires 12 missiles 0.15 s apart cycling through missileHoles, then
    /// levels upper over 0.5 s before the next pick.
    /// </summary>
    IEnumerator doMissile() {

        upper.DOLocalRotate(new Vector3(-12, 0, 0), 0.5f);
        yield return new WaitForSeconds(0.5f);

        for (int i = 0; i < 12; i++) {

            Vector3 startPos = missileHoles[i % missileHoles.Length].position;
            // Rotating the start position, a vector from the planet centre, by 50 to 85 degrees
            // about the boss's right axis and -30 to 30 about its up axis moves it across the
            // globe; normalizing sets it at EarthRadius.
            Vector3 endPos = Quaternion.AngleAxis(Random.Range(-30, 30f), transform.up) * Quaternion.AngleAxis(Random.Range(50, 85f), transform.right) * startPos;
            endPos = endPos.normalized * MainData.EarthRadius;
            // The curve's control point is the midpoint of start and end, lifted to 1.72 times
            // EarthRadius, so each missile arcs above the surface.
            Vector3 controlPos = (startPos + endPos) / 2f;
            controlPos = controlPos.normalized * MainData.EarthRadius * 1.72f;
            MusicSoundController.playSound(soundLibrary.missile[Random.Range(0, soundLibrary.missile.Length)]);
            var missile = Instantiate(missileSource);
            missile.init(startPos, controlPos, endPos, 1f);
            missile.damage = 2f;

            missile.sender = this;

            ParticleSystem.EmitParams p = new ParticleSystem.EmitParams();
            p.velocity = upper.forward * missileParticle.startSpeed;
            p.position = startPos;

            missileParticle.Emit(p, 1);

            yield return new WaitForSeconds(0.15f);
        }

        upper.DOLocalRotate(new Vector3(0, 0, 0), 0.5f);
        yield return new WaitForSeconds(0.5f);
        doNextAction();
    }

    /// <summary>
    /// Tilts the box and spins the barrel for a 0.5 s spin-up, then for 2 s sweeps the body 180
    /// degrees per second in a random direction, about one full turn, raycasting from the barrel
    /// each frame.
    /// </summary>
    IEnumerator doMinigun() {

        minigunBox.DOLocalRotate(new Vector3(32, 0, 0), 0.5f);
        float timer = 0f;
        while (timer < 0.5f) {
            minigun.localRotation = Quaternion.Euler(0f, 0f, Time.deltaTime * 360) * minigun.localRotation;
            yield return null;
            timer += Time.deltaTime;
        }

        bool isRight = Random.value < 0.5f;

        timer = 0f;
        soundLibrary.minigun.Play();
        while (timer < 2f) {
            minigun.localRotation = Quaternion.Euler(0f, 0f, Time.deltaTime * 360) * minigun.localRotation;
            transform.RotateAround(transform.position, transform.up, (isRight ? 180: -180) * Time.deltaTime);
            yield return null;
            timer += Time.deltaTime;

            Ray ray = new Ray(minigun.position, minigun.forward);
            RaycastHit hit;
            // The ray can stop on BG or Objects; only an Objects hit deals damage, 1 per frame
            // while the ray stays on it, but both spawn sparks.
            if (Physics.Raycast(ray, out hit, 9999f, (1 << LayerMask.NameToLayer("BG")) | (1 << LayerMask.NameToLayer("Objects")))) {
                if (hit.collider.gameObject.layer == LayerMask.NameToLayer("Objects")) {
                    var damageable = (IHittable)hit.collider.gameObject.GetComponentInParent(typeof(IHittable));
                    if (damageable != null) {
                        damageable.damage(new DamageData() { damage = 1f, isEnemy = true, sender = this });
                    }
                }

                // Each frame spawns 3 sparks facing into the surface with up to 60 degrees of
                // random tilt, scaled 1 to 2 times, then moved 8 to 16 units back out while
                // shrinking away over 0.4 s.
                for (int i = 0; i < 3; i++) {
                    var trueHitparticle = Instantiate(minigunHitEffect[Random.Range(0, minigunHitEffect.Length)]);
                    trueHitparticle.transform.position = hit.point;
                    float spreadRange = 60f;
                    trueHitparticle.transform.forward =
                        Quaternion.Euler(
                            Random.Range(-spreadRange, spreadRange),
                            Random.Range(-spreadRange, spreadRange),
                            Random.Range(-spreadRange, spreadRange)
                        ) * -hit.normal;
                    trueHitparticle.transform.localScale *= Random.Range(1f, 2f);
                    trueHitparticle.transform.DOMove(trueHitparticle.transform.position - trueHitparticle.transform.forward * Random.Range(8f, 16f), 0.4f);
                    trueHitparticle.transform.DOScale(0, 0.4f);
                    Destroy(trueHitparticle, 0.4f);
                }
            }

        }
        soundLibrary.minigun.Stop();

        minigunBox.DOLocalRotate(new Vector3(0, 0, 0), 0.5f);
        yield return new WaitForSeconds(0.5f);
        doNextAction();
    }

    /// <summary>
    /// Slides sideways for 2 s: rolls 45 degrees per second about its forward axis, spins the
    /// bottom mapping and tilts upper 10 degrees toward the side. isRushing switches Update's
    /// contact damage to rushDamage meanwhile.
    /// </summary>
    IEnumerator doShift() {
        bool isRight = Random.value < 0.5f;

        isRushing = true;

        upper.DOLocalRotate(new Vector3(0, 0, isRight ? 10: -10), 0.2f);

        float timer = 0f;
        soundLibrary.shift.Play();
        while (timer < 2f) {
            bottomMapping.rotation = (Quaternion.Euler(0, 0, (isRight ? 180 : -180) * Time.deltaTime) * Quaternion.Euler(bottomMapping.rotation)).eulerAngles;
            transform.rotation = Quaternion.AngleAxis(Time.deltaTime * (isRight? 45 : -45), transform.forward) * transform.rotation;
            // Rolling the transform turns its up vector; placing it at up * EarthRadius moves it
            // along the surface with that turn, so without this line it would only spin in place.
            transform.position = transform.up * MainData.EarthRadius;
            yield return null;
            timer += Time.deltaTime;
        }
        soundLibrary.shift.Stop();

        upper.DOLocalRotate(new Vector3(0, 0, 0), 0.2f);

        isRushing = false;

        yield return new WaitForSeconds(0.2f);
        doNextAction();
    }

    private bool isRushing;

    /// <summary>
    /// Crouches, stretches the rocket flame from half length to 2 after 0.5 s, then pitches 80
    /// degrees per second about its right axis for 2 s, carrying it about 160 degrees around the
    /// planet.
    /// </summary>
    IEnumerator doRush() {
        isRushing = true;

        rocketFire.gameObject.SetActive(true);
        rocketFire.localScale = new Vector3(1,1,0.5f);

        Vector3 pos = upper.transform.localPosition;
        upper.transform.DOLocalMoveY(pos.y - 0.6f, 0.2f);
        yield return new WaitForSeconds(0.5f);
        rocketFire.DOScale(new Vector3(1, 1, 2), 0.2f);

        float timer = 0f;

        MusicSoundController.playSound(soundLibrary.rush);
        while (timer < 2f) {
            bottomMapping.rotation = (Quaternion.Euler(180 * Time.deltaTime, 0, 0) * Quaternion.Euler(bottomMapping.rotation)).eulerAngles;
            transform.rotation = Quaternion.AngleAxis(Time.deltaTime * 80f, transform.right) * transform.rotation;
            transform.position = transform.up * MainData.EarthRadius;
            yield return null;
            timer += Time.deltaTime;
        }

        upper.transform.DOLocalMoveY(pos.y, 0.2f);
        rocketFire.DOScale(new Vector3(1, 1, 0.5f), 0.2f);
        isRushing = false;

        yield return new WaitForSeconds(0.2f);
        rocketFire.gameObject.SetActive(false);
        doNextAction();
    }

    /// <summary>
    /// Started only by an electric hit: for 10 s it sets yaw a random -10 to 10 degrees off the
    /// rotation held at the start, so the shaking never drifts, then resumes picking.
    /// </summary>
    IEnumerator doShock() {
        float time = 10f;

        Quaternion rotCache = transform.rotation;
        while (time > 0) {
            time -= Time.deltaTime;
            yield return null;
            transform.rotation = rotCache * Quaternion.Euler(0, Random.Range(-10, 10f), 0);
        }
        yield return null;

        doNextAction();
    }

    /// <summary>
    /// Clears isRushing, silences looping sounds, stops the action, damages and pushes each
    /// CountryBall within dieRadius, spawns the explosion and destroys the boss a frame later.
    /// </summary>
    IEnumerator goDie() {

        isRushing = false;
        
        soundLibrary.minigun.Stop();
        soundLibrary.shift.Stop();

        if (currentCoroutine != null) {
            StopCoroutine(currentCoroutine);
        }

        foreach (var countryBall in CountryBall.list) {
            if (Vector3.Distance(transform.position, countryBall.transform.position) < difficultySetting.dieRadius) {

                countryBall.damage(new DamageData() {
                    sender = this,
                    damage = difficultySetting.dieDamage,
                    isEnemy = true,
                    type = DamageData.DamageType.Bounce,
                    direction = (countryBall.transform.position - transform.position).normalized
                });
            }
        }

        Instantiate(dieExplosionSource, transform.position, transform.rotation);

        yield return null;
        Destroy(gameObject);
    }

    public GameObject dieExplosionSource;

    void Update () {

        // Triangle wave: t = Time.time * 0.6 mod 2 rises 0 to 1 then falls back, so the offset
        // sweeps -0.5 to 0.5 and back. At Time.time 2.5, t is 1.5, folded to 0.5, giving offset 0.
        sunglasses.material.mainTextureOffset = new Vector2(((Time.time * 0.6f) % 2f < 1f ? (Time.time * 0.6f) % 2f : 2f - (Time.time * 0.6f) % 2f) - 0.5f, sunglasses.material.mainTextureOffset.y);

        // Contact damage: every CountryBall within 12 units takes walkDamage, or rushDamage while
        // isRushing, once per frame it stays in range, with a Bounce push directed away from the
        // boss.
        foreach (var countryBall in CountryBall.list) {
            if (Vector3.Distance(countryBall.transform.position, transform.position) < 12f) {

                countryBall.damage(new DamageData() {
                    sender = this,
                    damage = isRushing? difficultySetting.rushDamage : difficultySetting.walkDamage,
                    isEnemy = true,
                    type = DamageData.DamageType.Bounce,
                    direction = (countryBall.transform.position - transform.position).normalized
                });
            }
        }
    }
    
    /// <summary>
    /// The child RepulsiveObject holds the boss's hp; with none, or with hp already at 0 or below,
    /// the hit is ignored.
    /// </summary>
    public virtual void damage(DamageData damageData) {
        var repulsiveObject = GetComponentInChildren<RepulsiveObject>();
        if (repulsiveObject && repulsiveObject.hp > 0f) {
            ready2escape = true;


            repulsiveObject.damage(damageData.damage);

            // An electric hit cuts off the current action and any clip, puts back what the action
            // started (looping sounds, rocket flame, body pose), starts the shock, and clears
            // isRushing.
            if (damageData.type == DamageData.DamageType.Electric) {
                Animation anim = GetComponent<Animation>();
                anim.Stop();
                if (currentCoroutine != null) {
                    StopCoroutine(currentCoroutine);
                }
                soundLibrary.minigun.Stop();
                soundLibrary.shift.Stop();
                rocketFire.gameObject.SetActive(false);
                upper.DOKill();
                minigunBox.DOKill();
                upper.DOLocalMove(upperOriPos, 0.2f);
                upper.DOLocalRotate(Vector3.zero, 0.2f);
                minigunBox.DOLocalRotate(Vector3.zero, 0.2f);
                currentCoroutine = StartCoroutine(doShock());
                isRushing = false;
            }

            foreach (var g in flashingGameObject) {
                FlashEffect.create(g, 0.5f);
            }

            // Only the hit that takes hp to 0 or below passes both checks, so goDie starts once;
            // it is started by name and not stored in currentCoroutine.
            if (repulsiveObject.hp <= 0f) {
                StartCoroutine("goDie");
            }

        }
    }

    /// <summary>
    /// Remaining hp over the asset's full hp, so 15 of 30 gives 0.5; without a RepulsiveObject it
    /// reports 0.
    /// </summary>
    public float getHealthRate() {
        var repulsiveObject = GetComponentInChildren<RepulsiveObject>();
        if (repulsiveObject == null) {
            return 0f;
        }
        return repulsiveObject.hp / repulsiveObject.data.hp;
    }
}
