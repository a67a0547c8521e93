/*
 * Simulates a platformer character with its own 2D movement code instead of Unity rigidbody
 * physics. Each fixed step applies per-state drag, then scans the platform, block, ledge and
 * trigger lists held by The.gameLogic, pushing the transform out of overlaps and snapping it onto
 * surfaces before adding gravity and moving by velocity. The fields velocity, grounded, state and
 * direction are shared by all of these steps, and by the movement helpers that input-driven code
 * calls between steps. SwitchState is the single place that writes state and mirrors it into the
 * animator's "Grounded" and "Running" bools. Death, Revive and the ragdoll helpers switch the pawn
 * between simulated, kinematic and ragdoll-replaced modes, while OnEnable and OnDestroy keep the
 * pawn registered in The.gameLogic.pawns.
 */
using ObnoTia.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs in the editor as well, so Awake, FixedUpdate, LateUpdate and OnDestroy return at once
/// outside play mode; OnEnable has no such guard and registers the pawn whenever The.gameLogic
/// exists.
/// </summary>
[ExecuteInEditMode]
public class Pawn : PawnBase
{
    /// <summary>
    /// Death compares against this value and returns early when the requested type is already set,
    /// so None marks a living or revived pawn. In Death's switch only Spikes and Slicer change
    /// motion and spawn effects, and Fight spawns the tinted damage effect.
    /// </summary>
    public enum DeathType
    {
        None,
        Generic,
        Spikes,
        Slicer,
        Landing,
        Falling,
        Fight
    }

    /// <summary>
    /// Right and Left give a yaw of 0 and 180 and a direction multiplier of +1 and -1. In and Out
    /// give a yaw of -89.9 and 89.9 but fall back to the +1 multiplier.
    /// </summary>
    public enum Direction
    {
        Right,
        Left,
        In,
        Out
    }

    /// <summary>
    /// Jump sets this, and Land, LedgeGrab and Revive reset it to None. Up lowers the ledge-grab
    /// and head-bump height bands in FixedUpdate by 1, Ledge lowers them by 0.5, and the type also
    /// decides how much air control MoveInDirection gives.
    /// </summary>
    public enum JumpType
    {
        None,
        Generic,
        Up,
        Ledge,
        Panic,
        Trampoline
    }

    /// <summary>
    /// Changed only through SwitchState, which ignores a switch to the current state and refuses
    /// Running when a wall is ahead.
    /// </summary>
    public enum State
    {
        None,
        Standing,
        Running,
        InAir,
        Sliding,
        LedgeGrab,
        RopeGrab
    }

    public enum AttackType
    {
        Generic,
        GroundSlash
    }

    [Header("Physics")]
    public DeathType deathType;
    /// <summary>
    /// Copied from the spike platform's direction just before Death is called, so Death and its
    /// overrides can read which way the trap faced.
    /// </summary>
    internal Platform.Direction trapDirection;
    internal Vector3 deathPosition;
    internal Transform deathTransform;
    public Direction direction;
    public JumpType jumpType;
    public State state;
    /// <summary>
    /// Horizontal speed as a 0 to 1 fraction of maxSpeed, recomputed each simulated step; for
    /// example |velocity.x| of 5 with maxSpeed 10 gives 0.5, and any speed at or above maxSpeed
    /// gives 1.
    /// </summary>
    internal float speedXAmount;
    internal bool wallLedgeGrab;
    internal bool jumpedFromLedge;
    internal bool sprint;
    internal bool roll;
    internal bool manualJump;
    internal bool wallBounce;
    internal bool reviving;
    /// <summary>
    /// Spike deaths are checked only while jumpLockTimer is at or below zero.
    /// </summary>
    internal bool jumpLocked;
    internal float jumpLockTimer;
    internal bool attackLocked;
    internal float attackLockTimer;
    /// <summary>
    /// Grows while the pawn is not grounded and is reset to zero on any grounded step; once it
    /// passes 0.01 seconds a Standing, Running or Sliding pawn switches to InAir.
    /// </summary>
    internal float inAirTime;
    internal bool flipped;
    internal bool flipJump;
    internal bool climbingLedge;
    /// <summary>
    /// Counts down by the fixed timestep; while it is above zero both platform-edge grabs and Ledge
    /// grabs are skipped.
    /// </summary>
    internal float ledgeGrabCooldown;
    internal CapsuleCollider[] capsuleColliders;
    /// <summary>
    /// Point straight below the pawn on the solid layers, refreshed every step even while
    /// kinematic; when nothing is hit it is placed 500 units below the pawn.
    /// </summary>
    internal Vector3 floorPoint;
    internal RaycastHit groundHit;
    /// <summary>
    /// Set only when the pawn lands on an up-facing platform while falling, and cleared whenever
    /// SwitchState enters InAir.
    /// </summary>
    internal Platform currentPlatform;

    public Transform center;
    public Transform centerHolder;
    public Transform graphics;
    public MeshRenderer shadow;
    public Ragdoll ragdollPrefab;
    public BodySkin defaultHeadSkin;
    public BodySkin defaultTorsoSkin;
    public BodySkin defaultLegsSkin;
    internal Ragdoll ragdoll;
    /// <summary>
    /// Handle to the pending delayed ragdoll, so that EnableRagdoll and DisableRagdoll can cancel
    /// it.
    /// </summary>
    Coroutine RagdollDelayCoroutine;

    [Header("Audio")]
    public AudioSource voiceSource;

    /// <summary>
    /// yaw eases toward yawTarget in LateUpdate, and SetDirection with force copies the target into
    /// yaw to skip the easing.
    /// </summary>
    float yaw;
    float yawTarget;

    /// <summary>
    /// The trigger whose 2D box contains the pawn's collider center this step, or null; comparing
    /// it with the previous value detects leaving a trigger.
    /// </summary>
    internal Trigger currentTrigger;
    /// <summary>
    /// The Platform or Ledge component passed to LedgeGrab.
    /// </summary>
    internal Component grabbedObject;
    /// <summary>
    /// Units per second on x and y; FixedUpdate adds gravity to it and then moves the transform by
    /// velocity times the fixed timestep.
    /// </summary>
    internal Vector2 velocity;
    /// <summary>
    /// Its size supplies the half-width and height behind every sensor offset in FixedUpdate and
    /// IsSolidInFront.
    /// </summary>
    internal BoxCollider boxCollider;

    public int hp = 5;
    /// <summary>
    /// Limits horizontal acceleration in MoveInDirection and sets the scale of speedXAmount.
    /// </summary>
    public float maxSpeed = 10;
    public bool canInteract = true;

