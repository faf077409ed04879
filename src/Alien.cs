/*
 * An enemy that circles the planet surface hunting country balls and is defeated through a child
 * RepulsiveObject. Start saves the root's rest offset, registers the alien as a crisis and sets up
 * its health UI. OnEnable announces it and calls doNextAction, which keeps at most one action
 * coroutine running through currentCoroutine. doHunt chases a chosen victim, damages it in fixed
 * ticks, waits, then calls doNextAction again. damage passes hits to the RepulsiveObject: electric
 * hits switch the action to doShock, and a hit that brings hp to zero starts goDie.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Alien : MonoBehaviour, IHittable {
    public GameObject suckLight;
    public Texture talkIcon;
    public GameObject[] flashingGameObject;
    public Coroutine currentCoroutine;
    public float speed = 18;
    private bool ready2escape = false;
    public string catchphase;
    public Transform root;
    public Transform vehicle;
    private Vector3 rootOriPos;
    /// <summary>
    /// Balls of the cannotIntoSpace country that were reached; doHunt leaves them out of later
    /// candidate lists.
    /// </summary>
    private List<CountryBall> badExperience = new List<CountryBall>();
    void Start() {
        // Update's bobbing and goDie's descent are both measured from this rest offset.
        rootOriPos = root.transform.localPosition;
        GameController.registerCrisis(this);
        GameController.instance.setHealthUI(transform, 25, false);
    }

    void OnDestroy() {
        GameController.unregisterCrisis(this);
    }

	void OnEnable () {
        suckLight.SetActive(false);
        GameController.instance.countrySpeak(talkIcon, catchphase);
        doNextAction();
	}
	// Update is called once per frame
	void Update () {
        // Spins the vehicle at 180 degrees per second; the modulo keeps the angle within 0 to 360.
        vehicle.localEulerAngles = new Vector3(0, Time.time * 180 % 360, 0);
        // Bobs one unit up and down once per second, since sin(2πt) has a period of 1 s.
        root.transform.localPosition = new Vector3(0, Mathf.Sin(Mathf.PI * Time.time * 2), 0) + rootOriPos;
    }
    /// <summary>
    /// Stops any running action first, so a hunt or shock never runs alongside a new hunt.
    /// </summary>
    public void doNextAction() {
        if (currentCoroutine != null) {
            StopCoroutine(currentCoroutine);
        }
        currentCoroutine = StartCoroutine("doHunt");
    }
    public CountryData cannotIntoSpace;
    public GameObject dieEffect;
    public AudioClip suckSFX;
    public AudioClip dieSFX;
    /// <summary>
    /// timer grows by deltaTime / 2, so the fall lasts about 2 s. The root moves from its rest
    /// offset to the local origin while it tilts 30 degrees and spins three full turns (timer ×
    /// 1080 degrees).
    /// </summary>
    IEnumerator goDie() {
        if (currentCoroutine != null) {
            StopCoroutine(currentCoroutine);
        }
        MusicSoundController.playSound(dieSFX);
        suckLight.gameObject.SetActive(false);
        var timer = 0f;
        while (timer < 1f) {
            timer += Time.deltaTime / 2;
            yield return null;
            root.localPosition = Vector3.Lerp(rootOriPos, new Vector3(0, 0, 0), timer);
            root.localRotation = Quaternion.FromToRotation(Vector3.up, Quaternion.Euler(0, timer * 360 * 3, 0) * Quaternion.Euler(0, 0, 30) * Vector3.up);
        }
        // The death effect copies the alien's pose before the GameObject is destroyed.
        var vfx = Instantiate(dieEffect);
        vfx.transform.position = transform.position;
        vfx.transform.rotation = transform.rotation;
        Destroy(gameObject);
    }
    IEnumerator doHunt() {
        // The hunt starts one frame after it is launched.
        yield return null;
        CountryBall victim = null;
        var list = new List<object[]>();
        foreach (CountryBall a in CountryBall.getInnocentList()) {
            if (!badExperience.Contains(a)) {
                list.Add(new object[] { a, Vector3.Distance(a.transform.position, transform.position) });
            }
        }
        // Nearest first, so the index range below counts ranks by distance. With 4 candidates,
        // Range(2, 4) gives rank 2 or 3. With 2 candidates, Range(1, 2) always gives the farther
        // one.
        list.Sort((x, y) => { return ((float)x[1]).CompareTo((float)y[1]); });
        // Picks at random from the third to sixth closest candidates, never the closest two while
        // there are more; with fewer candidates the range shrinks to the list, and with none there
        // is no victim.
        victim = list.Count > 0 ? (CountryBall)list[UnityEngine.Random.Range(Mathf.Min(2, list.Count - 1), Mathf.Min(6, list.Count))][0] : null;
        
        // Counts contacts with a cannotIntoSpace victim; the ninth contact makes the alien drop
        // that victim.
        var fail = 0;
        var timer = 0f;
            while (victim && victim.isInnocent()) {
            // globe turns world up to the alien's direction from the planet centre, and local
            // holds its heading relative to that. temp is the victim's direction flattened onto
            // the alien's tangent plane, and local2 faces it.
            var globe = Quaternion.FromToRotation(Vector3.up, transform.position);
            var local = Quaternion.Inverse(globe) * transform.rotation;
            var globe2 = Quaternion.FromToRotation(Vector3.up, victim.transform.position);
            var temp = Quaternion.Inverse(globe) * globe2 * Vector3.up;
            temp.y = 0;
            var local2 = Quaternion.FromToRotation(Vector3.forward, temp);
            // The alien orbits toward the victim at speed degrees per second about the centre and
            // turns its heading at 180 degrees per second.
            var globeCurrent = Quaternion.RotateTowards(globe, globe2, Time.deltaTime * speed);
            var localCurrent = Quaternion.RotateTowards(local, local2, Time.deltaTime * 180);
            transform.rotation = globeCurrent * localCurrent;
            // The alien is placed at exactly EarthRadius along its rotated up axis, which keeps it
            // on the surface.
            transform.position = globeCurrent * Vector3.up * MainData.EarthRadius;
            timer += Time.deltaTime;
            // Contact checks run on a fixed 0.25 s tick, independent of frame rate, until the chase
            // gives up the victim.
            while (timer > 0.25f && victim) {
                timer -= 0.25f;
                // Contact means being within 1.6 units of the victim.
                if (Vector3.Distance(victim.transform.position, transform.position) < 1.6f) {
                    // Victims of the cannotIntoSpace country take zero damage and are remembered,
                    // so later hunts skip them.
                    if (victim.getCountry() == cannotIntoSpace) {
                        if (!badExperience.Contains(victim)) {
                            badExperience.Add(victim);
                        }
                        victim.damage(new DamageData() {
                            sender =  this,
                            damage = 0,
                            isEnemy = true,
                            ignoreHappiness = true
                        });
                        fail++;
                        if (fail > 8) {
                            victim = null;
                        }
                    } else {
                        // Other victims take 2 damage per tick, which is 8 per second of contact.
                        victim.damage(new DamageData() {
                            sender = this,
                            damage = 2,
                            isEnemy = true,
                            ignoreHappiness = true
                        });
                    }
                    // The light and sound start only when the light turns on, not on every tick.
                    if (!suckLight.activeSelf) {
                        suckLight.SetActive(true);
                        MusicSoundController.playSound(suckSFX);
                    }
                }
                
            }
            yield return null;
        }
        // Pauses for a time given by getLearningLerp(4, 1) before the light goes off and the next
        // hunt begins.
        yield return new WaitForSeconds(GameController.instance.getLearningLerp(4, 1));
        suckLight.SetActive(false);
        doNextAction();
    }
    /// <summary>
    /// The hunt was stopped, so the alien stays in place and only its yaw jitters by up to ±10
    /// degrees around the cached rotation each frame, for 10 s.
    /// </summary>
    IEnumerator doShock() {
        var time = 10f;
        var rotCache = transform.rotation;
        while (time > 0) {
            time -= Time.deltaTime;
            yield return null;
            transform.rotation = rotCache * Quaternion.Euler(0, Random.Range(-10f, 10f), 0);
        }
        yield return null;
        doNextAction();
    }
    /// <summary>
    /// Hits count only while a child RepulsiveObject has hp left; after that, every hit is ignored.
    /// </summary>
    public virtual void damage(DamageData damageData) {
        var repulsiveObject = GetComponentInChildren<RepulsiveObject>();
        if (repulsiveObject && repulsiveObject.hp > 0) {
            ready2escape = true;
            repulsiveObject.damage(damageData.damage);
            if (damageData.type == DamageData.DamageType.Electric) {
                if (currentCoroutine != null) {
                    StopCoroutine(currentCoroutine);
                }
                currentCoroutine = StartCoroutine(doShock());
            }
            foreach (var obj in flashingGameObject) {
                // Each listed object flashes for 0.5 s.
                FlashEffect.create(obj, .50f);
            }
            // RepulsiveObject.damage destroys itself at zero hp, but the destruction is deferred,
            // so hp can still be read here.
            if (repulsiveObject.hp <= 0) {
                StartCoroutine("goDie");
            }
        }
    }
    /// <summary>
    /// Returns 0 when there is no RepulsiveObject; otherwise, for example, hp 5 of data.hp 20 gives
    /// 0.25.
    /// </summary>
    public float getHealthRate() {
        var repulsiveObject = GetComponentInChildren<RepulsiveObject>();
        if (repulsiveObject == null) { return 0; }
        return repulsiveObject.hp / repulsiveObject.data.hp;
    }
}
