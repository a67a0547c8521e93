/*
 * A grid block that, when generated, covers its front, side and bottom faces with palette-coloured
 * brick meshes and can slide from an offset spawn point to a randomised resting point once the
 * player gets near. Generate picks the brick row parity, takes the resting point from seedRandom,
 * shifts the block by startOffset, and then builds bricks face by face. Corner bricks go into the
 * world's shared list, so a later block whose corner lands on the same spot merges with it.
 * LateUpdate starts the move, the StartMoveSequence coroutine lerps back to origPos, and Restart
 * puts the block back at its spawn point.
 */
using System.Collections;
using Rennotra.Math;
using Rennotra.Stuff;
using UnityEngine;

[ExecuteInEditMode]
public class Block : TilePiece
{
    [Header ("Block")]
    public BoxCollider boxCollider;
    public MeshRenderer frontFace, leftFace, rightFace, bottomFace;

    //BRICKS
    [Header ("Brick generation, faces")]
    public OddEvenType brickPlacement;
    /// <summary>
    /// Auto works out parity from the block's height position, while Odd and Even force it.
    /// </summary>
    public enum OddEvenType { Auto, Odd, Even }
    public bool generateBricks = true;
    public bool rightSide = true, leftSide = true;
    public bool renderBottom = false;

    //PHYSIX
    [Header ("Physics")]
    public bool canLedgeGrab = true;
    public bool canLand = true;
    /// <summary>
    /// When true, odd row indices get the corner-capped layout; when false, even ones do.
    /// </summary>
    internal bool isEven = false;

    //ANIMATION
    [Header ("Animation")]
    public Animator anim;
    public bool startMove;
    public StartMoveActivationType startMoveActivation;
    public enum StartMoveActivationType { Distance, Manual }
    public Vector3 startOffset;
    public Vector3 maxVariance, minVariance;
    public float movementDuration = 0.75f;
    public AnimationCurve movementCurve = Rennotra.Math.Curves.CreateSmoothCurve();
    /// <summary>
    /// Generate reads this only when startMove is set, and it must be assigned by then.
    /// </summary>
    [HideInInspector] public System.Random seedRandom; //For randomizing the start offset
    internal bool moving;
    /// <summary>
    /// origPos is the resting point the block slides to; origSpawnPos is the displaced start that
    /// Restart returns it to.
    /// </summary>
    Vector3 origPos, origSpawnPos;
    Coroutine moveCoroutine;

    [Header ("Debug")]
    public MeshRenderer editorOnlyRenderer; //Only shown in edit mode, hidden once the game runs

    internal bool graphicsGenerated;