    [Header("Graphics")]
    public Color damageColor = Color.white;

    /// <summary>
    /// In play mode the pawn starts kinematic, so FixedUpdate skips all movement until something
    /// clears isKinematic, as Revive does.
    /// </summary>
    public virtual void Awake()
    {
        if (!Application.isPlaying)
            return;

        isKinematic = true;

        // The base renderers are hidden, and each skin set up below is handed one of them in
        // ApplyBodySkin.
        baseHeadRenderer.gameObject.SetActive(false);
        baseTorsoRenderer.gameObject.SetActive(false);
        baseLegsRenderer.gameObject.SetActive(false);
        // Gathered before SetupSkinElements because ApplyBodySkin gives this array to every new
        // skin instance.
        capsuleColliders = GetComponentsInChildren<CapsuleCollider>();
        boxCollider = GetComponent<BoxCollider>();
        SetupSkinElements();

        // If the serialized state is already Standing, SwitchState returns early and the animator
        // bools are left untouched.
        SwitchState(State.Standing);
    }

    /// <summary>
    /// The Contains check keeps the list free of duplicates when the object is re-enabled, for
    /// example after DisableRagdoll reactivates it.
    /// </summary>
    void OnEnable()
    {
        if (The.gameLogic && !The.gameLogic.pawns.Contains(this))
            The.gameLogic.pawns.Add(this);
    }

