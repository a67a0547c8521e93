/*
 * The level's exit door. During play it takes palette materials and environment meshes, shows the
 * next level number, registers itself as the global finish door, and opens once the player comes
 * within 15 units. Use ends the level as a win and starts the completion cutscene; Restart and
 * OnEnable clear the opened flag so the door can open again.
 */
using UnityEngine;
using UnityEngine.UI;

public class FinishDoor : TilePiece
{
    [Header ("Finish Door")]
    public Transform cameraTarget;
    public Transform stairsStart, stairsEnd;
    public Animator anim;
    public MeshFilter baseFilter, doorFilter;
    public MeshRenderer stepsRenderer, gradientRenderer;
    public Text levelText;

    bool opened;

    void Start()
    {
        if (Application.isPlaying && The.gameLogic && The.world && The.world.environment)
        {
            baseFilter.GetComponent<MeshRenderer>().material = Environment.GetPaletteMaterial();
            if (stepsRenderer)
            {
                stepsRenderer.material = Environment.GetPaletteMaterial();

            }
            baseFilter.sharedMesh = The.world.environment.endDoorBase;
            doorFilter.sharedMesh = The.world.environment.endDoors;

            gradientRenderer.material.SetColor("_Color", The.world.palette.backgroundColor);
            // Var.currentLevel is shown plus one, so index 0 appears as the first level with its
            // suffix.
            levelText.text = "LEVEL " + Rennotra.Math.Math.GetNumberWithSuffix(Var.currentLevel + 1);
           
        }
    }
    public override void LateUpdate()
    {
        base.LateUpdate();

        if (Application.isPlaying && !opened && Vector3.Distance(The.player.transform.position, transform.position) < 15f)
        {
            Open();
        }
    }

    void Awake()
    {
        The.finishDoor = this;
    }
    public void Open()
    {
        if (opened) { return; }
        opened = true;

        anim.SetTrigger("Open");

        GameSound sound = Audio.PlayClipAt(The.sounds.finishDoorsOpening, cameraTarget.position);
        // The opening sound plays at the camera target, with a minimum distance of 10.
        if (sound && sound.source) { sound.source.minDistance = 10; }
    }
    public override void Restart()
    {
        base.Restart();
        opened = false;

    }
    void OnEnable()
    {
        opened = false;
    }
    public void Use()
    {
        The.gameCamera.SwitchType(GameCamera.Type.LevelCompleteCutscene, true);
        The.gameLogic.GameOver(GameOverType.Win);
        The.player.StartEndLevel();
    }
}
