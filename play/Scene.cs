/*
 * Builds in code the objects a Unity scene would hold, giving every serialized reference a blank
 * mesh, clip, material or particle system. Build first sets the host, time, gravity and save-file
 * options, then makes the resources, world, background, game logic, camera, player and UI. New
 * leaves top-level objects inactive, so their components wake only when Activate switches them on.
 * The activation comes in two batches, with the session's controls and level applied between them.
 * Helpers fill the fields of Sounds, Prefabs, Environment and PawnBase.Bones by reflection, naming
 * each new object or asset after its field.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Play {

	/// <summary> What the Unity scene and its assets would hold, built in code with blank placeholder art. </summary>
	public static partial class Scene {

		/// <summary>
		/// Box puts every collider it makes on this layer, and GameLogic's solidLayers mask is
		/// built from it.
		/// </summary>
		public const int solidLayer = 8;
		/// <summary>
		/// One empty mesh shared by every renderer that Model creates.
		/// </summary>
		static readonly Mesh blankMesh = new Mesh ();

		public static void Build (Session session) {
			// Project settings
			Host.Reset ();
			// The host advances a sixtieth of a second per frame, while Time.fixedDeltaTime of
			// 0.02 is Unity's physics step, 50 per second.
			Host.frameStep = 1 / 60f;
			Time.fixedDeltaTime = 0.02f;
			Physics.gravity = new Vector3 (0, -40, 0);
			Physics2D.gravity = new Vector2 (0, -40);
			// Without a --save path, each run gets a new GUID-named file in the temp folder, so
			// runs don't share saved progress.
			PlayerPrefs.filePath = session.saveFile ?? Path.Combine (Path.GetTempPath (), "play-" + System.Guid.NewGuid () + ".save");

			GameResources resources = BuildResources ();
			World world = BuildWorld ();
			GameObject background = New ("Background");
			background.AddComponent<Background> ().cam = New ("BackgroundCamera", background.transform).AddComponent<Camera> ();
			// Set here because Background.Awake, which also sets it, doesn't run until the object
			// is activated, and the next line already needs it.
			The.background = background.GetComponent<Background> ();
			The.background.gradient = New ("Gradient", background.transform).AddComponent<Image> ();

			GameObject logic = New ("GameLogic");
			GameLogic gameLogic = logic.AddComponent<GameLogic> ();
			// 1 << 8 is 256, a mask holding only the solid layer.
			gameLogic.solidLayers = 1 << solidLayer;
			gameLogic.patterns = BuildPatterns ();
			gameLogic.levels = BuildLevels ();
			gameLogic.skinTiers = BuildSkinTiers (resources);
			// The first name in weaponNames becomes the default weapon.
			gameLogic.defaultWeapon = resources.weapons [0];

			GameObject camera = New ("Main Camera");
			// The MainCamera tag is what Camera.main looks for.
			camera.tag = "MainCamera";
			camera.AddComponent<Camera> ();
			camera.AddComponent<GameCamera> ();

			Player player = BuildPlayer (resources);
			GameUI gameUI = BuildUI ();

			// First batch: these objects wake before the session's options are written.
			Activate (resources.gameObject, world.gameObject, background, logic);
			// GameLogic.Awake loaded the save; the start's options come on top of it
			Var.controlsMode = session.controls;
			// A level of 0 or less keeps the saved level; the default of 1 always overrides it.
			if (session.level > 0)
				Var.currentLevel = session.level;
			// Second batch: UI, camera and player wake after the options are in place.
			Activate (gameUI.gameObject, camera, player.gameObject);
		}

		static void Activate (params GameObject[] objects) {
			foreach (GameObject go in objects)
				go.SetActive (true);
		}

		/// <summary> A new inactive scene object, or an active child. </summary>
		internal static GameObject New (string name, Transform parent = null, float x = 0, float y = 0, float z = 0) {
			GameObject go = new GameObject (name);
			// A child stays active and follows its root's state; only parentless objects start
			// inactive.
			if (parent)
				go.transform.SetParent (parent, false);
			else
				go.SetActive (false);
			// Set after parenting with worldPositionStays false, so x, y and z are relative to the
			// parent.
			go.transform.localPosition = new Vector3 (x, y, z);
			return go;
		}

		/// <summary>
		/// Makes an object with no parent and hands it to Host.Prefab, without New's deactivation.
		/// </summary>
		internal static GameObject NewPrefab (string name) {
			GameObject go = new GameObject (name);
			Host.Prefab (go);
			return go;
		}

		internal static MeshRenderer Model (string name, Transform parent, float x = 0, float y = 0, float z = 0) {
			GameObject go = New (name, parent, x, y, z);
			// Every model shares the same blank mesh, so only the renderer's material tells models
			// apart.
			go.AddComponent<MeshFilter> ().sharedMesh = blankMesh;
			return go.AddComponent<MeshRenderer> ();
		}

		/// <summary>
		/// Also moves the whole object to the solid layer; a caller that wants it out of the solid
		/// mask resets the layer afterwards, as BuildPlayer does.
		/// </summary>
		internal static BoxCollider Box (GameObject go, Vector3 size, Vector3 center) {
			BoxCollider box = go.AddComponent<BoxCollider> ();
			box.size = size;
			box.center = center;
			go.layer = solidLayer;
			return box;
		}

		static T Asset<T> (string name) where T : ScriptableObject {
			T asset = ScriptableObject.CreateInstance<T> ();
			// The name matters, because lookups such as GetSkinElementByName compare asset names.
			asset.name = name;
			return asset;
		}

		// ~ ~ ~ ~ ~ RESOURCES ~ ~ ~ ~ ~

		static GameResources BuildResources () {
			GameResources resources = New ("Resources").AddComponent<GameResources> ();
			resources.sounds = new Sounds ();
			// Each public Sounds field gets an AudioGroup named after it, holding one blank clip
			// so GetClip has a clip to pick.
			foreach (FieldInfo field in typeof (Sounds).GetFields ()) {
				AudioGroup group = Asset<AudioGroup> (field.Name);
				group.clips = new AudioClip[] { new AudioClip () };
				field.SetValue (resources.sounds, group);
			}
			resources.prefabs = new Prefabs ();
			foreach (FieldInfo field in typeof (Prefabs).GetFields ()) {
				// GameObject fields get an effect's object, while GameEffect and GoreEffect fields
				// get the component; fields of other types are skipped and set by name below.
				if (field.FieldType == typeof (GameObject))
					field.SetValue (resources.prefabs, Effect<GameEffect> (field.Name).gameObject);
				else if (field.FieldType == typeof (GameEffect))
					field.SetValue (resources.prefabs, Effect<GameEffect> (field.Name));
				else if (field.FieldType == typeof (GoreEffect))
					field.SetValue (resources.prefabs, Effect<GoreEffect> (field.Name));
			}
			// The damage effect holds two particle systems: its two colours (Pawn.Death)
			GameEffect damage = resources.prefabs.damageEffect;
			// Keeps the original system as index 0 and adds a second, so SetParticleColor can use
			// index 1.
			damage.particleSystems = new ParticleSystem[] { damage.particleSystems [0], New ("Particles2", damage.transform).AddComponent<ParticleSystem> () };
			resources.prefabs.basicPlatform = PlatformPrefab<Platform> ("BasicPlatform");
			resources.prefabs.pressurePlate = PlatformPrefab<PressurePlate> ("PressurePlate");
			resources.prefabs.crumblingPlatform = CrumblingAt (NewPrefab ("CrumblingPlatform").transform, 0, 0);
			resources.prefabs.spikePlatform = SpikesAt (NewPrefab ("SpikePlatform").transform, 0, 0);
			resources.prefabs.uiPawnDummy = DummyPrefab ();
			// Maps each name in weaponNames through WeaponPrefab, keeping the order.
			resources.weapons = System.Array.ConvertAll (weaponNames, WeaponPrefab);
			resources.skinElemnets = BuildSkins ();
			return resources;
		}

		/// <summary> A particle effect prefab: one blank particle system. </summary>
		internal static T Effect<T> (string name) where T : GameEffect {
			GameObject go = NewPrefab (name);
			T effect = go.AddComponent<T> ();
			effect.particleSystems = new ParticleSystem[] { New ("Particles", go.transform).AddComponent<ParticleSystem> () };
			return effect;
		}

		// ~ ~ ~ ~ ~ WORLD ~ ~ ~ ~ ~

		static World BuildWorld () {
			GameObject go = New ("World");
			World world = go.AddComponent<World> ();
			world.sunLight = New ("Sun", go.transform).AddComponent<Light> ();
			world.ambientSource = New ("Ambience", go.transform).AddComponent<GameSound> ();
			// The AudioSource sits on the same object as the GameSound, whose Update keeps its
			// volume matched.
			world.ambientSource.source = world.ambientSource.gameObject.AddComponent<AudioSource> ();
			return world;
		}

		/// <summary>
		/// Each name gives one Environment, one palette and one FullEnvironment, all named after
		/// it.
		/// </summary>
		static readonly string[] environmentNames = { "Dungeon", "Palace", "Ruins", "Temple" };

		static FullEnvironment[] BuildEnvironments () {
			List<FullEnvironment> result = new List<FullEnvironment> ();
			foreach (string name in environmentNames) {
				Environment environment = Asset<Environment> (name);
				// Blank meshes named after their environment, so that what took them can tell
				foreach (FieldInfo field in typeof (Environment).GetFields ()) {
					// For example, the Ruins ledges field gets a mesh named "Ruins ledges".
					Mesh mesh = new Mesh { name = name + " " + field.Name };
					// Array fields get a one-element array; fields of other types, such as
					// platformDebris, stay unset.
					if (field.FieldType == typeof (Mesh[]))
						field.SetValue (environment, new Mesh[] { mesh });
					else if (field.FieldType == typeof (Mesh))
						field.SetValue (environment, mesh);
				}
				environment.ambiance = new AudioClip ();
				EnvPalette palette = Asset<EnvPalette> (name + " palette");
				palette.material = new Material ();
				// Color * float scales alpha too, giving (0.2, 0.2, 0.2, 0.2).
				palette.backgroundColor = Color.white * 0.2f;
				// Only the Palace palette uses the gradient.
				palette.useGradient = name == "Palace";
				FullEnvironment full = Asset<FullEnvironment> (name);
				full.environment = environment;
				full.palette = palette;
				result.Add (full);
			}
			return result.ToArray ();
		}

		// ~ ~ ~ ~ ~ PLAYER ~ ~ ~ ~ ~

		static Player BuildPlayer (GameResources resources) {
			GameObject go = New ("Player");
			Player player = go.AddComponent<Player> ();
			// The 1.2 × 3.5 × 1 box is centred at y 1.75, so it spans 0 to 3.5. Its layer is set
			// back to 0, which keeps the player out of the solid mask.
			Box (go, new Vector3 (1.2f, 3.5f, 1), new Vector3 (0, 1.75f, 0)).gameObject.layer = 0;
			FillPawn (player, go.transform);
			// The centre sits at the box's mid-height, 1.75.
			player.center = New ("Center", go.transform, 0, 1.75f).transform;
			player.shadow = Model ("Shadow", go.transform);
			player.voiceSource = go.AddComponent<AudioSource> ();
			player.ragdollPrefab = RagdollPrefab ();
			// The first three skins from BuildSkins are the head, torso and legs defaults, in that
			// order.
			player.defaultHeadSkin = resources.skinElemnets [0];
			player.defaultTorsoSkin = resources.skinElemnets [1];
			player.defaultLegsSkin = resources.skinElemnets [2];
			return player;
		}

		/// <summary> Bones, skin renderers and an animator with its footstep events, as the pawn model would hold them. </summary>
		internal static void FillPawn (PawnBase pawn, Transform root) {
			// The hierarchy is root, then CenterHolder, then Graphics; only a Pawn gets references
			// to the first two.
			Transform centerHolder = New ("CenterHolder", root).transform;
			Transform graphics = New ("Graphics", centerHolder).transform;
			if (pawn is Pawn) {
				((Pawn)pawn).centerHolder = centerHolder;
				((Pawn)pawn).graphics = graphics;
			}
			pawn.animator = graphics.gameObject.AddComponent<Animator> ();
			PawnAnimator pawnAnimator = graphics.gameObject.AddComponent<PawnAnimator> ();
			pawnAnimator.owner = pawn;
			// Left and right footstep events on the Running clip, at 0.15 and 0.35.
			pawn.animator.AddEvent ("Running", "LeftFootstep", 0.15f, 0.4f);
			pawn.animator.AddEvent ("Running", "RightFootstep", 0.35f, 0.4f);
			PawnBase.Bones bones = pawn.bones;
			// Every Bones field gets a child of Graphics named after it.
			foreach (FieldInfo field in typeof (PawnBase.Bones).GetFields ())
				field.SetValue (bones, New (field.Name, graphics).transform);
			// Only these four bones are placed; the rest stay at the Graphics origin.
			bones.handR.localPosition = new Vector3 (0.5f, 1.5f, 0);
			bones.footR.localPosition = new Vector3 (0.2f, 0, 0);
			bones.footL.localPosition = new Vector3 (-0.2f, 0, 0);
			bones.chest.localPosition = new Vector3 (0, 2.5f, 0);
			pawn.baseHeadRenderer = New ("Head", graphics).AddComponent<SkinnedMeshRenderer> ();
			pawn.baseTorsoRenderer = New ("Torso", graphics).AddComponent<SkinnedMeshRenderer> ();
			pawn.baseLegsRenderer = New ("Legs", graphics).AddComponent<SkinnedMeshRenderer> ();
		}

		static Ragdoll RagdollPrefab () {
			// A bare Ragdoll with no child bones or rigidbodies.
			GameObject go = NewPrefab ("Ragdoll");
			Ragdoll ragdoll = go.AddComponent<Ragdoll> ();
			return ragdoll;
		}
	}
}
