/*
 * Moves and turns a target transform for an Animator-driven walker, either along a smoothed
 * multi-point path or toward single points. SetPath builds a curve function from waypoints and
 * stores it in Path. OnAnimatorMove then advances the target along that curve each animation frame
 * using forward root motion, steers its rotation, and calls Path.Clear once the goal parameter is
 * reached. Init must run before the movement methods, since they read target, center and
 * minDistance. Awake hashes the configured parameter names; an empty name yields 0, and several
 * setters then skip that parameter.
 */
using ProtoBuf;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[SelectionBase]
[RequireComponent(typeof(Animator))]
public abstract class AnimationBase : MonoBehaviour {
    [Tooltip("Uses self if none")]
    [SerializeField]
    protected Transform center; // Active body, goal for lerping and where target dir is calculated

    /// <summary>
    /// The transform that is moved and rotated; only Init assigns it, so movement methods need Init
    /// first.
    /// </summary>
    public Transform target {
        get;
        private set;
    }

    [SerializeField]
    protected LayerMask layerMask;

    [SerializeField]
    float walkSpeed;

    [SerializeField]
    float runSpeed;

    [SerializeField]
    protected float turnSpeed;

    [SerializeField]
    float snapDistance;

    [Header("Animator script references")]
    public GameObject[] tools;

    public ParticleSystem[] particles;

    protected Animator animator;

    //animation speeds
    const float minAnimSpeed = 0.1f;
    /// <summary>
    /// minAnimSpeed doubles as the squared-length threshold for look directions, so flat directions
    /// shorter than about 0.32 units are ignored.
    /// </summary>
    const float maxAnimSpeed = 4;

    [Header("Animator variable names")]
    [SerializeField]
    string walkingAnimName = "Walking";
    [SerializeField]
    string runningAnimName = "Run";
    [SerializeField]
    string dyingAnimName = "Dying";
    [SerializeField]
    string speedAnimName = "Speed";

    bool running;

    int walkingID;
    int runningID;
    int dyingID;
    int speedID;

    protected Vector3 rayOffset;
    Vector3 minVector;
    /// <summary>
    /// Length of the target-to-center offset captured by Init; WalkToPoint reports arrival within
    /// it and SnapToPoint keeps this standoff.
    /// </summary>
    protected float minDistance;
    protected Vector3 goalPos;

    // Direction the walking entity is looking at
    protected Vector3 lookGoal;

    /// <summary>
    /// Curve from SetPath mapping a 0..1 parameter to a world position; Nothing while idle, which
    /// IsMoving reports as false.
    /// </summary>
    [ProtoMember(1)]
    Maybe<Func<float, Vector3>> path = Maybe.Nothing;

    [ProtoMember(2)]
    int pathCount;

    /// <summary>
    /// Sum of straight waypoint-to-waypoint lengths from SetPath; OnAnimatorMove divides
    /// movedDistance by it to get the curve parameter.
    /// </summary>
    [ProtoMember(3)]
    float pathDistance;

    [ProtoMember(4)]
    float movedDistance;

    [ProtoMember(5)]
    Quaternion lerpFromRotation;

    [ProtoMember(6)]
    Quaternion lerpToRotation;

    [ProtoMember(7)]
    float goalT;

    [ProtoMember(8)]
    float perTileT;

    public bool IsMoving {
        get {
            return Path.HasValue;
        }
    }

    public bool RotateWithTerrain {
        get; set;
    }

    public void Awake() {
        if (!animator) {
            animator = GetComponent<Animator>();
        }

        InitAnimatorIDs();

        rayOffset = Vector3.up * 100f;
    }

    private void Start() {
        animator.SetFloat(speedID, 1);
    }

    /// <summary>
    /// When center was left empty, target doubles as center, giving minDistance 0. goalPos lands
    /// one unit ahead of target, and lookGoal lands 1.5 units ahead.
    /// </summary>
    public virtual void Init(Transform target) {
        this.target = target;

        if (!center) {
            center = target;
        }

        minVector = center.position - target.position;
        minDistance = minVector.magnitude;
        goalPos = target.position + target.forward;
        UpdateLookGoal(target.position, goalPos, 1.5f);
    }

    public void SetAnimator(Animator anim) {
        animator = anim;
    }

    protected virtual void InitAnimatorIDs() {
        walkingID = SetUpAnimatorIDByString(walkingAnimName);
        runningID = SetUpAnimatorIDByString(runningAnimName);
        dyingID = SetUpAnimatorIDByString(dyingAnimName);
        speedID = SetUpAnimatorIDByString(speedAnimName);
    }