    public virtual void Start()
    {
        // The editor-only renderer is hidden, child platforms are enabled and generated is set
        // only when the world environment exists.
        if (Application.isPlaying && !generated)
        {
            if (editorOnlyRenderer)
            {
                editorOnlyRenderer.enabled = false;
            }
            if (The.world && The.world.environment)
            {
                Platform[] childPlatforms = this.transform.GetComponentsInChildren<Platform>();
                foreach (Platform item in childPlatforms)
                {
                    item.enabled = true;
                }
                generated = true;
            }
        }

    }
    public override void LateUpdate()
    {
        // During play the distance check runs each frame until moving is set; in edit mode nothing
        // happens.
        if (!Application.isPlaying && boxCollider)
        {
        }
        else if (Application.isPlaying && startMove && !moving)
        {
            switch (startMoveActivation)
            {
                case StartMoveActivationType.Distance:
                    // Fires once the player's x passes the block's left edge minus 11.5; e.g. a
                    // block at x 20 with width 4 fires when the player's x is above 6.5.
                    if (The.player.transform.position.x > transform.position.x - (boxCollider.size.x * 0.5f) - 11.5f)
                    {
                        StartMove();
                    }
                    break;
                case StartMoveActivationType.Manual:
                    break;
                default:
                    break;
            }

        }
    }
    /// <summary>
    /// moving stays true after the sequence ends and only Restart clears it, so a block moves once
    /// per run.
    /// </summary>
    public void StartMove()
    {
        if (moving) { return; }
        moving = true;
        if (moveCoroutine != null) { StopCoroutine(moveCoroutine); }
        moveCoroutine = StartCoroutine(StartMoveSequence());
    }
    IEnumerator StartMoveSequence()
    {
        float t = 0f;
        Vector3 startPos = transform.position;
        // If the block already sits at origPos, for example with zero offset and variance, no
        // sound plays and nothing moves.
        if (startPos != origPos)
        {
            //Audio
            GameSound movingSound = null;
            // Sound plays only when the block is right of the camera, and it is parented to the
            // block so it follows it; distances 10 and 30 set its falloff range.
            if (transform.position.x > The.gameCamera.transform.position.x)
            {
                movingSound = Audio.PlayClipAt(The.sounds.movingObject, transform.position + new Vector3(0, boxCollider.size.y * 0.5f, 0), 1, 1, true);
                if (movingSound && movingSound.source)
                {
                    movingSound.source.minDistance = 10;
                    movingSound.source.maxDistance = 30;
                    movingSound.transform.SetParent(transform);
                }
            }


            while (t < 1)
            {
                // t advances by fixed timesteps; with a duration of 0.75 and steps of 0.02 s it
                // passes 1 after 38 steps.
                t += Time.fixedDeltaTime / movementDuration;
                transform.position = Vector3.Lerp(startPos, origPos, movementCurve.Evaluate(t));
                yield return new WaitForFixedUpdate();
            }

            // The moving sound is removed before the stop clip is placed the same way.
            if (movingSound) { Destroy(movingSound.gameObject); }

            if (transform.position.x > The.gameCamera.transform.position.x)
            {
                movingSound = Audio.PlayClipAt(The.sounds.movingObjectStop, transform.position + new Vector3(0, boxCollider.size.y * 0.5f, 0), 1, 1, true);
                if (movingSound && movingSound.source)
                {
                    movingSound.source.minDistance = 10;
                    movingSound.source.maxDistance = 30;
                    movingSound.transform.SetParent(transform);
                }
            }
        }
    }
    public override void Generate()
    {
        base.Generate();

        // graphicsGenerated stops repeated calls from adding bricks or applying the offset twice;
        // the base Generate still runs every time.
        if (!generateBricks || graphicsGenerated)
        {
            return;
        }

        switch (brickPlacement)
        {
            case OddEvenType.Auto:

                // 2x2 blocks are fixed to odd parity instead of taking it from their height.
                if (boxCollider.size.x == 2 && boxCollider.size.y == 2)
                {
                    isEven = false;
                }
                else
                {
                    isEven = IsEven();
                }

                break;
            case OddEvenType.Odd:
                isEven = false;
                break;
            case OddEvenType.Even:
                isEven = true;
                break;
            default:
                break;
        }

        graphicsGenerated = true;

        //OFFSET
        if (startMove)
        {
            // Each axis adds an integer from min(min, max) up to but not including max, with
            // floats truncated; e.g. min.x 0 and max.x 3 give 0, 1 or 2. If min exceeds max, both
            // bounds equal max and that value is returned.
            origPos = transform.position + new Vector3(seedRandom.Next((int)System.Math.Min(minVariance.x, maxVariance.x), (int)maxVariance.x),
                                                       seedRandom.Next((int)(System.Math.Min(minVariance.y, maxVariance.y)), (int)(maxVariance.y)),
                                                       seedRandom.Next((int)(System.Math.Min(minVariance.z, maxVariance.z)), (int)(maxVariance.z)));

            // The block is displaced only after origPos is taken, so it starts away from its rest
            // point and origSpawnPos records that start.
            transform.position += startOffset;
            origSpawnPos = transform.position;
        }

        //FRONT
        if (frontFace)
        {
            SetBlockBackground(frontFace);
            // The front face spans width by height and keeps corners only on the sides that are
            // shown.
            GenerateBricksInRect(frontFace.transform, boxCollider.size, false, leftSide, rightSide);
        }
        //SIDES
        if (leftFace)
        {
            if (leftSide)
            {
                SetBlockBackground(leftFace);
                // Side faces span depth by height; the left face gets corners only on its left
                // edge, the right face only on its right.
                GenerateBricksInRect(leftFace.transform, new Vector2(boxCollider.size.z, boxCollider.size.y), true, true, false);
            }
            else
            {
                leftFace.gameObject.SetActive(false);
            }
        }
        if (rightFace)
        {
            if (rightSide)
            {
                SetBlockBackground(rightFace);
                GenerateBricksInRect(rightFace.transform, new Vector2(boxCollider.size.z, boxCollider.size.y), true, false, true);
            }
            else
            {
                rightFace.gameObject.SetActive(false);
            }
        }

        //BOTTOM
        if (bottomFace)
        {
            if (renderBottom)
            {
                SetBlockBackground(bottomFace);
            }
            else
            {
                bottomFace.gameObject.SetActive(false);

            }

        }
        //Effect
        if (startMove)
        {
            // Particles sit half the block's depth along +z, and their shape scale matches the
            // block's width and height.
            GameEffect effect = Instantiate(The.resources.prefabs.blockMoveParticles, transform.position + new Vector3(0, 0, boxCollider.size.z * 0.5f), Quaternion.identity);
            effect.transform.SetParent(transform);

            var shape = effect.particleSystems[0].shape;
            shape.scale = new Vector3(boxCollider.size.x, boxCollider.size.y);
        }
    }
    public override void LateGenerate()
    {
        // Inactive children are included, so hidden faces are marked static too; moving blocks are
        // also passed to the world's BatchChildren.
        MeshRenderer[] childRenderers = this.transform.GetComponentsInChildren<MeshRenderer>(true);
        foreach (MeshRenderer item in childRenderers)
        {
            item.gameObject.isStatic = true;
        }
        if (startMove)
            The.world.BatchChildren(this.gameObject);
    }
    void SetBlockBackground(MeshRenderer rend)
    {
        // The mesh is always replaced; the material is set only when the world has an environment.
        rend.GetComponent<MeshFilter>().sharedMesh = Environment.GetBlockBackgroundMesh();

        if (The.world.environment)
        {
            rend.material = Environment.GetPaletteMaterial();
        }
    }
    void GenerateBricksInRect(Transform holder, Vector2 rectSize, bool isSide, bool leftCorners, bool rightCorners)
    {
        float halfWidth = rectSize.x * 0.5f;
        float halfHeight = rectSize.y * 0.5f;
        // Rows come to 0.75 per unit of height, so height 4 runs i = 0 to 2 (three rows); blocks 2
        // high or less get exactly one row.
        float amountVertical = rectSize.y * 0.75f;

        bool small = (boxCollider.size.y <= 2f);
        if (small) { amountVertical = 1; }

        for (int i = 0; i < amountVertical; i++)
        {
            float rectX = -halfWidth;
            float prefabXOffset = 0;
            float prefabZOffset = 0;
            float rectYOffset = 0;
            BrickType type = BrickType.Whole;

            // Corner rows start one unit in and use big corners, or a TwoCorner brick when the
            // face is 2 wide; the other rows use small corners and run one extra step, since
            // rectYOffset widens the loop bound by 2.
            if ((isEven && Math.IsOdd(i)) || (!isEven && !Math.IsOdd(i)) || small)
            {
                rectYOffset = 0;
                prefabXOffset = 1;

                if (rectSize.x <= 2)
                {
                    type = BrickType.TwoCorner;
                }
                else
                {
                    type = BrickType.BigCorner;
                }
            }
            else
            {
                prefabXOffset = 0;
                rectYOffset = 2f; //2 converted to grid movement
                type = BrickType.SmallCorner;
            }

            //This is actually a good division, 1.33333 * 3 per 4 height - corner pieces

            while (rectX < halfWidth + rectYOffset)
            {
                prefabZOffset = 0;
                Vector3 prefabScale = Vector3.one;

                // Row centres step down by 1.33333 from 0.666665 below the top; e.g. height 4
                // gives rows at about 1.33, 0 and -1.33.
                float prefabYOffset = halfHeight - 0.666665f - (i * 1.33333f);
                if (small)
                {
                    // A single-row block gets one brick stretched to 1.55 height and set just
                    // below centre.
                    prefabYOffset = -0.1f;
                    prefabScale.y = 1.55f;
                }

                Vector3 prefabOffset = new Vector3(prefabXOffset + rectX, prefabYOffset, 0.05f);
                // Bricks are mirrored at random on x, except that left corners force +1 and right
                // corners -1.
                float dirMult = Rand.MinusOrPlusOne();

                BrickType brickType = BrickType.Whole;

                switch (type)
                {
                    case BrickType.SmallCorner:

                        // In small-corner rows the first brick is the left corner and the one at
                        // or past the right edge is the right corner; a side that is turned off
                        // gives None, which skips the brick.
                        if (rectX <= -halfWidth)
                        {
                            dirMult = 1;
                            if (leftCorners) { brickType = BrickType.SmallCorner; } else { brickType = BrickType.None; }
                        }
                        if (rectX >= halfWidth)
                        {
                            dirMult = -1;
                            if (rightCorners) { brickType = BrickType.SmallCorner; } else { brickType = BrickType.None; }

                        }
                        break;

                    case BrickType.BigCorner:

                        // prefabZOffset is used here as an x nudge, -1 on the left and +1 on the
                        // right, and is added after the overlap check.
                        if (prefabXOffset + rectX <= -halfWidth + 1)
                        {
                            if (leftCorners)
                            {
                                dirMult = 1;
                                prefabZOffset = -1f;
                                brickType = BrickType.BigCorner;
                            }
                            else
                            {
                                brickType = BrickType.None;
                            }
                        }
                        if (prefabXOffset + rectX >= halfWidth - 1)
                        {
                            if (rightCorners)
                            {
                                dirMult = -1;
                                prefabZOffset = 1f;
                                brickType = BrickType.BigCorner;
                            }
                            else
                            {
                                brickType = BrickType.None;
                            }
                        }
                        break;

                    case BrickType.TwoCorner:
                        // A 2-wide face gets one TwoCorner brick only when both sides are shown,
                        // and a plain whole brick otherwise.
                        if (leftCorners && rightCorners)
                        {
                            prefabZOffset = 0;
                            brickType = BrickType.TwoCorner;
                        }
                        else
                        {
                            brickType = BrickType.Whole;
                        }
                        break;
                }

                if (brickType != BrickType.None)
                {
                    if (type != BrickType.TwoCorner)
                    {
                        // If a registered corner from any block already sits at this world
                        // position, the two merge: an existing big corner becomes whole and shifts
                        // one unit toward its parent's local x origin, a small one is destroyed,
                        // and the new brick is made whole with no nudge.
                        Vector3 checkOffset = prefabOffset + new Vector3(prefabZOffset, 0, 0);

                        foreach (var corner in The.world.generatedCornerBricks)
                        {
                            // Null entries in the shared list are skipped.
                            if (corner == null) continue;

                            if (corner.transform.position == holder.position + (holder.rotation * checkOffset))
                            {
                                if (corner.type == BrickType.BigCorner)
                                {
                                    corner.SwitchType(BrickType.Whole);
                                    float dir = Mathf.Sign(corner.transform.localPosition.x);
                                    corner.transform.localPosition += new Vector3(-1 * dir, 0);
                                }
                                else 
                                {
                                    Destroy(corner.transform.gameObject);
                                }

                                brickType = BrickType.Whole;
                                prefabZOffset = 0;
                                break;
                            }
                        }

                        prefabOffset.x += prefabZOffset;
                    }

                    GenerateBrick(brickType, holder, prefabOffset, prefabScale, dirMult);
                }

                // Bricks are laid every 2 units across the face.
                rectX += 2;
            }
        }

    }

