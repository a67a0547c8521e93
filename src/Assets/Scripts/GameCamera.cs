/*
 * Moves a Unity camera to follow the player, with an offset and tilt chosen by game mode, and
 * blends it toward a locked target (a trigger or the finish door) using a 0–1 weight. FixedUpdate
 * finds the world x of the screen's left and right edges, updates the follow point and offset, and
 * then places the camera `distance` behind `finalTarget` along its rotation. Update only sets
 * field of view and lens shift. SetTargetTrigger and SwitchType change `type`, and SwitchTarget
 * starts a coroutine that animates `targetSwitchT`, which FixedUpdate reads to blend position and
 * distance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Rennotra.Utils;
using Rennotra.Math;

public class GameCamera : MonoBehaviour {
    public Vector3 mainMenuOffset = new Vector3(3.5f, 3.8f, 0f);
    public Vector3 normalOffset = new Vector3(6f, 4f, 0f);
    public Vector3 normalCatsOffset = new Vector3(1f, 2f, 0f);
    public Vector3 gameWinOffset = new Vector3(0f, 3f, 0f);
    public Vector3 shopOffset = new Vector3(0f, -3f, 0f);

    public float defaultDistance = 30f;
    public AnimationCurve targetSwitchCurve = Curves.CreateSmoothCurve();
    public AnimationCurve smoothSwitchCurve = Curves.CreateSmoothCurve();

    public float portraitFov = 50f;
    public float wideFov = 30f;

    /// <summary>
    /// Selects how UpdateLockedPosition builds the locked point. SwitchType ignores a request when
    /// the type already matches or the mode is not Gameplay.
    /// </summary>
    public Type type;

    private Vector3 offset;
    /// <summary>
    /// Reassigned in FixedUpdate for each mode (7, 3 or 0.5); it also sets how fast the rotation
    /// lerps.
    /// </summary>
    private float offsetSpeed = 3f; // camera movement lerp
    private float distance = 30f;

    /// <summary>
    /// Running lead along x. It resets to 0 when the player turns, grows while running fast, and
    /// takes its sign from GetDirMult.
    /// </summary>
    private float runXOffset;

    /// <summary>
    /// Point the camera looks at; the camera sits `distance` behind it along its own forward axis.
    /// </summary>
    internal Vector3 finalTarget;
    internal Vector3 targetPosition;
    internal Vector3 playerPosition;
    internal Vector3 lockedTargetPosition;

    /// <summary>
    /// 0 means follow the player and 1 means the locked target; only the switch coroutine animates
    /// it.
    /// </summary>
    internal float targetSwitchT;
    private float lockedDistance = 30f;

    /// <summary>
    /// True while the switch coroutine runs; SetTargetTrigger reads it to decide whether to seed
    /// the locked position.
    /// </summary>
    private bool switchingTarget;

    private Quaternion rotationTarget;

    internal Camera cam;

    private Trigger targetTrigger;
    private Pawn.Direction previousPlayerDirection;
    private Coroutine targetSwitchCoroutine;

    /// <summary>
    /// World x where the screen's left and right edges, at mid-height, meet the z = 0 plane. They
    /// are refreshed only in FixedUpdate.
    /// </summary>
    internal float worldLeftSide;
    internal float worldRightSide;

    private Plane rayPlane;

    public enum Type {
        Normal = 0,
        XLock,
        NormalCentered,
        LevelCompleteCutscene
    }

    private void Awake() {
        The.gameCamera = this;

        cam = GetComponent<Camera>();
        rayPlane = new Plane(Vector3.back, Vector3.zero);
    }
    /// <summary>
    /// Snaps only when a player exists, because SnapToTarget reads the player's transform.
    /// </summary>
    private void Start() {
        if (The.player) {
            SnapToTarget();
            previousPlayerDirection = The.player.direction;
        }
    }
    private void Update() {
        Vector2 newLensShift = Vector2.zero;
        float aspectRatio = (float)Screen.width / Screen.height;
        const float portrait = 6f / 13f;
        const float landscape = 4f / 3f;

        // InverseLerp clamps t, so screens wider than 4:3 keep wideFov and screens taller than
        // 6:13 keep portraitFov. Example: 9:16 gives t ≈ (0.5625−1.333)/(0.4615−1.333) ≈ 0.88, so
        // FOV ≈ 30 + 20·0.88 ≈ 47.7.
        float t = Mathf.InverseLerp(landscape, portrait, aspectRatio);

        cam.fieldOfView = Mathf.Lerp(wideFov, portraitFov, t);

        if (Var.controlsMode == ControlsMode.Boy && !The.gameUI.shopOpen) {
            newLensShift = new Vector2(0, -0.2f);
        }

        // Eases toward the goal at about 5 per second instead of jumping.
        cam.lensShift = Vector2.Lerp(cam.lensShift, newLensShift, 5f * Time.deltaTime);
    }

    private void FixedUpdate() {
        Vector3 camPosOnGround = transform.position;
        camPosOnGround.z = 0;

        float dist = 0f;
        rayPlane.SetNormalAndPosition(Vector3.back, camPosOnGround);
        
        Ray camLeftSide = Camera.main.ScreenPointToRay(new Vector3(0f, Screen.height * 0.5f, 0f));

        // If the ray misses the plane, the previous edge value is kept.
        if (rayPlane.Raycast(camLeftSide, out dist)) {
            worldLeftSide = camLeftSide.GetPoint(dist).x;
        }

        Ray camRightSide = Camera.main.ScreenPointToRay(new Vector3(Screen.width, Screen.height * 0.5f, 0f));

        if (rayPlane.Raycast(camRightSide, out dist)) {
            worldRightSide = camRightSide.GetPoint(dist).x;
        }

        if (The.player) {
            // Vertical follow rate. A dead player keeps the last playerPosition and uses 5. While
            // alive the rate is 2 + |vy + 2|·0.1, so vy = −12 gives 3 and vy = −2 gives 2, and
            // faster falls are caught up sooner.
            float offsetInterp = 5f;

            if (The.player.alive) {
                playerPosition = The.player.transform.position;
                offsetInterp = 2f + Mathf.Abs(The.player.velocity.y + 2f) * 0.1f;
            }
            if (The.gameLogic.mode == GameMode.MainMenu) {
                targetPosition = playerPosition;
            }
            else {
                // During the cutscene targetPosition is frozen, so only the locked target moves
                // the camera.
                if (type != Type.LevelCompleteCutscene) {
                    targetPosition.x = playerPosition.x;
                    targetPosition.y = Mathf.Lerp(targetPosition.y, playerPosition.y, offsetInterp * Time.fixedDeltaTime);
                }

                UpdateLockedPosition(true);
            }

            Vector3 desiredOffset = normalOffset;

            switch (The.gameLogic.mode) {
                case GameMode.None:
                    break;
                case GameMode.MainMenu:

                    if (The.gameUI.shopOpen) {
                        rotationTarget = Quaternion.Euler(21, 0, 0);
                        desiredOffset = shopOffset;
                    }
                    else {
                        rotationTarget = Quaternion.Euler(10, 0, 0);
                        desiredOffset = mainMenuOffset;
                    }

                    offsetSpeed = 7f;
                    break;
                case GameMode.Gameplay:
                    if (Var.controlsMode == ControlsMode.Touch) {
                        desiredOffset = normalOffset;
                    }
                    else {
                        // Turning around drops the lead, so the offset rebuilds on the new side.
                        if (previousPlayerDirection != The.player.direction) {
                            runXOffset = 0f;
                        }

                        float xVel = Mathf.Abs(The.player.velocity.x);

                        // The check runs before the add, so the lead can overshoot by one step.
                        // With xVel 8 and a 0.02 s step it grows 0.16 per step, reaching 1.12 when
                        // the cap is 1.
                        if (xVel > 4f && runXOffset < normalCatsOffset.x) {
                            runXOffset += xVel * Time.fixedDeltaTime;
                        }

                        desiredOffset = normalCatsOffset;
                        desiredOffset.x = runXOffset * The.player.GetDirMult();
                        previousPlayerDirection = The.player.direction;
                    }

                    // Centers the camera horizontally while the player revives.
                    if (The.player.reviving) {
                        desiredOffset.x = 0f;
                    }

                    rotationTarget = Quaternion.Euler(10, 0, 0);
                    offsetSpeed = 3f;
                    break;
                case GameMode.GameOver:
                    rotationTarget = Quaternion.Euler(10, 0, 0);

                    switch (The.gameLogic.gameOverType) {
                        case GameOverType.None:
                            desiredOffset = normalOffset;
                            offsetSpeed = 3f;
                            break;
                        case GameOverType.Death:
                            if (Var.controlsMode == ControlsMode.Touch) {
                                desiredOffset = normalOffset;
                            }
                            else {
                                desiredOffset = normalCatsOffset;
                                desiredOffset.x = 0f;
                            }
                            offsetSpeed = 3f;
                            break;
                        case GameOverType.Win:
                            desiredOffset = gameWinOffset;
                            offsetSpeed = 0.5f;
                            break;
                        default:
                            break;
                    }
                    break;
                default:
                    break;
            }


            offset = Vector3.Lerp(offset, desiredOffset, offsetSpeed * Time.fixedDeltaTime);

            // Blends the follow point and the locked point. For example, targetSwitchT 0.5 puts
            // finalTarget halfway between them.
            finalTarget = Vector3.Lerp(targetPosition + offset, lockedTargetPosition, targetSwitchT);

            // In XLock this moves from 30 to 27 as the blend reaches 1.
            distance = Mathf.Lerp(defaultDistance, lockedDistance, targetSwitchT);
        }

        // Runs even without a player, easing toward the last rotationTarget.
        transform.rotation = Quaternion.Lerp(transform.rotation, rotationTarget, offsetSpeed * Time.fixedDeltaTime);

        // Rotating (0, 0, −distance) backs the camera off along its view direction, so a 10° pitch
        // places it above and behind the target.
        transform.position = finalTarget + transform.rotation * new Vector3(0, 0, -distance);
    }

    /// <summary>
    /// Recomputes lockedTargetPosition for XLock and the cutscene. In XLock, x follows the trigger
    /// plus 10% of the player's distance from it: a trigger at 50 and the player at 60 give 51,
    /// plus cameraOffset, with y 2 above the follow point. smoothTrans lerps at 5 per second, and
    /// false snaps.
    /// </summary>
    void UpdateLockedPosition(bool smoothTrans) {
        switch (type) {
            case Type.Normal:
                break;
            case Type.XLock:
                if (targetTrigger) {
                    float xDiff = playerPosition.x - targetTrigger.transform.position.x;

                    Vector3 newLockedPos = new Vector3(
                        targetTrigger.transform.position.x + xDiff * 0.1f,
                        targetPosition.y + 2,
                        0f
                        ) + targetTrigger.cameraOffset;

                    if (smoothTrans) {
                        lockedTargetPosition = Vector3.Lerp(lockedTargetPosition, newLockedPos, 5f * Time.fixedDeltaTime);
                    }
                    else {
                        lockedTargetPosition = newLockedPos;
                    }
                    lockedDistance = 27f;
                }
                break;
            case Type.NormalCentered:
                break;
            case Type.LevelCompleteCutscene:
                // Without a finish door, the locked point and distance stay as they were.
                if (The.finishDoor) {
                    Vector3 newTargetPos = The.finishDoor.cameraTarget.position;

                    if (smoothTrans) {
                        lockedTargetPosition = Vector3.Lerp(lockedTargetPosition, newTargetPos, 5f * Time.fixedDeltaTime);
                    }
                    else {
                        lockedTargetPosition = newTargetPos;
                    }
                    lockedDistance = 15f;
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// If there was no earlier trigger and no blend is running, the locked point starts at the
    /// trigger, so the blend does not begin from a stale position. The trigger is stored even when
    /// SwitchType then returns early.
    /// </summary>
    public void SetTargetTrigger(Trigger newTrig) {
        Trigger oldTrig = targetTrigger;
        targetTrigger = newTrig;

        if (!switchingTarget && oldTrig == null) {
            lockedTargetPosition = newTrig.transform.position;
        }

        SwitchType(Type.XLock);
    }

    /// <summary>
    /// Sets offset, follow point, rotation and finalTarget at once. transform.position follows on
    /// the next FixedUpdate.
    /// </summary>
    public void SnapToTarget() {
        switch (The.gameLogic.mode) {
            case GameMode.None:
                break;
            case GameMode.MainMenu:
                offset = mainMenuOffset;
                break;
            case GameMode.Gameplay:
                offset = normalOffset;
                break;
            case GameMode.GameOver:
                offset = normalOffset;
                break;
            default:
                break;
        }

        playerPosition = The.player.transform.position;
        targetPosition = playerPosition;

        transform.rotation = Quaternion.Euler(10, 0, 0);
        finalTarget = targetPosition + offset;
    }

    /// <summary>
    /// Normal and NormalCentered blend back to 0 over 1.2 s and drop the trigger. XLock blends to 1
    /// over 1.4 s. The cutscene always blends, using smoothSwitchCurve, and seeds the locked point
    /// from the finish door. With interpolate false, targetSwitchT keeps its value.
    /// </summary>
    public void SwitchType(Type targetType, bool interpolate = true) {
        if (targetType == type || The.gameLogic.mode != GameMode.Gameplay) {
            return;
        }

        type = targetType;

        switch (type) {
            case Type.Normal:
                if (interpolate) {
                    SwitchTarget(0f, 1.2f, targetSwitchCurve);
                }
                targetTrigger = null;
                break;
            case Type.XLock:
                if (interpolate) {
                    SwitchTarget(1f, 1.4f, targetSwitchCurve);
                }
                break;
            case Type.NormalCentered:
                if (interpolate) {
                    SwitchTarget(0f, 1.2f, targetSwitchCurve);
                }
                targetTrigger = null;
                break;
            case Type.LevelCompleteCutscene:
                SwitchTarget(1f, 1.2f, smoothSwitchCurve);
                lockedTargetPosition = The.finishDoor.cameraTarget.position;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Stops any running blend so two coroutines never write targetSwitchT. The new blend starts
    /// from the current value.
    /// </summary>
    void SwitchTarget(float target, float duration, AnimationCurve curve) {
        if (targetSwitchCoroutine != null) {
            StopCoroutine(targetSwitchCoroutine);
        }

        targetSwitchCoroutine = StartCoroutine(SwitchTargetCoroutine(target, duration, curve));
    }

    /// <summary>
    /// Each physics step advances t by fixedDeltaTime/duration; 1.2 s at 0.02 s takes 60 steps.
    /// Mathf.Lerp clamps the curve's output to the range between origT and target.
    /// </summary>
    IEnumerator SwitchTargetCoroutine(float target, float duration, AnimationCurve curve) {
        switchingTarget = true;

        float t = 0;
        float origT = targetSwitchT;

        while (t < 1f) {
            t += Time.fixedDeltaTime / duration;

            targetSwitchT = Mathf.Lerp(origT, target, curve.Evaluate(t));

            yield return new WaitForFixedUpdate();
        }

        switchingTarget = false;
    }

    public bool IsInCameraView(float xPos) {
        // Strict comparisons, so a point exactly on an edge counts as out of view.
        return xPos > worldLeftSide && xPos < worldRightSide;
    }

    void OnDrawGizmos() {
        // Markers show the edge values computed in FixedUpdate, which exist only in play mode.
        if (Application.isPlaying) {
            Gizmos.color = Color.yellow;

            Gizmos.DrawCube(new Vector3(worldLeftSide, 0, 0), new Vector3(1, 5, 1));
            Gizmos.DrawCube(new Vector3(worldRightSide, 0, 0), new Vector3(1, 5, 1));
        }
    }
}