    protected int SetUpAnimatorIDByString(string str) {
        // Null or empty names map to 0, which callers test to skip unnamed parameters.
        int id = !string.IsNullOrEmpty(str) ? Animator.StringToHash(str) : 0;
        return id;
    }

    protected virtual void DisableAllAnimationBools() {
        if (walkingID != 0) {
            animator.SetBool(walkingID, false);
        }

        if (runningID != 0) {
            animator.SetBool(runningID, false);
        }
    }

    public void EnableRun(bool run = true) {
        // running is kept even without a run parameter, so SetPath can reapply it.
        running = run;
        if (runningID != 0) {
            animator.SetBool(runningID, run);
        }
    }

    public void SetSpeed(float speed) {
        animator.SetFloat(speedID, speed);
    }

    /// <summary>
    /// Returns true when target is within minDistance of goalPoint after ToFlat, false otherwise;
    /// e.g. minDistance 0.5 and a goal 2 units away returns false. Walking and running bools are
    /// cleared either way.
    /// </summary>
    public bool WalkToPoint(Vector3 goalPoint, float seconds, bool run) {
        Vector3 currentPos = target.position;

        goalPos = goalPoint.ToFlat();
        UpdateLookGoal(currentPos, goalPos, 1.5f);

		currentPos = center.position.ToFlat();
        Vector3 direction = (lookGoal - target.position).ToFlat();

        // Never look in stationary case
        if (direction.sqrMagnitude > minAnimSpeed) {
            // Look instantly
            Quaternion originalRot = target.rotation;
            target.rotation = Quaternion.LookRotation(direction);
            target.rotation = originalRot;
        }

        bool goalReached = true;

        // This is checked in order to always look towards something even if it would stop in it's tracks
        float currentAnimSpeed = 0f;

        float distance = Vector3.Distance(goalPos, target.position);
        if (distance > minDistance) {
            // Move!
            float goalDistance = Vector3.Distance(goalPos, currentPos);
            float speedNeeded = goalDistance / seconds;
            float speed = run ? runSpeed : walkSpeed;
            // Example: a goal 4 units from center in 2 seconds needs 2 units per second; with
            // walkSpeed 1 and scale 1 this gives 2.
            currentAnimSpeed = speedNeeded / (speed * transform.lossyScale.y); // anim speed is relative to foot speed

            goalReached = false;
        }

        currentAnimSpeed = Mathf.Clamp(currentAnimSpeed, minAnimSpeed, maxAnimSpeed);

        DisableAllAnimationBools();

        return goalReached;
    }

    public bool WalkToPoint(Vector3 goalPoint, bool run) {
        Vector3 currentPos = target.position;

        goalPos = goalPoint.ToFlat();
        UpdateLookGoal(currentPos, goalPos, 1.5f);
		
		currentPos = center.position.ToFlat();
		
        Vector3 direction = (lookGoal - target.position).ToFlat();
        // Never look in stationary case
        if (direction.sqrMagnitude > minAnimSpeed) {
            // Look instantly
            Quaternion originalRot = target.rotation;
            target.rotation = Quaternion.LookRotation(direction);
            target.rotation = originalRot;
        }

        bool goalReached = true;

        // This is checked in order to always look towards something even if it would stop in it's tracks
        float currentAnimSpeed = 0f;

        float distance = Vector3.Distance(goalPos, target.position);
        if (distance > minDistance) {
            // Move!
            currentAnimSpeed = 1;

            goalReached = false;
        }

        currentAnimSpeed = Mathf.Clamp(currentAnimSpeed, minAnimSpeed, maxAnimSpeed);
        DisableAllAnimationBools();

        return goalReached;
    }

    /// <summary>
    /// Reads the goalPos field, not the parameter; factor 1.5 with goalPos 2 units away puts
    /// lookGoal 3 units away.
    /// </summary>
    void UpdateLookGoal(Vector3 currentPos, Vector3 goalPosFlat, float distance) {
        lookGoal = currentPos + (goalPos - currentPos) * distance;
    }

    /// <summary>
    /// Acts only when center is farther than snapDistance from goalPoint, comparing squared
    /// lengths. It then puts target minDistance from goalPoint on the side it already was: with
    /// minDistance 0.5 and target 3 units east, target moves to 0.5 units east.
    /// </summary>
    public void SnapToPoint(Vector3 goalPoint) {
        float distance = (center.position - goalPoint).sqrMagnitude;

        if (distance > snapDistance * snapDistance) {
            Vector3 direction = (lookGoal - target.position).ToFlat();
            if (direction.sqrMagnitude > minAnimSpeed)
                target.rotation = Quaternion.LookRotation(direction);

            Vector3 dir = target.position;
            dir = goalPoint + ((dir - goalPoint).normalized * minDistance);
            target.position = dir;
        }

    }

