/*
 * A Block that also holds a MeshCollider reference.
 */
using UnityEngine;

public class Slope : Block
{
    [Header ("Slope")]
    public MeshCollider meshCollider;
}
