/*
 * Builds ledges, trampolines, gates, crumbling and spike platforms, and arranges them into five
 * patterns. Each helper creates an object at a local position under its parent, adds the piece's
 * component and fills its colliders and child models. The trampoline, crumbling and spike helpers
 * start from Tile, and the gate starts from BlockOf. PieceLevels gives each pattern a level of its
 * own, followed by End.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Play {

	/// <summary> Patterns and levels that show each level piece: ledges, walls, trampolines, traps, triggers, props. </summary>
	public static partial class Scene {

		/// <summary> A hand-hold on a wall face: the pawn grabs it falling past, facing the wall. </summary>
		static Ledge LedgeAt (Transform parent, float x, float y, Pawn.Direction direction, Ledge.Type type) {
			// The 0.4 by 0.4 box is centered 0.2 below y, so the hold hangs just under the given
			// point. At x 59.6 it spans 59.4 to 59.8, just off a wall face at 60.
			GameObject go = New ("Ledge", parent, x, y);
			Ledge ledge = go.AddComponent<Ledge> ();
			ledge.boxCollider = go.AddComponent<BoxCollider> ();
			ledge.boxCollider.size = new Vector3 (0.4f, 0.4f, 1);
			ledge.boxCollider.center = new Vector3 (0, -0.2f, 0);
			ledge.meshFilter = Model ("Mesh", go.transform).GetComponent<MeshFilter> ();
			ledge.direction = direction;
			ledge.type = type;
			return ledge;
		}

		static Trampoline TrampolineAt (Transform parent, float x, float y, Platform.Direction direction) {
			Trampoline trampoline = Tile<Trampoline> ("Trampoline", parent, x, y);
			trampoline.direction = direction;
			bool up = direction == Platform.Direction.Up;
			// An Up trigger is 2 by 1 and raised 0.5, so it spans from the tile's top to 1 above.
			// A sideways trigger is 1.5 wide and 4 tall, centered on the tile's position.
			trampoline.trigger = New ("Trigger", trampoline.transform, 0, up ? 0.5f : 0).AddComponent<BoxCollider> ();
			trampoline.trigger.size = up ? new Vector3 (2, 1, 4) : new Vector3 (1.5f, 4, 4);
			trampoline.baseFilter = Model ("Base", trampoline.transform).GetComponent<MeshFilter> ();
			trampoline.platformFilter = trampoline.meshFilter;
			return trampoline;
		}

		static Gate GateAt (Transform parent, float x, float top, bool open) {
			// The block spans x - 0.5 to x + 0.5 with its top at top + 4 and a height of 4, so the
			// gate fills from the floor top to 4 above it.
			Gate gate = BlockOf<Gate> ("Gate", parent, x - 0.5f, x + 0.5f, top + 4, 4);
			gate.open = open;
			gate.generateBricks = false;
			gate.anim = gate.gameObject.AddComponent<Animator> ();
			// Clip events fire the named methods at 0.2 into Open and 0.1 into Close.
			gate.anim.AddEvent ("Open", "OpeningTickEffect", 0.2f);
			gate.anim.AddEvent ("Close", "ShutEffect", 0.1f);
			gate.openEffect = New ("OpenEffect", gate.transform).AddComponent<GameEffect> ();
			gate.closeEffect = New ("CloseEffect", gate.transform).AddComponent<GameEffect> ();
			gate.gateMeshFilter = Model ("Bars", gate.transform).GetComponent<MeshFilter> ();
			return gate;
		}

		static CrumblingPlatform CrumblingAt (Transform parent, float x, float top) {
			CrumblingPlatform platform = Tile<CrumblingPlatform> ("CrumblingPlatform", parent, x, top);
			platform.type = Platform.Type.Crumbling;
			platform.crumbleParticles = New ("Particles", platform.transform).AddComponent<ParticleSystem> ();
			return platform;
		}

		static SpikePlatform SpikesAt (Transform parent, float x, float top) {
			SpikePlatform platform = Tile<SpikePlatform> ("SpikePlatform", parent, x, top);
			platform.type = Platform.Type.Spikes;
			// The 2 by 1.5 box is centered 0.75 above the tile, so it spans from the walking top
			// to 1.5 above it.
			platform.spikeCollider = New ("Spikes", platform.transform, 0, 0.75f).AddComponent<BoxCollider> ();
			platform.spikeCollider.size = new Vector3 (2, 1.5f, 4);
			platform.spikeCenter = platform.spikeCollider.transform;
			platform.modelObject = Model ("SpikeModel", platform.transform).gameObject;
			platform.rends = new MeshRenderer[] { platform.modelObject.GetComponent<MeshRenderer> () };
			return platform;
		}

		static void PiecePatterns (List<Pattern> patterns) {
			// Ledges: a half-ledge step, a high edge, a wall with a JumpUp ledge, a wall with a JumpAway ledge
			Pattern ledges = NewPattern ("Ledges", 100, 8);
			// Floor heights step 0, 3.5, 7.5, then back down to 3.5, followed by a wall whose top
			// at 10 stands 6.5 above that floor, a stretch at 10, and a wall up to 18.
			Ground (ledges.transform, 0, 16, 0);
			Ground (ledges.transform, 16, 32, 3.5f);
			Ground (ledges.transform, 32, 48, 7.5f, 12);
			Ground (ledges.transform, 48, 60, 3.5f);
			Ground (ledges.transform, 60, 76, 10, 16);
			// The JumpUp ledge is on the left face of the wall at x 60, at y 8, 2 below its top at
			// 10.
			LedgeAt (ledges.transform, 59.6f, 8, Pawn.Direction.Left, Ledge.Type.JumpUp);
			Ground (ledges.transform, 76, 90, 10, 16);
			Ground (ledges.transform, 90, 100, 18, 24);
			// The JumpAway ledge is on the wall face at x 90, at y 14.5, 3.5 below its top at 18.
			LedgeAt (ledges.transform, 89.6f, 14.5f, Pawn.Direction.Left, Ledge.Type.JumpAway);
			patterns.Add (ledges);

			// Walls and trampolines: a fall along a wall, an upward trampoline, a sideways one on a wall
			Pattern bounce = NewPattern ("Trampolines", 60, 4.5f);
			Ground (bounce.transform, 0, 16, 0);
			// A hand-built 2-wide block under the trampoline at 17 does what Ground would do, but
			// with a trampoline in place of the platform. It is followed by a drop to -8 between x
			// 18 and 24.
			BlockOf<Block> ("Block", bounce.transform, 16, 18, -0.4f, 8);
			TrampolineAt (bounce.transform, 17, 0, Platform.Direction.Up);
			Ground (bounce.transform, 18, 24, -8);
			Ground (bounce.transform, 24, 50, 4.5f, 12);
			// The block's top at 24.5 and height of 20 make a wall from the floor at 4.5 up to
			// 24.5. The Left trampoline at x 49.8 and y 6.5 sits on its face.
			BlockOf<Block> ("Block", bounce.transform, 50, 60, 24.5f, 20);
			TrampolineAt (bounce.transform, 49.8f, 6.5f, Platform.Direction.Left);
			patterns.Add (bounce);

			// A fall into a deep pit along its far wall
			Pattern pit = NewPattern ("WallBounce", 40, 0);
			Ground (pit.transform, 0, 16, 0);
			// The pit floor is at -10 between x 16 and 22. The far wall rises from -16 to 0, being
			// 16 high.
			Ground (pit.transform, 16, 22, -10);
			Ground (pit.transform, 22, 40, 0, 16);
			patterns.Add (pit);

			// A crumbling bridge over a pit, then a spike platform in the path
			Pattern traps = NewPattern ("Traps", 40, 0);
			Ground (traps.transform, 0, 10, 0);
			Ground (traps.transform, 10, 14, -8);
			// Two crumbling tiles at 11 and 13 cover the 10 to 14 pit at height 0, above its floor
			// at -8.
			CrumblingAt (traps.transform, 11, 0);
			CrumblingAt (traps.transform, 13, 0);
			Ground (traps.transform, 14, 24, 0);
			BlockOf<Block> ("Block", traps.transform, 24, 40, -0.4f, 8);
			// The spike tile at 25 fills the platform row's gap from 24 to 26.
			SpikesAt (traps.transform, 25, 0);
			Ground (traps.transform, 26, 40, 0);
			patterns.Add (traps);

			// A pressure plate: it opens a gate, closes one behind, arms a spike trap and brings a block in;
			// a block that slides into place as the player nears; a closed gate at the end
			Pattern plate = NewPattern ("Plate", 70, 0);
			Ground (plate.transform, 0, 4, 0);
			BlockOf<Block> ("Block", plate.transform, 4, 6, -0.4f, 8);
			// The plate tile at 5 sits on its own 2-wide block, between the open gate behind at 2
			// and the closed gate ahead at 14.
			PressurePlate pressurePlate = Tile<PressurePlate> ("PressurePlate", plate.transform, 5, 0);
			pressurePlate.type = Platform.Type.PressurePlate;
			Ground (plate.transform, 6, 36, 0);
			Gate behind = GateAt (plate.transform, 2, 0, true), ahead = GateAt (plate.transform, 14, 0, false);
			SpikePlatform trap = SpikesAt (plate.transform, 50, 0);
			// Both the spike platform and its Trap component start off, so the plate's enableTraps
			// list is what arms them.
			trap.activated = false;
			trap.gameObject.AddComponent<Trap> ().activated = false;
			Block moved = BlockOf<Block> ("MovingBlock", plate.transform, 20, 22, 6, 2);
			moved.startMove = true;
			moved.startMoveActivation = Block.StartMoveActivationType.Manual;
			// The block is set to move manually, so the plate's moveBlocks list triggers it,
			// starting from an offset of 8 above its place.
			moved.startOffset = new Vector3 (0, 8, 0);
			pressurePlate.openGates = new Gate[] { ahead };
			pressurePlate.closeGates = new Gate[] { behind };
			pressurePlate.enableTraps = new Trap[] { trap.GetComponent<Trap> () };
			pressurePlate.moveBlocks = new Block[] { moved };
			pressurePlate.disableTraps = new Trap[0];
			Block slide = BlockOf<Block> ("SlidingBlock", plate.transform, 36, 40, -0.4f, 4);
			// The block's center is at (38, -2.4), so local (±1, 2.4) puts the two tiles at x 37
			// and 39 with their tops at 0, flush with the ground on either side.
			Tile<Platform> ("Platform", slide.transform, -1, 2.4f);
			Tile<Platform> ("Platform", slide.transform, 1, 2.4f);
			slide.startMove = true;
			slide.startOffset = new Vector3 (0, -10, 0);
			Ground (plate.transform, 40, 70, 0);
			GateAt (plate.transform, 56, 0, false);
			patterns.Add (plate);
		}

		static void PieceLevels (List<Level> levels, FullEnvironment[] environments) {
			// Each level runs one pattern and then End, and the environments cycle 0, 1, 2, 3, 0.
			levels.Add (NewLevel ("Level 3 ledges", environments [0], new string[] { "Ledges" }, "End"));
			levels.Add (NewLevel ("Level 4 trampolines", environments [1], new string[] { "Trampolines" }, "End"));
			levels.Add (NewLevel ("Level 5 walls", environments [2], new string[] { "WallBounce" }, "End"));
			levels.Add (NewLevel ("Level 6 traps", environments [3], new string[] { "Traps" }, "End"));
			levels.Add (NewLevel ("Level 7 plate", environments [0], new string[] { "Plate" }, "End"));
		}
	}
}
