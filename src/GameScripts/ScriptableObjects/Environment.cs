/*
 * An asset holding one setting's meshes, props and ambiance. Its static getters read the
 * environment and palette of the current The.world and pick a mesh by brick or platform type.
 */
using Rennotra.Stuff;
using UnityEngine;

/// <summary> The meshes, effects and ambiance of one setting (Dungeon, Palace, Ruins, Temple). </summary>
[CreateAssetMenu (fileName = "Environment", menuName = "PoP/Environment", order = 3)]
public class Environment : ScriptableObject {

	[Header ("Blocks")]
	public Mesh blockBackground;
	public Mesh wholeBrick;
	public Mesh twoCornerBrick;
	public Mesh bigCornerBrick;
	public Mesh smallCornerBrick;

	[Header ("Platforms")]
	public Mesh basicPlatform;
	public Mesh pressurePlatePlatform;
	public Mesh crumblingPlatform;
	public Mesh spikePlatform;
	public Mesh[] underPlatformDecorations;
	public Mesh[] ledges;
	public Mesh trampolineBase;
	public GameEffect platformDebris;

	[Header ("Objects")]
	public Mesh gateBarsMesh;
	public Mesh endDoorBase;
	public Mesh endDoors;

	[Header ("Props")]
	public Mesh[] torches;
	public Mesh[] windows;
	public Mesh[] debris;
	public Mesh[] pillars;
	public Mesh[] backgroundBricks;
	public Mesh LargeColumnsBottom;
	public Mesh LargeColumnsMiddle;
	public Mesh LargeColumnsTop;

	[Header ("Audio")]
	public AudioClip ambiance;

	/// <summary>
	/// Null while no world is registered.
	/// </summary>
	static Environment current {
		get { return The.world ? The.world.environment : null; }
	}

	/// <summary>
	/// Returns null without a world or without a palette.
	/// </summary>
	public static Material GetPaletteMaterial () {
		if (!The.world || !The.world.palette)
			return null;
		return The.world.palette.material;
	}

	public static Mesh GetBlockBackgroundMesh () {
		return current.blockBackground;
	}

	public static Mesh GetBrickMesh (BrickType type) {
		switch (type) {
		case BrickType.Whole: return current.wholeBrick;
		case BrickType.TwoCorner: return current.twoCornerBrick;
		case BrickType.BigCorner: return current.bigCornerBrick;
		case BrickType.SmallCorner: return current.smallCornerBrick;
		}
		// BrickType.None lands here, so Brick.SwitchType(None) sets a null mesh.
		return null;
	}

	public static Mesh GetPlatformMesh (Platform.Type type) {
		switch (type) {
		case Platform.Type.PressurePlate: return current.pressurePlatePlatform;
		case Platform.Type.Crumbling: return current.crumblingPlatform;
		case Platform.Type.Spikes: return current.spikePlatform;
		}
		// Every type other than the three above, including the basic one, gets basicPlatform.
		return current.basicPlatform;
	}
}