    /// <summary>
    /// Creates a static brick under the face's parent, placed in the face's rotated frame, with
    /// dirMult mirroring its x scale; big and small corners are recorded in the world's
    /// generatedCornerBricks for later merge checks.
    /// </summary>
    void GenerateBrick(BrickType brickType, Transform holder, Vector3 pos, Vector3 brickScale, float dirMult)
    {
        if (brickType == BrickType.None)
            return;

        GameObject piece = new GameObject(brickType + "Brick");
        piece.isStatic = true;

        MeshFilter mFilter = piece.AddComponent<MeshFilter>();
        MeshRenderer mRenderer = piece.AddComponent<MeshRenderer>();

        brickScale.x *= dirMult;

        mFilter.sharedMesh = Environment.GetBrickMesh(brickType);
        mRenderer.material = Environment.GetPaletteMaterial();
        piece.transform.SetParent(holder.parent);
        piece.transform.position = holder.position + (holder.rotation * pos);
        piece.transform.rotation = holder.rotation;
        piece.transform.localScale = brickScale;

        if (brickType == BrickType.BigCorner || brickType == BrickType.SmallCorner)
        {
            Brick brick = new Brick(piece.transform, mFilter, brickType);
            The.world.generatedCornerBricks.Add(brick);
        }
    }

