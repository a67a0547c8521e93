/*
 * A ledge piece that, once play has started and the game logic and world environment exist,
 * replaces its mesh with a random one from the environment's ledge meshes, and in edit mode
 * mirrors itself horizontally to match its direction.
 */
using UnityEngine;

public class Ledge : TilePiece
{
    public enum Type { Platform, JumpUp, JumpAway }
    public Pawn.Direction direction;

    public BoxCollider boxCollider;
    public Type type = Type.JumpAway;

    private void Start()
    {
        if (UnityEngine.Application.isPlaying && The.gameLogic && The.world && The.world.environment)
        {
            meshFilter.sharedMesh = The.world.environment.ledges[UnityEngine.Random.Range(0, The.world.environment.ledges.Length)];

        }
    }
    public override void LateUpdate()
    {
        base.LateUpdate();

        if (!Application.isPlaying)
        {
            switch (direction)
            {
                // Right is the mirrored case with X scale -1; Left restores scale 1, and any other
                // direction leaves the scale as it is.
                case Pawn.Direction.Right:
                    this.transform.localScale = new Vector3(-1, 1, 1); break;
                case Pawn.Direction.Left:
                    this.transform.localScale = new Vector3(1, 1, 1); break;
                default:
                    break;
            }
        }
    }
}
