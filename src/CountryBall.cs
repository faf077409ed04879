/*
 * Runs one ball character that stands on a sphere centred at the origin, with health that
 * regenerates and a loop of actions picked at random. A static list holds every enabled ball so
 * others can be filtered or avoided. Each action coroutine ends by calling doNextAction. That
 * method stops the stored coroutine, builds weighted choices, lets AdditionalAI children edit
 * them, keeps the highest permission, and starts the winner. damage breaks into this loop with
 * shock, bounce or press reactions, then lowers hp or forwards the hit to a RepulsiveObject. Below
 * zero hp, die swaps the ball for smoke and a corpse.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class CountryBall : CountryBallBase,IHittable
{
    /// <summary>
    /// Every enabled instance: OnEnable adds and OnDisable removes. getInnocentList filters it, and
    /// doWander scans it to avoid walking into other balls.
    /// </summary>
    public static List<CountryBall> list = new List<CountryBall>();

    public Animations animations;
    [System.NonSerialized]
    public Coroutine currentCoroutine;
    [System.NonSerialized]
    public bool actionLock;

    [System.NonSerialized]
    public float hp;
    public float hpMax = 10;
    public float hpInjury = 6;
    public float hpDead = 3;
    public float hpRecover = 1;

    public Corpse corpseSource;

    /// <summary>
    /// Set once by die. After that, damage returns at once and die does not start goDie again.
    /// </summary>
    private bool isDead;


    /// <summary>
    /// Once set through setFace(texture, true), it replaces every texture later passed to setFace,
    /// including null.
    /// </summary>
    private Texture permanentFace;

    /// <summary>
    /// True during a bounce throw. Update then spins the bottom child, and damage ignores hits.
    /// </summary>
    private bool freeFalling;
    private Quaternion freeFallingRotation;

    public class Action
    {
        public bool skippable;
        public Dictionary<string, object> data;
        public string func;

        private Action()
        {
            this.skippable = false;
            this.data = new Dictionary<string, object>();
        }
    }
    [System.Serializable]
    public class Animations
    {
        public AnimationClip[] idleAnimations;
        public AnimationClip walkAnimation;
        public AnimationClip jumpAnimation;
        public AnimationClip pressAnimation;
        public AnimationClip hitAnimation;
    }
    /// <summary>
    /// Returns a new list, so callers can change it without touching the registry.
    /// </summary>
    public static List<CountryBall> getInnocentList()
    {
        List<CountryBall> result = new List<CountryBall>();
        foreach (CountryBall ball in list)
        {
            if (ball.isInnocent())
            {
                result.Add(ball);
            }
        }
        return result;
    }
    /// <summary>
    /// GetComponentInChildren also checks this object itself, so a RepulsiveObject or
    /// ZombieBehaviour on the ball or on a child makes it not innocent.
    /// </summary>
    public bool isInnocent()
    {
        if (GetComponentInChildren<RepulsiveObject>())
        {
            return false;
        }
        if (GetComponentInChildren<ZombieBehaviour>())
        {
            return false;
        }
        return true;
    }
    protected override void Awake()
    {
        base.Awake();
        hp = hpMax;
        updateAnimation();
    }
    void Update()
    {
        if (hp < hpMax)
        {
            // Regenerates 0.2 hp per second. For example, going from 2 to the default hpDead of 3
            // takes 5 seconds.
            hp += Time.deltaTime * 0.2f;
        }
        if (freeFalling)
        {
            // offset is the centre point in this transform's local space. Rotating bottom's
            // position about it keeps that point fixed, so bottom spins in place. RotateTowards
            // caps each frame's step at 360 times deltaTime degrees, about 6 degrees at 60 fps,
            // which composes to a steady 360 degrees per second.
            Transform bottom = transform.FindChild("bottom");
            Transform center = bottom.FindChild("center");
            Vector3 offset = transform.InverseTransformPoint(center.position);
            Quaternion currentRotation = Quaternion.RotateTowards(Quaternion.identity, freeFallingRotation, 360 * Time.deltaTime);
            bottom.localRotation = currentRotation * bottom.localRotation;
            bottom.localPosition = currentRotation * (bottom.localPosition - offset) + offset;
        }
    }
    void OnEnable()
    {
        list.Add(this);
        // The action loop begins with a 0.5 to 1.2 second wait after each enable.
        currentCoroutine = StartCoroutine("doWait");
    }
    void OnDisable()
    {
        list.Remove(this);
    }

    /// <summary>
    /// Makes the Animation component hold exactly the wanted clips. Any existing state whose clip
    /// is wanted is kept and dropped from targets, so it is not added twice. Any other state is
    /// queued for removal. For example, with idleA and oldClip present and targets idleA and walk,
    /// idleA stays, walk is added and oldClip is removed.
    /// </summary>
    public void updateAnimation()
    {
        List<AnimationClip> targets = new List<AnimationClip>();
        List<AnimationClip> removes = new List<AnimationClip>();
        targets.AddRange(animations.idleAnimations);
        if (animations.walkAnimation)
        {
            targets.Add(animations.walkAnimation);
        }
        if (animations.jumpAnimation)
        {
            targets.Add(animations.jumpAnimation);
        }
        if (animations.pressAnimation)
        {
            targets.Add(animations.pressAnimation);
        }
        if (animations.hitAnimation)
        {
            targets.Add(animations.hitAnimation);
        }
        foreach (var mod in GetComponentsInChildren<AdditionalAI>(true))
        {
            mod.addAnimation(this, targets);
        }
        Animation anim = GetComponent<Animation>();
        foreach (AnimationState state in anim)
        {
            if (targets.Contains(state.clip))
            {
                targets.Remove(state.clip);
            }
            else
            {
                removes.Add(state.clip);
            }
        }
        // Additions and removals happen only after the enumeration over anim has finished.
        foreach (AnimationClip clip in targets)
        {
            anim.AddClip(clip, clip.name);
        }
        foreach (AnimationClip clip in removes)
        {
            anim.RemoveClip(clip);
        }
    }
    public virtual void setObject(ObjectData data)
    {
        // Before equipping, this drops repulsion tied to an ObjectData of the same type. When the
        // new object is Full, it drops repulsion tied to any ObjectData.
        RepulsiveObject[] repulsives = GetComponents<RepulsiveObject>();
        foreach (RepulsiveObject repulsive in repulsives)
        {
            if (repulsive.relative is ObjectData)
            {
                ObjectData relativeData = repulsive.relative as ObjectData;
                if (relativeData.objectType == data.objectType || data.objectType == ObjectData.ObjectType.Full)
                {
                    Destroy(repulsive);
                }
            }
        }

        base.setObject(data);
        // Clips are refreshed so that clips offered by the AdditionalAI components present now are
        // registered.
        updateAnimation();
    }
    public virtual void removeObject(ObjectData.ObjectType objectType)
    {
        ObjectData removeData = null;
        // A Full decoration is picked first, but a Decoration or Tool request overrides it. Any
        // other request keeps the Full decoration, or null if there is none.
        if (decoration && decoration.objectType == ObjectData.ObjectType.Full)
        {
            removeData = decoration;
        }
        if (objectType == ObjectData.ObjectType.Decoration)
        {
            removeData = decoration;
        }
        else if (objectType == ObjectData.ObjectType.Tool)
        {
            removeData = toolInHand;
        }

        RepulsiveObject[] repulsives = GetComponents<RepulsiveObject>();
        foreach (RepulsiveObject repulsive in repulsives)
        {
            if (repulsive.relative is ObjectData && repulsive.relative == removeData)
            {
                Destroy(repulsive);
            }
        }
        // Only RepulsiveObjects tied to the chosen data are destroyed before the base removal
        // runs.
        base.removeObject(objectType);
    }
    public void doNextAction()
    {
        // Stopping the stored coroutine here keeps a single action running, whether this is
        // reached from an action's end or elsewhere.
        actionLock = false;
        if (currentCoroutine != null)
        {
            StopCoroutine(currentCoroutine);
        }
        freeFalling = false;
        resetPose();
        List<RandomChoice> choices = new List<RandomChoice>();
        // A badly hurt ball is offered only play-dead, until AdditionalAI components change the
        // list.
        if (hp < hpDead)
        {
            choices.Add(new RandomChoice
            {
                name = "doPlayDead",
                weight = 1
            });
        }
        else
        {
            choices.Add(new RandomChoice
            {
                name = "doIdle",
                weight = 1
            });
            choices.Add(new RandomChoice
            {
                name = "doWait",
                weight = 0.5f
            });
            choices.Add(new RandomChoice
            {
                name = "doRotate",
                weight = 0.8f
            });
            choices.Add(new RandomChoice
            {
                name = "doWander",
                weight = 1
            });
        }
        foreach (var mod in GetComponentsInChildren<AdditionalAI>(true))
        {
            mod.decideAI(this, choices);
        }
        // highest permisson
        float highest = 0;
        // Only choices with the highest permission survive. For example, permissions 0, 0 and 2
        // leave only the permission-2 choice. After RemoveAt, i-- re-checks the element that
        // shifted into slot i.
        foreach (RandomChoice choice in choices)
        {
            if (choice.permission > highest)
            {
                highest = choice.permission;
            }
        }
        for (int i = 0; i < choices.Count; i++)
        {
            if (choices[i].permission != highest)
            {
                choices.RemoveAt(i);
                i--;
            }
        }

        // weight sum
        float weightSum = 0;
        foreach (RandomChoice choice in choices)
        {
            weightSum += choice.weight;
        }
        // Picks by weight. With the default weights 1, 0.5, 0.8 and 1, the sum is 3.3. A roll of
        // 1.2 minus 1 leaves 0.2, and minus 0.5 gives -0.3, so doWait wins.
        float random = UnityEngine.Random.Range(0, weightSum);
        RandomChoice doChoice = null;
        foreach (RandomChoice choice in choices)
        {
            random -= choice.weight;
            if (random <= 0)
            {
                doChoice = choice;
                break;
            }
        }
        // Built-in names start their coroutine by name. A choice carrying an AdditionalAI gets its
        // coroutine from that component. Everything else, doWait included, falls to the last
        // branch.
        if (doChoice.name == "doIdle")
        {
            currentCoroutine = StartCoroutine("doIdle");
        }
        else if (doChoice.name == "doRotate")
        {
            currentCoroutine = StartCoroutine("doRotate");
        }
        else if (doChoice.name == "doWander")
        {
            currentCoroutine = StartCoroutine("doWander");
        }
        else if (doChoice.name == "doPlayDead")
        {
            currentCoroutine = StartCoroutine("doPlayDead");

        }
        else if (doChoice.data is AdditionalAI)
        {
            currentCoroutine = (doChoice.data as AdditionalAI).doAction(this);
        }
        else
        {
            currentCoroutine = StartCoroutine("doWait");
        }
    }

    IEnumerator doPlayDead()
    {
        // Waits for regeneration to lift hp above hpDead, then calls setFace with no texture so
        // the face is chosen from health again.
        while (hp <= hpDead)
        {
            yield return null;
        }
        setFace();//reset face
        doNextAction();
    }

    IEnumerator doWait()
    {
        yield return new WaitForSeconds(UnityEngine.Random.Range(0.5f, 1.2f));
        doNextAction();
    }
    IEnumerator doIdle()
    {
        // Plays a random idle clip. It waits until the component stops playing, then one more
        // frame.
        GetComponent<Animation>().Play(animations.idleAnimations[UnityEngine.Random.Range(0, animations.idleAnimations.Length)].name);
        while (GetComponent<Animation>().isPlaying)
        {
            yield return null;
        }
        yield return null;
        doNextAction();
    }
    IEnumerator doRotate()
    {
        GetComponent<Animation>().Play(animations.jumpAnimation.name);
        // The jump clip's length is the time the turn takes. The target is a random yaw about the
        // ball's own up axis.
        float time = animations.jumpAnimation.length;
        Quaternion target = transform.rotation * Quaternion.Euler(0, UnityEngine.Random.Range(0, 360f), 0);
        float speed = Quaternion.Angle(target, transform.rotation);
        while (time > 0)
        {
            time -= Time.deltaTime;
            // Dividing the angle by the remaining time spreads the turn over the jump clip; the
            // time is taken as at least one frame, so the last frame's step stays positive.
            transform.rotation = Quaternion.RotateTowards(transform.rotation, target, speed / Mathf.Max(time, Time.deltaTime) * Time.deltaTime);
            yield return null;
        }
        // The turn can end before the clip does, so the clip is allowed to finish first.
        while (GetComponent<Animation>().isPlaying)
        {
            yield return null;
        }
        doNextAction();
    }
    IEnumerator doWander()
    {
        yield return null;
        GetComponent<Animation>().Play(animations.walkAnimation.name);

        // globe turns world up onto the ball's surface normal. local is the ball's own rotation in
        // that surface frame.
        Quaternion globe = Quaternion.FromToRotation(Vector3.up, transform.position);
        Quaternion local = Quaternion.Inverse(globe) * transform.rotation;
        // A random tilt of up to 90 degrees on X and Z picks the destination. The flattened tilt
        // direction becomes the new heading local2.
        Quaternion rnd = Quaternion.Euler(UnityEngine.Random.Range(-90f, 90f), 0, UnityEngine.Random.Range(-90f, 90f));
        Quaternion globe2 = globe * rnd;
        Vector3 temp = rnd * Vector3.up;
        temp.y = 0;
        Quaternion local2 = Quaternion.FromToRotation(Vector3.forward, temp);

        // The walk covers 10 degrees of arc per second. For example, a 30 degree tilt gives 3
        // seconds.
        float duration = Quaternion.Angle(Quaternion.identity, rnd) / 10;

        float timer = 0;

        bool goBreak = false;
        while (timer < duration)
        {
            // World direction of a 1 degree step toward the destination, used to test what lies
            // ahead.
            Vector3 moveDir = Quaternion.RotateTowards(Quaternion.identity, Quaternion.FromToRotation(globe * Vector3.up, globe2 * Vector3.up), 1) * transform.position - transform.position;
            foreach (CountryBall ball in list)
            {
                if (ball == this)
                {
                    continue;
                }
                // Another ball within 12 units whose direction has a dot product above 0.2 with
                // the step, about 78 degrees either side, ends the walk early.
                if (Vector3.Distance(ball.transform.position, transform.position) < 12f)
                {
                    if (Vector3.Dot((ball.transform.position - transform.position).normalized, moveDir.normalized) > 0.2f)
                    {
                        goBreak = true;
                        break;
                    }
                }
            }
            if (goBreak)
            {
                break;
            }

            timer += Time.deltaTime;
            // Position moves toward the destination over the whole duration, while the heading
            // turns over 0.5 seconds; Lerp clamps t at 1.
            Quaternion globeCurrent = Quaternion.Lerp(globe, globe2, (timer) / duration);
            Quaternion localCurrent = Quaternion.Lerp(local, local2, (timer) / 0.5f);
            transform.rotation = globeCurrent * localCurrent;
            // Keeps the ball on the sphere's surface at EarthRadius.
            transform.position = globeCurrent * Vector3.up * MainData.EarthRadius;
            yield return null;
        }

        doNextAction();
    }

    IEnumerator doShock()
    {
        // Jitters yaw by up to 10 degrees either side of the cached rotation, with the shocked
        // face, for 10 seconds.
        float time = 10;
        resetPose();
        Quaternion rotCache = transform.rotation;
        setFace(Resources.Load<Texture2D>("eyes/shocked"));
        while (time > 0)
        {
            time -= Time.deltaTime;
            yield return null;
            transform.rotation = rotCache * Quaternion.Euler(0, UnityEngine.Random.Range(-10f, 10), 0);
        }
        yield return null;
        doNextAction();
    }
    IEnumerator doBounceOut(DamageData damage)
    {
        actionLock = true;
        freeFalling = true;
        freeFallingRotation = Quaternion.FromToRotation(Vector3.up, Quaternion.Euler(0, UnityEngine.Random.Range(0f, 360f), 0) * Vector3.forward);
        setFace(Resources.Load<Texture2D>("eyes/shocked"));
        Quaternion global = Quaternion.FromToRotation(Vector3.up, transform.position);
        Quaternion local = Quaternion.Inverse(global) * transform.rotation;

        // Damage scales the throw. For example, 5 damage gives 36 degrees of arc over 1.25
        // seconds.
        float throwDistance = damage.damage * 7.2f;
        float throwDuration = damage.damage / 4;

        // right is perpendicular to the position and the hit direction, so rotating about it
        // carries the ball along the hit. The midpoint is raised to EarthRadius + 2 and the end
        // lies on the surface.
        Vector3 right = Vector3.Cross(transform.position, damage.direction);
        Vector3 startPosition = transform.position;
        Vector3 movementCenter = Quaternion.AngleAxis(throwDistance / 2, right) * transform.position;
        Vector3 endPosition = Quaternion.AngleAxis(throwDistance / 2, right) * movementCenter;
        movementCenter = movementCenter.normalized * (MainData.EarthRadius + 2);
        endPosition = endPosition.normalized * MainData.EarthRadius;

        Vector3 spinAxis = UnityEngine.Random.rotation * Vector3.forward;

        float timer = 0;
        while (timer < throwDuration)
        {
            timer += Time.deltaTime;
            // The sweep about the raised midpoint is 360 minus the angle between start and end
            // seen from it, so the ball travels the larger arc around that point.
            float angle = 360 - Vector3.Angle(startPosition - movementCenter, endPosition - movementCenter);
            Vector3 normal = Vector3.Cross(endPosition - movementCenter, startPosition - movementCenter);
            transform.position = Quaternion.AngleAxis(angle * (timer) / throwDuration, normal) * (startPosition - movementCenter) + movementCenter;
            // Keeps the orientation the ball had relative to the surface when it was hit.
            transform.rotation = Quaternion.FromToRotation(Vector3.up, transform.position) * local;
            yield return null;
        }

        // The last frame's position may not match the end exactly, so it is snapped before the
        // lock is released.
        transform.position = endPosition;
        freeFalling = false;
        resetPose();
        actionLock = false;
        doNextAction();
    }
    IEnumerator waitAnimation(AnimationState animationState)
    {
        Animation animation = GetComponent<Animation>();
        // Waits on this one clip by name, then resumes the action loop.
        while (animation.IsPlaying(animationState.clip.name))
        {
            yield return null;
        }
        doNextAction();
    }

    public void damage(DamageData damageData)
    {
        if (isDead)
        {
            return;
        }
        if (freeFalling)
        {
            return;
        }
        if (!actionLock)
        {
            // Kills DOTween tweens on the transform without completing them, so they don't move it
            // during the reaction.
            transform.DOKill(false);
            if (damageData.type == DamageData.DamageType.Electric)
            {
                var anim = GetComponent<Animation>();
                anim.Stop();
                if(currentCoroutine!=null)
                {
                    StopCoroutine(currentCoroutine);
                }
                currentCoroutine = StartCoroutine(doShock());
            }
            else if (damageData.type == DamageData.DamageType.Bounce)
            {
                var anim = GetComponent<Animation>();
                anim.Stop();
                if (currentCoroutine != null)
                {
                    StopCoroutine(currentCoroutine);
                }
                currentCoroutine = StartCoroutine(doBounceOut(damageData));
            }
            else
            {
                var anim = GetComponent<Animation>();
                anim.Play(animations.pressAnimation.name);
                // Rewinds the press clip so repeated hits replay it from the start.
                anim[animations.pressAnimation.name].time = 0;
                if (currentCoroutine != null)
                {
                    StopCoroutine(currentCoroutine);
                }
                currentCoroutine = StartCoroutine(waitAnimation(GetComponent<Animation>()[animations.pressAnimation.name]));
            }
        }
        // A ball holding a RepulsiveObject loses no hp. Only hits without a sender are passed on
        // to that object.
        RepulsiveObject repulsive = GetComponentInChildren<RepulsiveObject>();
        if (repulsive)
        {
            if (damageData.sender == null)
            {
                repulsive.damage(damageData.damage);
            }
        }
        else
        {
            // Happiness drops only while the ball is above hpDead and the hit doesn't ignore it.
            // The drop is 0.02 with no sender, also recorded as player depression, and 0.01
            // otherwise.
            if (hp > hpDead && !damageData.ignoreHappiness)
            {
                if (damageData.sender == null)
                {
                    GameController.instance.happiness -= 0.02f;
                    TempData.current.recordPlayerDepression(0.02f);
                }
                else
                {
                    GameController.instance.happiness -= 0.01f;
                }
            }
            hp -= damageData.damage;
            // For example, 11 damage at hpMax 10 leaves -1 and kills. Only deaths without a sender
            // are counted as innocent kills.
            if (hp < 0)
            {
                if (damageData.sender == null)
                {
                    GameController.instance.lastCountryKillTime = Time.time;
                    TempData.current.innocentKillRecord++;
                }
                die();
            }
        }
    }
    public void die()
    {
        // The current action is stopped even on a repeat call. Only the first call starts goDie.
        if (currentCoroutine != null)
        {
            StopCoroutine(currentCoroutine);
        }

        if (isDead)
        {
            return;
        }
        isDead = true;
        StartCoroutine("goDie");
    }
    IEnumerator goDie()
    {
        yield return null;
        // After one frame, smoke appears 4 units up along the ball's up axis. The corpse is placed
        // on the surface below the ball, then the ball is destroyed.
        Instantiate(Resources.Load("Prefabs/Smoke"), transform.position + transform.up * 4, Quaternion.identity);
        var corpse = Instantiate(corpseSource);
        corpse.transform.position = transform.position.normalized * MainData.EarthRadius;
        corpse.transform.rotation = transform.rotation;
        Destroy(gameObject);
    }

    public void setFaceForAnimation(Texture texture = null)
    {
        setFace(texture);
    }
    public override void setFace(Texture texture = null)
    {
        setFace(texture, false);
    }
    /// <summary>
    /// The order matters: a permanent texture is stored first and then overrides the argument. Only
    /// a null result falls through to the health-based choice. With the defaults, hp 8 gives
    /// normal, 5 gives injury and 2 gives dead; below 0.5 happiness, a healthy face is drawn from
    /// normal, angry and sad.
    /// </summary>
    public void setFace(Texture texture, bool permanent)
    {
        if (permanent)
        {
            permanentFace = texture;
        }
        if (permanentFace)
        {
            texture = permanentFace;
        }
        if (texture == null)
        {
            if (hp > hpInjury)
            {
                if (GameController.instance.happiness < 0.5f)
                {
                    string[] textures = new string[]{"normal","angry","sad"};
                    texture = Resources.Load<Texture2D>("eyes/" + textures[UnityEngine.Random.Range(0,textures.Length)]);                    
                }
                else 
                {
                    texture = Resources.Load<Texture2D>("eyes/normal");
                }
            }
            else
            {
                if (hp > hpDead)
                {
                    texture = Resources.Load<Texture2D>("eyes/injury");
                }
                else
                {
                    texture = Resources.Load<Texture2D>("eyes/dead");
                }
            }
        }
        base.setFace(texture);
    }

    public void animationMessage(string msg)
    {
        // The true argument includes AdditionalAI components on inactive children.
        foreach (var mod in GetComponentsInChildren<AdditionalAI>(true))
        {
            mod.SendMessage("animationMessage", msg);
        }
    }
    public static Quaternion faceTo(Transform target, Transform look)
    {
        // Expresses look's surface normal in target's surface frame and flattens it. The result
        // turns forward toward look along target's tangent plane.
        Quaternion globe = Quaternion.FromToRotation(Vector3.up, target.position);
        Quaternion globeR = Quaternion.FromToRotation(Vector3.up, look.position);
        Vector3 temp = Quaternion.Inverse(globe) * globeR * Vector3.up;
        temp.y = 0;
        return Quaternion.FromToRotation(Vector3.forward, temp);
    }
    public float getHealthRate()
    {
        // Health as a fraction of the maximum, for example 6 of 10 gives 0.6.
        return hp / hpMax;
    }
}
