/*
 * A block that stops movement while closed and turns its collider off when open. With instant set,
 * Open and Close jump the animator straight to the final state; otherwise they trigger the
 * animation, and opening turns off the collider only after 0.5 s if the gate is still open. The
 * starting open value is saved once and applied again on Restart.
 */
using System.Collections;
using Rennotra.Math;
using UnityEngine;

public class Gate : Block
{
    [Header ("Gate")]
    public bool open = false;
    public GameEffect openEffect, closeEffect;

    [Header ("Graphics")]
    public MeshFilter gateMeshFilter;

    bool origOpenState;
    void Awake()
    {
        if (!generated)
        {
            origOpenState = open;
            Refresh();
            generated = true;
        }
    }
    void OnEnable()
    {
        Refresh();
    }
    void Refresh()
    {
        if (!Application.isPlaying) { return; }
        if (open) { Open(true); } else { Close(true); }
        // The effect objects act as templates: they stay inactive and SpawnEffect copies them.
        openEffect.gameObject.SetActive(false);
        closeEffect.gameObject.SetActive(false);

    }
    public override void Generate()
    {
        // Overrides Block.Generate completely, so gates get no bricks, offset or move effect.
        gateMeshFilter.sharedMesh = The.world.environment.gateBarsMesh;
    }

    public void Open(bool instant = false)
    {
        // instant skips the already-open check, so Refresh and Restart can force the state.
        if (open && !instant) { return; }
        open = true;
        if (instant)
        {
            anim.Play("Opened", 0);
            boxCollider.enabled = false;
        }
        else
        {
            anim.SetTrigger("Open");
            StartCoroutine(OpeningSequence());
        }
    }
    IEnumerator OpeningSequence()
    {
        yield return new WaitForSeconds(0.5f);
        // Closing during the delay leaves the collider enabled.
        if (open) { boxCollider.enabled = false; }
    }
    public void Close(bool instant = false)
    {
        if (!open && !instant) { return; }
        open = false;
        if (instant)
        {
            anim.Play("Closed", 0);
        }
        else
        {
            anim.SetTrigger("Close");
        }
        boxCollider.enabled = true;
    }
    public void OpeningTickEffect()
    {
        Audio.PlayClip(The.sounds.gateOpenClick, 1);
        SpawnEffect(openEffect);
    }
    public void ShutEffect()
    {
        Audio.PlayClip(The.sounds.gateCloseFast, 1);
        SpawnEffect(closeEffect);
    }
    public override void Restart()
    {
        if (The.world && The.world.environment)
        {
            if (origOpenState) { Open(true); } else { Close(true); }
        }

    }
    void SpawnEffect(GameEffect effect)
    {
        // The copy keeps the template's world pose, then is parented to the gate and activated.
        GameEffect fx = Instantiate<GameEffect>(effect, effect.transform.position, effect.transform.rotation);
        fx.transform.SetParent(this.transform);
        fx.gameObject.SetActive(true);
    }
}