    public void LookToPoint(Vector3 goalPoint) {
        Vector3 currentPos = target.position;

        goalPos = goalPoint.ToFlat();
        lookGoal = currentPos + (goalPos - currentPos) * 1.5f;
    }

    public void RemoveLookTarget() {
        // Vector3.zero is the no-target marker that OnAnimatorMove tests, so a look goal exactly
        // at the origin also counts as none.
        lookGoal = Vector3.zero;
    }

    /// <summary>
    /// Movement bools, look target and speed are reset before the dying trigger, which is skipped
    /// when its name is empty.
    /// </summary>
    public void Die() {
        DisableAllAnimationBools();
        RemoveLookTarget();
        SetSpeed(1);

        if (dyingID != 0) {
            animator.SetTrigger(dyingID);
        }
    }

    public void Stop() {
        DisableAllAnimationBools();
        Path.Clear();
    }

    /// <summary>
    /// Lists with fewer than two points are ignored. points[0] is overwritten with target's
    /// position so the curve starts where target stands, which also changes the caller's list.
    /// </summary>
    public void SetPath(List<Vector3> points) {
        if (points.Count > 1) {
            points[0] = target.position;

            DisableAllAnimationBools();

            EnableRun(running);
            animator.SetBool(walkingID, true);

            var path = BezierCurve(points);
            this.pathCount = points.Count;
            this.movedDistance = 0f;
            this.pathDistance = TotalDistance(points);

            // If there is some remaining distance after moving to the first goal,
            // set goalT accordingly. I.e. goalT is usually unit interval T=1 after
            // the final waypoint, but if we are already some time away after the
            // first waypoint, goalT will be larger than 1. See StepMove and Path
            // below for how this is used.
            var firstGoalDistance = (target.position - center.position).magnitude;
            // Example: pathDistance 10 with center 2 units from target gives goalT 0.8, so the
            // walk stops 80% along the curve; with center equal to target, goalT is 1.
            goalT = (1 - firstGoalDistance / pathDistance);
            perTileT = 1f / pathCount;
            var forward = (path(perTileT) - path(perTileT - 0.01f * perTileT)).normalized;
            this.Path.Set(path);
            lerpFromRotation = target.rotation;
            if (forward.sqrMagnitude > 0) {
                lerpToRotation = Quaternion.LookRotation(RotateWithTerrain ? forward : forward.ToFlat(), Vector3.up);
            } else {
                lerpToRotation = Quaternion.identity;
            }

            // if too close, consider path finished
            if (pathDistance <= firstGoalDistance) {
                this.Path.Clear();
                // rotate towards goal instead, probably not ideal
                var goalForward = (points[points.Count - 1] - target.position).normalized;
                if (goalForward.sqrMagnitude > 0) {
                    target.forward = goalForward;
                }
            }
        }
    }

    public Maybe<Func<float, Vector3>> Path {
        get {
            return path;
        }
        set {
            this.path = value;
        }
    }

    public float PathDistance {
        get {
            return pathDistance;
        }
    }

    public float MovedDistance {
        get {
            return movedDistance;
        }
    }

    public int PathCount {
        get {
            return pathCount;
        }
    }