    /// <summary>
    /// Order inside a simulated step: drag, platforms, blocks, ledges, triggers, air time and
    /// state, gravity, cooldown, then integration. The floor raycast at the end runs even when the
    /// pawn is kinematic.
    /// </summary>
    public virtual void FixedUpdate()
    {
        if (!Application.isPlaying)
            return;

        if (isKinematic == false)
        {
            speedXAmount = Mathf.InverseLerp(0, maxSpeed, Mathf.Abs(velocity.x));

            // Standing uses drag 35, so at a 0.02 fixed step velocity.x loses 70% per step (10
            // becomes 3); a dead pawn in the air uses 2 (4% per step); all other states keep their
            // speed.
            float dragAmount = 0;

            switch (state)
            {
                case State.None:
                    break;
                case State.Standing:
                    dragAmount = 35;
                    break;
                case State.Running:
                    break;
                case State.InAir:
                    if (alive == false)
                        dragAmount = 2;
                    break;
                case State.Sliding:
                    break;
                case State.LedgeGrab:
                    // While hanging, any simulated step holds the pawn still.
                    velocity = Vector2.zero;
                    break;
                case State.RopeGrab:
                    velocity = Vector2.zero;
                    break;
                default:
                    break;
            }

            velocity.x -= velocity.x * dragAmount * Time.fixedDeltaTime;

            // hw is half the pawn's width and is used for every horizontal overlap test below.
            float hw = boxCollider.size.x * 0.5f;

            // grounded is cleared every step and set again only by snapping onto a platform top or
            // by Land. Checks later in this same step therefore see grounded only from the
            // platforms already handled in this loop.
            grounded = false;

            bool landed = false;
            if (!landed)
            {
                foreach (Platform platform in The.gameLogic.platforms)
                {
                    // Destroyed platforms, platforms without a collider and disabled colliders are
                    // skipped.
                    if (platform == null || platform.gameObject == null || platform.boxCollider == null || (platform.boxCollider && platform.boxCollider.enabled == false))
                        continue;

                    if (!platform.gameObject.activeInHierarchy)
                        continue;

                    // Platform extents come from the box collider's center and half size without
                    // the transform's scale, unlike the block extents below.
                    Vector3 platPos = platform.transform.position + platform.boxCollider.center;
                    Vector3 platScale = platform.boxCollider.size * 0.5f;
                    Vector3 worldCenter = GetWorldCenter();
                    float platTop = platPos.y + platScale.y;

                    // Spikes only kill a living pawn outside the jump lock.
                    if (alive && jumpLockTimer <= 0)
                    {
                        if (platform is SpikePlatform)
                        {
                            SpikePlatform spikes = (SpikePlatform)platform;

                            if (!spikes.isDisabled && spikes.spiked)
                            {
                                bool dead = false;

                                switch (platform.direction)
                                {
                                    case Platform.Direction.Up:
                                        // Upward spikes kill a pawn that is not rising faster than
                                        // 1 and whose feet are inside the spike collider. If an
                                        // earlier platform in this loop already grounded the pawn,
                                        // it dies only within 0.5 units horizontally of the
                                        // spike's center.
                                        if (velocity.y < 1 && spikes.spikeCollider.bounds.Contains(transform.position))
                                        {
                                            if (!grounded || (grounded && Mathf.Abs(transform.position.x - spikes.transform.position.x) < 0.5f))
                                            {
                                                dead = true;
                                                // MoveToLocation makes the pawn kinematic and slides
                                                // it onto the spike over 0.1 seconds.
                                                StartCoroutine(MoveToLocation(spikes.spikeCollider.transform.position, 0.1f));
                                            }
                                        }
                                        break;
                                    case Platform.Direction.Down:
                                        // Downward spikes test the top of the pawn's head (feet
                                        // plus collider height) against the spike center, and only
                                        // while airborne.
                                        if (Vector3.Distance(transform.position + new Vector3(0, boxCollider.size.y, 0), spikes.spikeCenter.position) < 1 && !grounded)
                                        {
                                            dead = true;
                                            StartCoroutine(MoveToLocation(spikes.transform.position + new Vector3(0, -3.5f, 0), 0.1f));
                                        }
                                        break;
                                    case Platform.Direction.Left:
                                    case Platform.Direction.Right:
                                        // Side spikes kill within 1 unit of the spike center or
                                        // within 1.5 units of the platform origin, measured from
                                        // the pawn's collider center.
                                        if ((Vector3.Distance(worldCenter, spikes.spikeCenter.position) < 1) || (Vector3.Distance(worldCenter, spikes.transform.position) < 1.5f))
                                        {
                                            dead = true;
                                            StartCoroutine(MoveToLocation(spikes.spikeCenter.position + new Vector3(0, -1.8f, 0), 0.1f));
                                        }
                                        break;
                                    default:
                                        break;
                                }

                                if (dead)
                                {
                                    // trapDirection is stored before Death so that Death can use
                                    // it.
                                    trapDirection = spikes.direction;
                                    Death(DeathType.Spikes, spikes.transform);
                                }
                            }
                        }
                    }

                    if (platform is Trampoline)
                    {
                        Trampoline trampoline = (Trampoline)platform;

                        // The sample point is the part of the pawn nearest the trampoline face:
                        // feet for Up, top of the head for Down, and the right or left edge at mid
                        // height for Left or Right. Use is called on every step the point stays
                        // inside.
                        Vector3 triggerPoint = transform.position;

                        switch (platform.direction)
                        {
                            case Platform.Direction.Up:
                                triggerPoint = transform.position;
                                break;
                            case Platform.Direction.Down:
                                triggerPoint = transform.position + new Vector3(0, boxCollider.size.y, 0);
                                break;
                            case Platform.Direction.Left:
                                triggerPoint = transform.position + new Vector3(boxCollider.size.x * 0.5f, boxCollider.size.y * 0.5f, 0);
                                break;
                            case Platform.Direction.Right:
                                triggerPoint = transform.position + new Vector3(-boxCollider.size.x * 0.5f, boxCollider.size.y * 0.5f, 0);
                                break;
                            default:
                                break;
                        }

                        if (trampoline.trigger.bounds.Contains(triggerPoint))
                            trampoline.Use(this);
                    }

                    // Horizontal overlap test between spans; for example a pawn at x 8.6 with hw
                    // 0.5 covers 8.1 to 9.1 and overlaps a platform at x 10 with half width 1 (9
                    // to 11).
                    if ((transform.position.x + hw) >= (platPos.x - platScale.x))
                    {
                        if ((transform.position.x - hw) <= (platPos.x + platScale.x))
                        {
                            // Only up-facing platforms take part in landing, side pushing, ledge
                            // grabs and head bumps.
                            if (platform.direction == Platform.Direction.Up)
                            {
                                // A short upward ray through the platform looks for a Block other
                                // than the platform itself. If one is found the platform is
                                // ignored, so the block loop resolves that spot instead.
                                RaycastHit[] platHits = Physics.RaycastAll(platPos + new Vector3(0, -0.2f, 0), Vector3.up, 0.5f, The.gameLogic.solidLayers);
                                bool blockFound = false;

                                for (int i = 0; i < platHits.Length; i++)
                                {
                                    RaycastHit ray = platHits[i];

                                    if (ray.collider.gameObject == platform.gameObject)
                                        continue;

                                    Block block = ray.collider.GetComponent<Block>();

                                    if (block)
                                        blockFound = true;
                                }

                                if (!blockFound)
                                {
                                    landed = true;

                                    float landHeightMod = 0;

                                    // Jump types without a case keep a modifier of 0. A negative
                                    // modifier moves the ledge-grab and head-bump bands lower.
                                    switch (jumpType)
                                    {
                                        case JumpType.Generic:
                                            landHeightMod = 0;
                                            break;
                                        case JumpType.Up:
                                            landHeightMod = -1;
                                            break;
                                        case JumpType.Ledge:
                                            landHeightMod = -0.5f;
                                            break;
                                    }

                                    // The platform center lies between 25% and 75% of the pawn's
                                    // height above its feet, which means the platform sits at body
                                    // level. For example, with height 4 and feet at y 0, centers
                                    // between 1 and 3 push the pawn sideways.
                                    if (platPos.y > transform.position.y + boxCollider.size.y * 0.25f)
                                    {
                                        if (platPos.y < (transform.position.y + (boxCollider.size.y * 0.75f)))
                                        {
                                            // Running toward the platform at more than 2 units per
                                            // second stops the run before the push.
                                            if (grounded && state == State.Running && !locked)
                                            {
                                                if ((velocity.x > 2 && direction == Direction.Right && transform.position.x < platPos.x) || (velocity.x < -2 && direction == Direction.Left && transform.position.x > platPos.x))
                                                {
                                                    StopRunning();
                                                }
                                            }

                                            Vector3 newPos = transform.position;

                                            // The pawn's edge is snapped against the platform's
                                            // near side, but only when facing toward it; for
                                            // example platform x 10, half width 1 and hw 0.5 give
                                            // x 8.5.
                                            if ((direction == Direction.Right && newPos.x < platPos.x))
                                            {
                                                newPos.x = platPos.x - platScale.x - (boxCollider.size.x * 0.5f);
                                                velocity.x = 0;
                                            }
                                            else if (direction == Direction.Left && newPos.x > platPos.x)
                                            {
                                                newPos.x = platPos.x + platScale.x + (boxCollider.size.x * 0.5f);
                                                velocity.x = 0;
                                            }

                                            transform.position = newPos;
                                        }
                                    }

                                    // The top band holds feet from 0.5 below the platform top up
                                    // to the top itself.
                                    if (transform.position.y >= (platTop - 0.5f))
                                    {
                                        if (transform.position.y <= platTop)
                                        {
                                            if (state == State.Standing)
                                            {
                                                // Facing toward the platform center with no floor
                                                // under the back edge, the pawn is nudged toward the
                                                // center at 3 units per second.
                                                if ((transform.position.x < platPos.x && direction == Direction.Right) || (transform.position.x > platPos.x && direction == Direction.Left))
                                                {
                                                    if (Physics.Raycast(transform.position + new Vector3(-GetDirMult() * boxCollider.size.x * 0.5f, 0.25f, 0), Vector3.down, 0.5f, The.gameLogic.solidLayers) == false)
                                                    {
                                                        transform.position += new Vector3(-Mathf.Sign(transform.position.x - platPos.x) * 3, 0, 0) * Time.fixedDeltaTime;
                                                    }
                                                }


                                                // Facing away from the center with no floor a
                                                // quarter-width behind, the pawn is nudged away from
                                                // the center at 3 units per second, toward the edge
                                                // it faces.
                                                if ((transform.position.x < platPos.x && direction == Direction.Left) || (transform.position.x > platPos.x && direction == Direction.Right))
                                                {
                                                    if (Physics.Raycast(transform.position + new Vector3(-GetDirMult() * boxCollider.size.x * 0.25f, 0.25f, 0), Vector3.down, 0.5f, The.gameLogic.solidLayers) == false)
                                                    {
                                                        transform.position += new Vector3(Mathf.Sign(transform.position.x - platPos.x) * 3, 0, 0) * Time.fixedDeltaTime;
                                                    }
                                                }
                                            }

                                            // A pawn that is not rising is snapped to the top.
                                            // Land is called only when actually falling, so
                                            // resting at zero vertical speed does not land again
                                            // each step, while StepOn runs on every grounded step.
                                            if (velocity.y <= 0)
                                            {
                                                if (velocity.y < 0)
                                                {
                                                    currentPlatform = platform;
                                                    Land();
                                                }

                                                Vector3 newPos = transform.position;
                                                newPos.y = platTop;
                                                transform.position = newPos;
                                                wallBounce = false;
                                                grounded = true;
                                                platform.StepOn(this);
                                            }

                                            // This platform is done; the lower bands are skipped.
                                            continue;
                                        }
                                    }

                                    // Ledge band: feet between 2.5 and 0.5 below the top, shifted
                                    // by the modifier; for example with a top at 10, Generic
                                    // covers 7.5 to 9.5 and Up covers 6.5 to 8.5.
                                    if (transform.position.y > platTop - 2.5f + landHeightMod)
                                    {
                                        if (transform.position.y < platTop - 0.5f + landHeightMod)
                                        {
                                            if (grounded == false && state == State.InAir)
                                            {
                                                if (alive && platform.canLedgeGrab == true && ledgeGrabCooldown <= 0)
                                                {
                                                    if ((transform.position.x < platPos.x && direction == Direction.Right) || (transform.position.x > platPos.x && direction == Direction.Left))
                                                    {
                                                        // The downward ray starts 1.5 units out from the
                                                        // platform center on the pawn's side. A grab happens
                                                        // only when nothing solid lies within 2 units below
                                                        // that point.
                                                        if (transform.position.y > (platTop - 3 + landHeightMod) && !Physics.Raycast(platPos + new Vector3(-GetDirMult() * 1.5f, 0, 0), Vector3.down, 2, The.gameLogic.solidLayers))
                                                        {
                                                            // A falling pawn always grabs. A rising pawn grabs
                                                            // only platforms that have a parentBlock; otherwise
                                                            // its rise is stopped at this height.
                                                            if (velocity.y < 0)
                                                            {
                                                                platform.GrabOnto(this);
                                                                LedgeGrab(platform, platPos);
                                                                // Grabbing ends the platform loop for this step,
                                                                // though blocks, ledges and triggers are still
                                                                // processed.
                                                                break;
                                                            }
                                                            else
                                                            {
                                                                if (platform.parentBlock)
                                                                {
                                                                    platform.GrabOnto(this);
                                                                    LedgeGrab(platform, platPos);
                                                                    break;
                                                                }
                                                                else
                                                                {
                                                                    velocity.y = 0;
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }

                                            continue;
                                        }
                                    }

                                    // Head band: feet between 3 and 2.5 below the top while
                                    // rising, so the head meets the platform's underside and
                                    // upward speed is cancelled, unless a Block occupies the
                                    // platform, in which case the block loop handles it.
                                    if (transform.position.y > platTop - 3 + landHeightMod)
                                    {
                                        if (transform.position.y < platTop - 2.5f + landHeightMod)
                                        {
                                            if (velocity.y > 0)
                                            {
                                                bool blocked = false;
                                                RaycastHit[] aboveHits = Physics.RaycastAll(platPos + new Vector3(0, 1, 0), Vector3.down, 1, The.gameLogic.solidLayers);

                                                if (aboveHits.Length > 0)
                                                    for (int i = 0; i < aboveHits.Length; i++)
                                                    {
                                                        RaycastHit ray = aboveHits[i];
                                                        Block block = ray.collider.GetComponent<Block>();

                                                        if (block)
                                                            blocked = true;
                                                    }

                                                if (!blocked)
                                                {
                                                    // A head hit also counts as stepping on a crumbling
                                                    // platform.
                                                    if (platform is CrumblingPlatform)
                                                    {
                                                        CrumblingPlatform crumble = (CrumblingPlatform)platform;
                                                        crumble.StepOn(this);
                                                    }

                                                    velocity.y = 0;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }


                foreach (Block block in The.gameLogic.blocks)
                {
                    if (block == null || block.gameObject == null || block.boxCollider == null || (block.boxCollider && block.boxCollider.enabled == false))
                        continue;

                    if (!block.gameObject.activeInHierarchy)
                        continue;

                    // Block extents include the transform's local scale. The bottom reaches 2.5
                    // units below the underside, so a pawn whose feet are up to 2.5 units below
                    // the block still counts as overlapping.
                    Vector3 blockPos = block.transform.position;
                    Vector3 blockScale = block.boxCollider.size * 0.5f;
                    blockScale.x *= block.transform.localScale.x;
                    blockScale.y *= block.transform.localScale.y;
                    blockScale.z *= block.transform.localScale.z;

                    float blockTop = blockPos.y + blockScale.y;
                    float blockBottom = blockPos.y - blockScale.y - 2.5f;
                    float blockLeft = blockPos.x - blockScale.x;
                    float blockRight = blockPos.x + blockScale.x;
                    float blockFront = blockPos.z + blockScale.z;
                    float blockBack = blockPos.z - blockScale.z;

                    // Only blocks whose depth range contains the pawn's z are considered.
                    if (transform.position.z > blockBack && transform.position.z < blockFront)
                    {
                        float pawnPosLeft = transform.position.x - hw;
                        float pawnPosRight = transform.position.x + hw;

                        if (pawnPosRight >= blockLeft && pawnPosLeft <= blockRight)
                        {
                            if (transform.position.y <= blockTop)
                            {
                                if (transform.position.y >= blockBottom)
                                {
                                    landed = true;
                                    Vector3 newPos = transform.position;

                                    // Reactions to running or falling into the block are skipped
                                    // while hanging or climbing.
                                    if (state != State.LedgeGrab && !climbingLedge)
                                    {
                                        if ((velocity.x > 2 && direction == Direction.Right && newPos.x < blockPos.x) ||
                                            (velocity.x < -2 && direction == Direction.Left && newPos.x > blockPos.x))
                                        {
                                            if (grounded && state == State.Running && !locked)
                                            {
                                                // Running into a Gate, or into a block with nothing
                                                // solid ahead at 80% height, calls StopRunning,
                                                // otherwise WallStop. In this class both end in
                                                // Standing, but overrides can make them differ.
                                                if (block is Gate || IsSolidInFront(0.8f) == false)
                                                {
                                                    StopRunning();
                                                }
                                                else
                                                {
                                                    WallStop();
                                                }
                                            }

                                            // Falling faster than 5 with the feet more than 3
                                            // units below the block top turns into a wall bounce.
                                            // x velocity is reversed and halved (8 becomes -4),
                                            // and the flag blocks further bounces until a landing
                                            // clears it.
                                            if (!grounded && state == State.InAir && !wallBounce && velocity.y < -5)
                                            {
                                                if (transform.position.y < blockTop - 3)
                                                {
                                                    WallBounce();
                                                    velocity.x *= -0.5f;
                                                }
                                            }
                                        }
                                    }

                                    if (transform.position.y < blockTop)
                                    {
                                        // Feet within 1 unit below the top of a landable block
                                        // snap onto it, and Land is called only when falling.
                                        if ((transform.position.y > blockTop - 1) && block.canLand)
                                        {
                                            if (velocity.y < 0)
                                            {
                                                Land();
                                            }

                                            newPos.y = blockTop;
                                            velocity.y = 0;
                                        }
                                    }

                                    // With the feet in the lowest half unit of the extended bottom
                                    // and the pawn more than 0.1 inside both edges, the pawn is
                                    // pushed down to that line and its vertical speed cleared,
                                    // which acts as a ceiling.
                                    if (transform.position.y < blockBottom + 0.5f && pawnPosRight > blockLeft + 0.1f && pawnPosLeft < blockRight - 0.1f)
                                    {
                                        newPos.y = blockBottom;
                                        velocity.y = 0;
                                    }
                                    else if (newPos.x < blockPos.x && velocity.x > 0)
                                    {
                                        newPos.x = blockPos.x - blockScale.x - hw;
                                        if (grounded && Mathf.Abs(velocity.x) < 0.5f)
                                        {
                                            SwitchState(State.Standing);
                                        }
                                        if (wallBounce == false)
                                            velocity.x = 0;
                                    }

                                    else if (newPos.x > blockPos.x && velocity.x < 0)
                                    {
                                        newPos.x = blockPos.x + blockScale.x + hw;
                                        if (wallBounce == false)
                                            velocity.x = 0;
                                    }

                                    // All corrections for this block are written back at once.
                                    transform.position = newPos;
                                }
                            }
                        }
                    }
                }
            }

            foreach (Ledge ledge in The.gameLogic.ledges)
            {
                if (ledge == null || ledge.gameObject == null)
                    continue;

                if (!ledge.gameObject.activeInHierarchy)
                    continue;

                if (ledgeGrabCooldown > 0)
                    continue;

                // A point 3 units above the feet must be within 1 unit of the ledge, and the pawn
                // must face opposite to the ledge's direction and be falling; the first matching
                // ledge wins.
                if (Vector3.Distance(transform.position + new Vector3(0, 3, 0), ledge.transform.position) < 1)
                {
                    if ((direction == Direction.Right && ledge.direction == Direction.Left) ||
                        (direction == Direction.Left && ledge.direction == Direction.Right))
                    {
                        if (velocity.y < 0)
                        {
                            LedgeGrab(ledge, ledge.transform.position);
                            break;
                        }
                    }
                }
            }

            Trigger oldTrigger = currentTrigger;
            bool foundTrigger = false;
            foreach (Trigger trig in The.gameLogic.triggers)
            {
                if (trig == null || trig.gameObject == null)
                    continue;
                if (!trig.gameObject.activeInHierarchy)
                    continue;

                // Triggers are tested as 2D boxes sized by lossyScale around their position,
                // against the pawn's collider center; the first one containing it wins.
                Vector3 pos = transform.position + boxCollider.center;
                Vector3 trigScale = trig.transform.lossyScale * 0.5f;
                Vector3 trigPos = trig.transform.position;

                bool xIn = pos.x >= (trigPos.x - trigScale.x) && pos.x <= (trigPos.x + trigScale.x);
                bool yIn = pos.y >= (trigPos.y - trigScale.y) && pos.y <= (trigPos.y + trigScale.y);

                if (xIn && yIn)
                {
                    foundTrigger = true;
                    // TriggerCollision runs on every step the pawn stays inside, not only on
                    // entry.
                    TriggerCollision(trig);
                    break;
                }
            }

            if (!foundTrigger)
                currentTrigger = null;

            // LeaveTrigger fires for the previous trigger after the new one, if any, has been
            // entered.
            if (oldTrigger && currentTrigger != oldTrigger)
                LeaveTrigger(oldTrigger);

            if (!grounded)
            {
                // Inside FixedUpdate Time.deltaTime returns the fixed timestep.
                inAirTime += Time.deltaTime;
                if (inAirTime > 0.01f)
                {
                    if (state == State.Standing || state == State.Running || state == State.Sliding)
                    {
                        // StartFalling switches the animator only when descending; the state still
                        // changes to InAir either way.
                        if (velocity.y < 0)
                            StartFalling();
                        SwitchState(State.InAir);
                    }
                }
            }
            else
                inAirTime = 0;

            // Gravity is the project's 2D gravity vector, applied only in the air.
            if (grounded == false && state == State.InAir)
                velocity += Physics2D.gravity * Time.fixedDeltaTime;

            if (ledgeGrabCooldown > 0)
                ledgeGrabCooldown -= Time.fixedDeltaTime;

            // The move uses the velocity left after this step's collision corrections.
            transform.position += new Vector3(velocity.x, velocity.y, 0) * Time.fixedDeltaTime;
        }

        if (Physics.Raycast(transform.position + new Vector3(0, 0.5f, 0), Vector3.down, out groundHit, Mathf.Infinity, The.gameLogic.solidLayers))
        {
            floorPoint = groundHit.point;
        }
        else
        {
            floorPoint = transform.position;
            floorPoint.y -= 500;
        }
    }

    public virtual void LateUpdate()
    {
        if (!Application.isPlaying)
            return;

        // Facing is eased at 10 times deltaTime per frame, so at 60 frames per second about a
        // sixth of the remaining angle closes each frame.
        yawTarget = GetDirectionRotation();
        yaw = Mathf.LerpAngle(yaw, yawTarget, 10 * Time.deltaTime);
        graphics.localRotation = Quaternion.Euler(0, yaw, 0);

        if (shadow)
        {
            Vector3 shadowStart = transform.position;

            if (bones.chest)
                shadowStart = bones.chest.position;

            RaycastHit shadowHit;
            // The shadow ray starts at the chest bone when there is one, so it still follows a
            // body whose bones move away from the root.
            if (graphics.gameObject.activeInHierarchy && Physics.Raycast(shadowStart + new Vector3(0, 0.5f, 0), Vector3.down, out shadowHit, Mathf.Infinity, The.gameLogic.solidLayers))
            {
                // Height above the hit point maps 0 to 4 units onto 0 to 1; for example 2 units
                // gives 0.5 and alpha 0.15, and 4 or more hides the shadow.
                float shadowDistance = Mathf.InverseLerp(0, 4, transform.position.y - shadowHit.point.y);

                if (shadowDistance < 1)
                {
                    shadow.gameObject.SetActive(true);
                    shadow.transform.position = shadowHit.point + new Vector3(0, 0.08f, 0);

                    if (The.world && The.world.palette)
                    {
                        Color shadowC = The.world.palette.backgroundColor;
                        float alpha = Mathf.Lerp(0.3f, 0f, shadowDistance);
                        // Renderer.material returns a per-renderer material instance, so the color
                        // change affects only this shadow.
                        shadow.material.SetColor("_Color", new Color(shadowC.r, shadowC.g, shadowC.b, alpha));
                    }
                }
                else
                    shadow.gameObject.SetActive(false);
            }
            else
                shadow.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Does nothing while locked, kinematic, climbing, rolling or attack-locked.
    /// </summary>
    internal void MoveInDirection(Direction dir)
    {
        if (locked || isKinematic || climbingLedge || roll || attackLocked)
            return;

        float speedMod = 30f;

        if (grounded)
        {
            if (!locked && !isKinematic && !climbingLedge)
            {
                // On the ground, input turns the pawn and starts a run unless something solid is
                // ahead at 80% height.
                SetDirection(dir);

                if (IsSolidInFront(0.8f) == false)
                    SwitchState(State.Running);
            }
        }
        else
        {
            // In the air, facing follows input only for Up jumps or non-manual jumps slower than
            // 2, and never after jumping from a ledge.
            if (jumpType == JumpType.Up || (!manualJump && Mathf.Abs(velocity.x) < 2))
            {
                if (!jumpedFromLedge)
                    SetDirection(dir);
            }

            // Input against the facing damps horizontal speed, but only when the facing was not
            // just switched above.
            if ((direction == Direction.Right && dir == Direction.Left) ||
                (direction == Direction.Left && dir == Direction.Right))
            {
                DampHorizontalMovement();
            }
        }

        if (wallBounce == false && !locked)
            if (state == State.Running || state == State.InAir)
                if (IsSolidInFront(0.5f) == false)
                {
                    // Ground acceleration is 30 units per second squared. In the air it is 5 for
                    // manual Generic or Up jumps not taken from a ledge, and for trampoline jumps,
                    // and 0 otherwise; the condition reads as (type and manual) or trampoline.
                    float xSpeed = speedMod;

                    if (!grounded)
                    {
                        if ((jumpType == JumpType.Generic || jumpType == JumpType.Up) && (manualJump && !jumpedFromLedge) || jumpType == JumpType.Trampoline)
                            xSpeed = 5;
                        else
                            xSpeed = 0;
                    }

                    float mod = 1;

                    switch (dir)
                    {
                        case Direction.Right:
                            {
                                // The speed limit is checked before adding, so velocity can pass
                                // maxSpeed by at most one step's increment.
                                if (velocity.x < maxSpeed)
                                {
                                    if (velocity.x < 0)
                                    {
                                        // Reversing against the current motion accelerates four
                                        // times as hard; for example at vx -3 on the ground with a
                                        // 0.02 step, vx becomes -3 + 30·4·0.02 = -0.6.
                                        mod = 4;
                                    }

                                    velocity.x += xSpeed * mod * Time.fixedDeltaTime;
                                }
                            }
                            break;
                        case Direction.Left:
                            {
                                if (velocity.x > -maxSpeed)
                                {
                                    if (velocity.x > 0)
                                    {
                                        mod = 4;
                                    }

                                    velocity.x -= xSpeed * mod * Time.fixedDeltaTime;
                                }
                            }
                            break;
                        default:
                            break;
                    }
                }
    }

    internal void DampAscension()
    {
        // Cuts upward speed by 5 times the fixed timestep per call during a manual jump; at a 0.02
        // step, 10 becomes 9.
        if (!grounded && velocity.y > 0 && manualJump)
        {
            velocity.y -= velocity.y * 5 * Time.fixedDeltaTime;
        }
    }

    internal void DampHorizontalMovement()
    {
        // Removes 1.5 times the fixed timestep of horizontal speed per call, 3% at a 0.02 step.
        velocity.x -= velocity.x * 1.5f * Time.fixedDeltaTime;
    }

    /// <summary>
    /// The first ray runs forward from height times the collider height, half the width plus 0.1
    /// long, and any Block it hits counts as solid. With testFloor, a second ray drops from just
    /// ahead of the pawn down to 0.1 above the feet, and any Platform it hits counts too; for
    /// example height 0.8 with size.y 4 starts at 3.2 and is 3.1 long.
    /// </summary>
    internal bool IsSolidInFront(float height = 1, bool testFloor = true)
    {
        RaycastHit[] hits;
        float wallSensorHeight = boxCollider.size.y * height;
        hits = Physics.RaycastAll(transform.position + new Vector3(0, wallSensorHeight, 0),
            new Vector3(GetDirMult(), 0, 0), boxCollider.size.x * 0.5f + 0.1f, The.gameLogic.solidLayers);

        for (int i = 0; i < hits.Length; i++)
        {
            RaycastHit ray = hits[i];
            Block block = ray.collider.GetComponent<Block>();

            if (block)
                return true;
        }

        if (testFloor)
        {
            hits = Physics.RaycastAll(
            transform.position + new Vector3((boxCollider.size.x * 0.5f + 0.1f) * GetDirMult(), wallSensorHeight, 0)
            , Vector3.down, wallSensorHeight - 0.1f, The.gameLogic.solidLayers);

            for (int i = 0; i < hits.Length; i++)
            {
                RaycastHit ray = hits[i];
                Platform platform = ray.collider.GetComponent<Platform>();

                if (platform)
                    return true;
            }
        }

        return false;
    }

    public Vector3 GetWorldCenter()
    {
        // Adds the collider center as an offset, without applying the transform's rotation or
        // scale.
        return transform.position + boxCollider.center;
    }

    /// <summary>
    /// Leaves the pawn kinematic when done. Vector3.Lerp clamps t, so the last frame lands exactly
    /// on the target.
    /// </summary>
    internal IEnumerator MoveToLocation(Vector3 targetPos, float duration = 1)
    {
        isKinematic = true;
        Vector3 origPos = transform.position;
        
        float t = 0.0f;
        while (t < 1.0f)
        {
            t += Time.deltaTime / duration;
            transform.position = Vector3.Lerp(origPos, targetPos, t);
            yield return null;
        }
    }

    public virtual void WallStop()
    {
        SwitchState(State.Standing);
    }

    public virtual void WallBounce()
    {
        wallBounce = true;
    }

    /// <summary>
    /// Setting isKinematic stops all FixedUpdate movement, so the pawn hangs in place; Jump's
    /// exception for LedgeGrab works only once isKinematic is cleared again.
    /// </summary>
    public virtual void LedgeGrab(Component targetComponent, Vector3 ledgePos)
    {
        if (state == State.LedgeGrab || alive == false)
            return;

        grabbedObject = targetComponent;
        jumpType = JumpType.None;
        flipJump = false;
        isKinematic = true;

        SwitchState(State.LedgeGrab);
    }

    /// <summary>
    /// After a teleport, the cloth on each present skin is refreshed and the velocity is cleared.
    /// </summary>
    public virtual void SnapToPosition(Vector3 newPos)
    {
        transform.position = newPos;
        velocity = Vector2.zero;

        if (headSkin)
            headSkin.RefreshCloths(-1f);
        if (torsoSkin)
            torsoSkin.RefreshCloths(-1f);
        if (legSkin)
            legSkin.RefreshCloths(-1f);
    }

    /// <summary>
    /// Returns when the same death type is already recorded, or when the pawn is dead and
    /// onlyIfAlive is set. Otherwise a different death type replaces an earlier one.
    /// </summary>
    public virtual void Death(DeathType type, Transform deathTrans, bool onlyIfAlive = false, Pawn killerPawn = null)
    {
        if ((!alive && onlyIfAlive) || deathType == type)
            return;

        bool playedDeathSound = false;

        alive = false;
        deathType = type;
        deathTransform = deathTrans;

        switch (type)
        {
            case DeathType.Generic:
                break;
            case DeathType.Spikes:
                // Spike deaths freeze the pawn where MoveToLocation is sliding it and spawn blood
                // at the spike's transform.
                isKinematic = true;
                velocity = Vector2.zero;
                Audio.PlayClip(The.sounds.pawnSpiked, volume);
                CreateGoreEffect(The.resources.prefabs.spikedBlood, deathTransform.position, deathTransform.rotation);
                break;
            case DeathType.Slicer:
                // Slicer deaths halve the velocity and then swap in a ragdoll at once, pushed
                // slightly upward with a random spin.
                isKinematic = true;
                velocity *= 0.5f;
                Audio.PlayClip(The.sounds.pawnSliced, volume);
                CreateGoreEffect(The.resources.prefabs.simpleBloodSpurt, deathTransform.position, deathTransform.rotation);
                EnableRagdoll(0);

                if (ragdoll)
                    ragdoll.SetForce(velocity * 0.1f + new Vector2(0, 3), Random.insideUnitSphere.normalized * Random.Range(25, 40));
                break;
            case DeathType.Landing:
                break;
            case DeathType.Falling:
                break;
            case DeathType.Fight:
                playedDeathSound = true;
                break;
            default:
                break;
        }

        if (playedDeathSound)
        {
            // The effect fades from damageColor darkened to 75% at full alpha, at particle color
            // index 0, to damageColor at index 1.
            GameEffect hitEffect = Instantiate(The.resources.prefabs.damageEffect, center.position, Quaternion.identity);
            Color fadeC = damageColor * 0.75f;
            fadeC.a = 1;
            hitEffect.SetParticleColor(fadeC, 0);
            hitEffect.SetParticleColor(damageColor, 1);
        }

        if (weaponInstance)
        {
            // With integer arguments Random.Range excludes the upper bound, so the x kick is -5 to
            // 4 and the y kick 5 to 14.
            Vector3 vel = new Vector3(velocity.x + Random.Range(-5, 5), velocity.y + Random.Range(5, 15), Random.Range(-0.5f, 0.5f));
            weaponInstance.DetatchRigidbody(vel, Random.insideUnitSphere.normalized * Random.Range(7, 10));
        }
    }

    public virtual void Revive()
    {
        // Does nothing unless a world with an environment exists.
        if (The.world && The.world.environment)
        {
            gameObject.SetActive(true);
            DisableRagdoll();
            DestroyWeaponInstance();

            // The pawn comes back locked, so movement input is ignored until something clears
            // locked.
            locked = true;
            alive = true;
            manualJump = false;
            jumpType = JumpType.None;

            isKinematic = false;
            deathType = DeathType.None;
            graphics.localPosition = Vector3.zero;
            graphics.localRotation = Quaternion.identity;
            centerHolder.localRotation = Quaternion.identity;

            // Rebind resets the animator. Because SwitchState ignores a switch to the current
            // state, a pawn that died while Standing keeps whatever animator bools it had.
            animator.speed = 1;
            animator.Rebind();
            SwitchState(State.Standing);
        }
    }

    public virtual void EnableRagdoll(float delay = 0)
    {
        // Any pending delayed ragdoll is cancelled first, so only the latest request remains; a
        // delay of zero or less creates the ragdoll immediately.
        if (RagdollDelayCoroutine != null)
            StopCoroutine(RagdollDelayCoroutine);

        if (delay <= 0)
            CreateRagdoll();
        else
            RagdollDelayCoroutine = StartCoroutine(RagdollSequence(delay));
    }

    public virtual void DisableRagdoll()
    {
        if (!ragdoll)
            return;

        if (RagdollDelayCoroutine != null)
            StopCoroutine(RagdollDelayCoroutine);

        // Reactivates the pawn object that CreateRagdoll deactivated.
        Destroy(ragdoll.gameObject);
        gameObject.SetActive(true);
    }

    IEnumerator RagdollSequence(float delay)
    {
        yield return new WaitForSeconds(delay);
        CreateRagdoll();
    }

    void CreateRagdoll()
    {
        // Only one ragdoll exists at a time.
        if (ragdoll)
            return;

        ragdoll = Instantiate(ragdollPrefab, animator.transform.position, animator.transform.rotation);
        ragdoll.Setup(this);
        ragdoll.SetForce(velocity, Random.insideUnitSphere.normalized * Random.Range(10, 15));
        // Deactivating the pawn stops its updates while the ragdoll stands in for it; OnEnable
        // re-registers it when it comes back.
        gameObject.SetActive(false);
    }

    public virtual void CreateGoreEffect(GoreEffect effect, Vector3 pos, Quaternion rot)
    {
        // Gore can be switched off globally, and a missing prefab is ignored.
        if (!Var.goreEnabled)
            return;

        if (!effect)
            return;

        Instantiate(effect, pos, rot);
    }

    public virtual void CreateJumpEffect(Vector3 pos)
    {
        // The particles are aimed along the velocity and then tilted 90 degrees about x.
        Instantiate(The.prefabs.jumpParticles, pos, Quaternion.LookRotation(velocity.normalized) * Quaternion.Euler(90, 0, 0));
    }

    internal void PlayVoiceClip(AudioGroup group)
    {
        if (!voiceSource || !Audio.enabled)
            return;

        // A null group stops the voice; otherwise a clip from the group plays at the pawn's
        // volume.
        if (group == null)
            voiceSource.Stop();
        else
        {
            voiceSource.clip = group.GetClip();
            voiceSource.Play();
            voiceSource.volume = volume;
        }
    }

    public void ForceDefaultSkin()
    {
        // The default skins are applied without their effects.
        ApplyBodySkin(defaultHeadSkin, false);
        ApplyBodySkin(defaultTorsoSkin, false);
        ApplyBodySkin(defaultLegsSkin, false);
    }

    public virtual void SetupSkinElements()
    {
        ForceDefaultSkin();
        // Rebind runs after the skins are parented so the animator picks up their transforms.
        animator.Rebind();
    }

    public virtual void ApplyBodySkin(BodySkin targetElement, bool withEffect)
    {
        // The instance is parented under the animator's transform, keeps the prefab's name without
        // the clone suffix and shares the pawn's capsule colliders.
        BodySkin newSkinElement = Instantiate(targetElement, animator.transform.position, animator.transform.rotation);
        newSkinElement.transform.SetParent(animator.transform);
        newSkinElement.gameObject.name = targetElement.name;
        newSkinElement.capsuleColliders = capsuleColliders;

        // The previous skin of the same type is destroyed and replaced, and its base renderer is
        // handed to the new one. An instance of any other type is created but not stored.
        switch (targetElement.type)
        {
            case SkinElement.Type.Legs:
                if (legSkin)
                    Destroy(legSkin.gameObject);
                legSkin = newSkinElement;
                legSkin.Setup(baseLegsRenderer);
                break;
            case SkinElement.Type.Torso:
                if (torsoSkin)
                    Destroy(torsoSkin.gameObject);
                torsoSkin = newSkinElement;
                torsoSkin.Setup(baseTorsoRenderer);
                break;
            case SkinElement.Type.Head:
                if (headSkin)
                    Destroy(headSkin.gameObject);
                headSkin = newSkinElement;
                headSkin.Setup(baseHeadRenderer);
                break;
            default:
                break;
        }

        if (withEffect)
            newSkinElement.ApplyEffect();
    }

    public virtual void SwitchState(State targetState)
    {
        if (state == targetState)
            return;

        // Running is refused when a wall stands ahead at half height.
        if (targetState == State.Running && IsSolidInFront(0.5f))
            return;

        state = targetState;

        // Standing and Sliding set Grounded true and Running false, Running sets both true, and
        // the air and grab states set both false.
        switch (state)
        {
            case State.None:
                break;
            case State.Standing:
                animator.SetBool("Grounded", true);
                animator.SetBool("Running", false);
                break;
            case State.Running:
                animator.SetBool("Grounded", true);
                animator.SetBool("Running", true);
                break;
            case State.InAir:
                currentPlatform = null;
                animator.SetBool("Grounded", false);
                animator.SetBool("Running", false);
                break;
            case State.Sliding:
                animator.SetBool("Grounded", true);
                animator.SetBool("Running", false);
                break;
            case State.LedgeGrab:
                animator.SetBool("Grounded", false);
                animator.SetBool("Running", false);
                break;
            case State.RopeGrab:
                animator.SetBool("Grounded", false);
                animator.SetBool("Running", false);
                break;
            default:
                break;
        }
    }

    public virtual void StartFalling()
    {
        animator.SetBool("Grounded", false);
    }

    public virtual void Jump(float jumpHeight, JumpType type, bool isManual = false, bool forced = false)
    {
        // Allowed when grounded, when hanging in LedgeGrab, or when forced, and never while locked
        // or kinematic.
        if (locked || isKinematic || (grounded == false && state != State.LedgeGrab && !forced))
            return;

        manualJump = isManual;
        jumpType = type;

        grounded = false;
        roll = false;
        animator.SetBool("Grounded", false);
        // jumpHeight is the starting upward speed, not a height; for example 15 with gravity -9.81
        // peaks after about 1.5 seconds, ignoring any DampAscension calls.
        velocity.y = jumpHeight;
        SwitchState(State.InAir);
    }

    public virtual void Land()
    {
        // When the pawn is already grounded this settles it into Standing, and the grounded check
        // below returns right away, so the landing work runs only once per landing.
        if (The.gameLogic.mode == GameMode.Gameplay)
            SwitchGroundState();

        if (grounded)
            return;

        jumpType = JumpType.None;
        manualJump = false;
        grounded = true;
        velocity.y = 0;

        // Landing ends a wall bounce and removes the bounce's sideways speed.
        if (wallBounce)
        {
            wallBounce = false;
            velocity.x = 0;
        }

        animator.SetBool("Grounded", true);

        if (The.gameLogic.mode == GameMode.Gameplay && state == State.InAir)
            SwitchGroundState();
    }

    public virtual void SwitchGroundState()
    {
        // A rolling pawn keeps its current state.
        if (!grounded || roll)
            return;

        SwitchState(State.Standing);
    }

    public virtual void StopRunning()
    {
        if (!grounded)
            return;

        SwitchState(State.Standing);
    }

    public virtual void SetDirection(Direction targetDirection, bool force = false)
    {
        if (direction == targetDirection && !force)
            return;

        direction = targetDirection;

        // Force snaps yaw at once instead of letting LateUpdate ease it.
        if (force)
            yaw = GetDirectionRotation();
    }

    float GetDirectionRotation()
    {
        switch (direction)
        {
            case Direction.Right:
                return 0;
            case Direction.Left:
                return 180;
            case Direction.In:
                return -89.9f;
            case Direction.Out:
                return 89.9f;
            default:
                return 0;
        }
    }

    public void TurnAround()
    {
        // In and Out are left unchanged.
        switch (direction)
        {
            case Direction.Right:
                SetDirection(Direction.Left);
                break;
            case Direction.Left:
                SetDirection(Direction.Right);
                break;
            default:
                break;
        }
    }

    internal int GetDirMult()
    {
        switch (direction)
        {
            case Direction.Right:
                return 1;
            case Direction.Left:
                return -1;
            default:
                return 1;
        }
    }

    public virtual void TriggerCollision(Trigger trig)
    {
        // Runs every step while inside. Repeated Pitfall calls are absorbed by Death's same-type
        // check.
        currentTrigger = trig;

        switch (trig.type)
        {
            case Trigger.Type.Generic:
                break;
            case Trigger.Type.Pitfall:
                Death(DeathType.Falling, transform);
                break;
            case Trigger.Type.Finish:
                break;
            case Trigger.Type.CameraXLock:
                break;
            default:
                break;
        }
    }

    public virtual void LeaveTrigger(Trigger trig)
    {
    }

    public virtual void OnDestroy()
    {
        if (!Application.isPlaying)
            return;

        // Removes the pawn from the list OnEnable added it to.
        The.gameLogic.pawns.Remove(this);
    }
}
