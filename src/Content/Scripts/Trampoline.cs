/*
 * A platform that launches a pawn when Use is called: it moves the pawn relative to the trigger
 * box according to the platform's direction, sets its speed and facing, then calls the pawn's jump
 * with the trampoline type. A half-second cooldown, counted down in LateUpdate only during play,
 * blocks repeated bounces; in edit mode LateUpdate just runs the base.
 */
using UnityEngine;

public class Trampoline : Platform
{
    [Header ("Trampoline")]
    public BoxCollider trigger;
    public MeshFilter baseFilter, platformFilter;

    public bool allowFlip = false;

    private float useCooldown;

    public override void Awake()
    {
        base.Awake();

    }

    public override void SetupGraphics()
    {
        baseFilter.sharedMesh = The.world.environment.trampolineBase;
    }
    public override void LateUpdate()
    {
        if (!Application.isPlaying) { base.LateUpdate(); return; }
        else if (useCooldown > 0) { useCooldown -= Time.deltaTime; }
    }

    public void Use(Pawn user)
    {
        // Calls within 0.5 s of the previous bounce are ignored.
        if (useCooldown > 0) { return; }
        const float defaultJumpMag = 20;

        float jumpMag = defaultJumpMag;
        useCooldown = 0.5f;
        anim.SetTrigger("Bounce");
        Audio.PlayClip(The.sounds.trampoline, 1);

        Vector3 pos = user.transform.position;
        Vector3 boxHalf = trigger.size * 0.5f;
        Vector3 triggerPos = trigger.transform.position;

        switch (direction)
        {
            case Direction.Up:
                // Puts the pawn's origin on the trigger's top face, using trigger.size without the
                // transform's scale.
                pos.y = triggerPos.y + boxHalf.y;

                jumpMag = defaultJumpMag;
                break;

            case Direction.Down:
                // Puts the pawn one collider height below the trigger's bottom face, with no jump
                // and a downward speed of 10.
                pos.y = triggerPos.y - boxHalf.y - user.boxCollider.size.y; // only pop down

                jumpMag = 0;
                user.velocity.y = -10;
                break;

            // Left and right keep the pawn's position, add a horizontal speed of 10 that way, and
            // turn the pawn to face it.
            case Direction.Left:
                jumpMag = defaultJumpMag;
                user.velocity.x = -10;
                user.SetDirection(Pawn.Direction.Left, false);
                break;

            case Direction.Right:
                jumpMag = defaultJumpMag;
                user.velocity.x = 10;
                user.SetDirection(Pawn.Direction.Right, false);
                break;

            default:
                break;
        }

        user.transform.position = pos;
        // Only Down sets jumpMag to 0, so every other direction, default included, jumps with 20.
        if (jumpMag > 0)
        {
            user.Jump(jumpMag, Pawn.JumpType.Trampoline, false, true);

            // The effect spawns a quarter of the pawn's collider height above its new position.
            user.CreateJumpEffect(user.transform.position + new Vector3(0f, user.boxCollider.size.y * 0.25f));

            if (allowFlip)
            {
                user.flipJump = true;
            }
        }
    }
}
