/// <summary> The game's singletons. Each sets itself in Awake. </summary>
public static class The {

	public static World world;
	public static Player player;
	public static GameCamera gameCamera;
	public static FinishDoor finishDoor;
	public static GameLogic gameLogic;
	public static GameUI gameUI;
	public static ControlsUI controlsUI;
	public static Background background;
	public static GameResources resources;

	/// <summary>
	/// Both shortcuts read resources, so they throw until GameResources has set resources.
	/// </summary>
	public static Sounds sounds {
		get { return resources.sounds; }
	}

	public static Prefabs prefabs {
		get { return resources.prefabs; }
	}
}
