/*
 * Base for grid pieces that also runs in edit mode, giving subclasses empty virtual hooks
 * (LateUpdate, Generate, LateGenerate, Restart) and finding the child renderer to apply the
 * environment palette material. Setup applies the palette only when useEnvironmentPalette is set,
 * while Reset always tries to.
 */
using UnityEngine;

[ExecuteInEditMode]
public class TilePiece : MonoBehaviour
{
    public MeshRenderer meshRend;
    public MeshFilter meshFilter;
    internal bool generated;
    public bool occludeable = true;
    public bool snapToGrid = true;
    public bool useEnvironmentPalette = true;
    internal Vector3 snapOffset = Vector3.zero;


    public virtual void LateUpdate()
    {

    }
    public virtual void Setup()
    {
        this.meshRend = GetComponentInChildren<MeshRenderer>();

        if (useEnvironmentPalette)
        {
            Material matPalette = Environment.GetPaletteMaterial();
            // The renderer keeps its current material when no palette material is returned.
            if (matPalette) { this.meshRend.material = matPalette; }
        }
    }

    public virtual void Generate()
    {

    }
    public virtual void LateGenerate()
    {

    }
    public virtual void Restart()
    {

    }

    public virtual void Reset()
    {
        this.meshRend = GetComponentInChildren<MeshRenderer>();
        this.meshFilter = GetComponentInChildren<MeshFilter>();

        Material paletteMaterial = Environment.GetPaletteMaterial();
        if (paletteMaterial) { this.meshRend.material = paletteMaterial; }
    }
}