    /// <summary>
    /// Progress counts only forward root motion, because negative dot products clamp to 0. t is
    /// movedDistance / pathDistance, clamped to 0..1 and capped at goalT. Example: with
    /// pathDistance 10 and goalT 0.8, t is 0.3 after 3 units, and from 8 units on t stays 0.8 and
    /// the path ends.
    /// </summary>
    protected virtual void OnAnimatorMove() {
        if (Path.HasValue) {
            var path = Path.Value;

            movedDistance += Mathf.Max(0f, Vector3.Dot(target.forward, animator.deltaPosition));
            
            var t = movedDistance == 0f ? 0f : Mathf.Min(goalT, Mathf.Clamp01(movedDistance / pathDistance));

            var prev = target.position;
            var next = path(t);
            var diff = next - prev;
            if (diff.sqrMagnitude > 0) {
                // set position explicitly to avoid limitations caused by animator deltaPosition scale
                target.position = next;
                
                // determine transition from start position/rotation to goal
                var tileT = t * pathCount;
                // tileT below 1 means target is still in the first waypoint span, where rotation
                // eases toward lerpToRotation; e.g. 5 points and t 0.1 give tileT 0.5 and a blend
                // of about 0.71.
                if (tileT < 1f) {
                    target.rotation = Quaternion.Lerp(lerpFromRotation, lerpToRotation, EaseOut(tileT));
                } else {
                    // note: since the path distance is measured in a smooth curve that slightly cuts the corners,
                    // use smooth rotation until close to the goal (movement direction can only rotate by 90 degrees
                    // in one tile and it is not acceptable if the animal is upside down right after crossing the star,
                    // turning 180 degrees to look towards the next curve bend)
                    var forward = (t >= goalT - perTileT) ?
                        (RotateWithTerrain ?
                            Vector3.Lerp(diff, path(1) - path(goalT), (t - (goalT - perTileT)) / perTileT) :
                            Vector3.Lerp(diff, path(1) - path(goalT), (t - (goalT - perTileT)) / perTileT).ToFlat()) :
                        (RotateWithTerrain ?
                            diff : diff.ToFlat());
					// In the last span before goalT, forward blends from the movement step toward
					// the path(goalT)-to-path(1) heading; e.g. goalT 0.8, perTileT 0.2 and t 0.7
					// give a factor of 0.5. A zero result keeps the old facing.
					target.forward = forward != Vector3.zero ?  forward : target.forward;
                }
            }

            // Exact equality holds because Mathf.Min returns goalT itself once movedDistance
            // reaches it.
            if (t == goalT) {
                this.Path.Clear();
                DisableAllAnimationBools();
                SetSpeed(1);
            }
        } else if (lookGoal != Vector3.zero) {
            Vector3 direction = (lookGoal - target.position).ToFlat();

            // Never look in stationary case
            if (direction.sqrMagnitude > minAnimSpeed) {
                // Look instantly
                Quaternion originalRot = target.rotation;
                target.rotation = Quaternion.LookRotation(direction);
                target.rotation = originalRot;
            }
        }
    }

    /// <summary>
    /// Quarter sine wave: 0 gives 0, 0.5 about 0.71 and 1 gives 1, so the blend starts fast and
    /// settles.
    /// </summary>
    public static float EaseOut(float t) {
        return Mathf.Sin(t * Mathf.PI * 0.5f);
    }

    // Piecewise quadratic Bezier curve through the given points
    public static Func<float, Vector3> BezierCurve(List<Vector3> points) {
        switch (points.Count) {
        case 1: {
                var p = points[0];
                return a => p;
            }
        case 2: {
                var p0 = points[0];
                var p1 = points[1];
                return t => Vector3.Lerp(p0, p1, t);
            }
        default: {
                var curves = points.Select3((x, y, z) => {
                    var p1 = Vector3.Lerp(x, y, 0.5f);
                    var p2 = y;
                    var p3 = Vector3.Lerp(y, z, 0.5f);
                    return BezierCurve(p1, p2, p3);
                }).ToList();
                // first and last point
                var firstPoint = points[0];
                var secondFirstPoint = points[1];
                var lastPoint = points[points.Count - 1];
                var secondLastPoint = points[points.Count - 2];
                curves.Insert(0, t => Vector3.Lerp(firstPoint, Vector3.Lerp(firstPoint, secondFirstPoint, 0.5f), t));
                curves.Add(t => Vector3.Lerp(Vector3.Lerp(secondLastPoint, lastPoint, 0.5f), lastPoint, t));

                // Splits 0..1 evenly across the curves whatever their lengths: with 4 curves, t
                // 0.6 gives i 2 and localT 0.4, and t 1 gives i 4, so localT is 1 on the last
                // curve.
                return t => {
                    t = Mathf.Clamp01(t);
                    var lastIndex = curves.Count - 1;
                    var i = Mathf.FloorToInt(t * curves.Count); // curve index
                    var T = 1f / curves.Count; // assuming that all curves are equal in length
                    var localT = i == curves.Count ? 1 : ((t % T) / T); // local T for each curve
                    return curves[Mathf.Min(i, lastIndex)](localT);
                };
            }
        }
    }

    /// <summary>
    /// Standard quadratic Bezier: t 0 gives p1, t 1 gives p3, and t 0.5 gives 0.25 p1 + 0.5 p2 +
    /// 0.25 p3.
    /// </summary>
    public static Func<float, Vector3> BezierCurve(Vector3 p1, Vector3 p2, Vector3 p3) {
        return t => {
            return Mathf.Pow(1 - t, 2) * p1 + 2 * (1 - t) * t * p2 + Mathf.Pow(t, 2) * p3;
        };
    }

    static float TotalDistance(IEnumerable<Vector3> points) {
        return points.Select2((a, b) => Vector3.Distance(a, b)).Sum();
    }
}