    bool IsEven()
    {
        // Parity of the 4-unit band that holds the top edge: a top at y 6 gives floor(1.5) = 1,
        // which is odd; a top at 9 gives 2, which is even.
        return Math.IsEven(Mathf.FloorToInt((transform.position.y + boxCollider.size.y * 0.5f) / 4f));
    }
    public override void Reset()
    {
        base.Reset();
        // Also fetches the collider and animator from this object.
        boxCollider = GetComponent<BoxCollider>();
        anim = GetComponent<Animator>();
    }
    public override void Restart()
    {
        // Only moving blocks rewind: the coroutine stops, moving is cleared so LateUpdate can
        // trigger again, and the position returns to the offset spawn.
        if (The.world && The.world.environment && startMove)
        {
            if (moveCoroutine != null) { StopCoroutine(moveCoroutine); }
            moving = false;
            transform.position = origSpawnPos;
        }

    }
    /// <summary>
    /// Shows the offset start as a blue cube joined by a white line, and the min and max variance
    /// as yellow slabs at the top of the block.
    /// </summary>
    void OnDrawGizmos()
    {
        if (startMove)
        {
            Gizmos.color = Color.blue;
            Gizmos.DrawCube(transform.position + startOffset, boxCollider.size);

            Gizmos.color = Color.white;
            Gizmos.DrawLine(transform.position, transform.position + startOffset);

            Gizmos.color = Color.yellow;
            Gizmos.DrawCube(transform.position + minVariance + new Vector3(0, boxCollider.size.y / 2, 0), new Vector3(boxCollider.size.x, 0.25f, boxCollider.size.z));
            Gizmos.DrawCube(transform.position + maxVariance + new Vector3(0, boxCollider.size.y / 2, 0), new Vector3(boxCollider.size.x, 0.25f, boxCollider.size.z));
        }
    }
}
