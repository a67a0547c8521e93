using System.Collections.Generic;
using UnityEngine;

namespace Play {

	/// <summary> Patterns and levels that show slicers, triggers, the finish door's stairs, the sword and enemies. </summary>
	public static partial class Scene {

		/// <summary> A slicer standing on the floor at x, working within 6 of the player: its clip's "Slice" event swings the blade half a second after the trigger. </summary>
		static Slicer SlicerAt (Transform parent, float x, float top) {
			GameObject go = New ("Slicer", parent, x, top);
			Slicer slicer = go.AddComponent<Slicer> ();
			slicer.boxCollider = go.AddComponent<BoxCollider> ();
			slicer.boxCollider.size = new Vector3 (1.5f, 4, 4);
			slicer.anim = go.AddComponent<Animator> ();
			slicer.anim.AddEvent ("Slice", "Slice", 0.5f);
			slicer.distance = 6;
			slicer.sliceEffect = New ("SliceEffect", go.transform, 0, 2).AddComponent<GameEffect> ();
			slicer.sliceEffect.particleSystems = new ParticleSystem[] { slicer.sliceEffect.gameObject.AddComponent<ParticleSystem> () };
			Model ("Blade", go.transform);
			return slicer;
		}

		/// <summary> A trigger box: the pawn's center inside its scale around its position. </summary>
		static Trigger TriggerAt (Transform parent, Trigger.Type type, float x, float y, float width, float height) {
			GameObject go = New (type + "Trigger", parent, x, y);
			go.transform.localScale = new Vector3 (width, height, 4);
			Trigger trigger = go.AddComponent<Trigger> ();
			trigger.type = type;
			return trigger;
		}

		/// <summary> A guard standing at x, facing the way the player comes from. </summary>
		static Enemy EnemyAt (string name, Transform parent, float x, float top) {
			GameObject go = New (name, parent, x, top);
			Enemy enemy = go.AddComponent<Enemy> ();
			go.AddComponent<BoxCollider> ().size = new Vector3 (1.2f, 3.5f, 1);
			go.GetComponent<BoxCollider> ().center = new Vector3 (0, 1.75f, 0);
			FillPawn (enemy, go.transform);
			enemy.center = New ("Center", go.transform, 0, 1.75f).transform;
			enemy.shadow = Model ("Shadow", go.transform);
			enemy.voiceSource = go.AddComponent<AudioSource> ();
			enemy.ragdollPrefab = RagdollPrefab ();
			enemy.defaultHeadSkin = SkinPrefab ("GuardHead", SkinElement.Type.Head, SkinElement.Priority.Normal);
			enemy.defaultTorsoSkin = SkinPrefab ("GuardTorso", SkinElement.Type.Torso, SkinElement.Priority.Normal);
			enemy.defaultLegsSkin = SkinPrefab ("GuardLegs", SkinElement.Type.Legs, SkinElement.Priority.Normal);
			enemy.direction = Pawn.Direction.Left;
			return enemy;
		}

		static void TrapPatterns (List<Pattern> patterns) {
			// A slicer in the path
			Pattern slicer = NewPattern ("Slicer", 40, 0);
			Ground (slicer.transform, 0, 40, 0);
			SlicerAt (slicer.transform, 20, 0);
			patterns.Add (slicer);

			// A stretch where the camera holds still, then a pit whose pattern floor is high
			Pattern cameraLock = NewPattern ("CameraLock", 40, 0);
			Ground (cameraLock.transform, 0, 40, 0);
			TriggerAt (cameraLock.transform, Trigger.Type.CameraXLock, 20, 4, 16, 8);
			patterns.Add (cameraLock);
			Pattern floorPit = NewPattern ("FloorPit", 24, 0);
			Ground (floorPit.transform, 0, 8, 0);
			Ground (floorPit.transform, 14, 24, 0);
			floorPit.floor = -8;
			patterns.Add (floorPit);

			// A pit with a bottom to land on, but a Pitfall trigger on the way down
			Pattern pitfall = NewPattern ("Pitfall", 24, 0);
			Ground (pitfall.transform, 0, 8, 0);
			Ground (pitfall.transform, 8, 14, -14);
			Ground (pitfall.transform, 14, 24, 0, 22);
			TriggerAt (pitfall.transform, Trigger.Type.Pitfall, 11, -6, 6, 8);
			patterns.Add (pitfall);

			// Two guards
			Pattern guards = NewPattern ("Guards", 40, 0);
			Ground (guards.transform, 0, 40, 0);
			EnemyAt ("Guard1", guards.transform, 16, 0);
			EnemyAt ("Guard2", guards.transform, 30, 0);
			patterns.Add (guards);
		}

		static void TrapLevels (List<Level> levels, FullEnvironment[] environments) {
			levels.Add (NewLevel ("Level 8 slicer", environments [1], new string[] { "Slicer" }, "End"));
			levels.Add (NewLevel ("Level 9 triggers", environments [2], new string[] { "CameraLock", "FloorPit", "Pitfall" }, "End"));
			levels.Add (NewLevel ("Level 10 guards", environments [3], new string[] { "Guards" }, "End"));
		}
	}
}
