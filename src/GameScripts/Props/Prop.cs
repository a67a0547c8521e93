/*
 * Sets up a decorative tile piece when the level is generated. Each interchangeable mesh slot gets
 * a random mesh. Non-unique props of most types take a random mesh from the current environment's
 * set for their type. A prop that finds no mesh destroys itself, and when a mesh is set, the prop
 * and all its children are marked static for batching.
 */
using UnityEngine;

public class Prop : TilePiece {

	public bool unique;
	public Type type;
	public enum Type { Generic, Torch, Window, Door, Debris, Pillars, LargeColumnsBottom, LargeColumnsMiddle, LargeColumnsTop, Bricks, BackgroundProp }

	[System.Serializable]
	public class InterchangeableMesh {
		public MeshFilter filter;
		public Mesh[] meshes;
	}

	[Header ("Graphics")]
	public Animator anim;
	public InterchangeableMesh[] interchangeableModels;
	public bool randomizeAnimation = true;

	public bool indoors = true;
	public bool outdoors = true;


	private void OnEnable () {
		if (anim && randomizeAnimation) {
			// Starting Idle at a random normalized time keeps identical props from animating in
			// step.
			anim.Play ("Idle", 0, Random.value);
		}
	}

	public override void Generate () {
		Mesh[] meshCollection = null;
		Mesh mesh = null;

		if (interchangeableModels.Length > 0) {
			foreach (var model in interchangeableModels) {
				model.filter.sharedMesh = model.meshes [Random.Range (0, model.meshes.Length)];
			}
		}

		if (!unique) {
			if (meshRend && meshFilter && type != Type.BackgroundProp) {
				switch (type) {
				case Type.Torch: meshCollection = The.world.environment.torches; break;
				case Type.Window: meshCollection = The.world.environment.windows; break;
				// Door, and Generic, which has no case, leave mesh null, so these props are
				// destroyed below.
				case Type.Door: break;
				case Type.Debris: meshCollection = The.world.environment.debris; break;
				case Type.Pillars: meshCollection = The.world.environment.pillars; break;
				case Type.LargeColumnsBottom: mesh = The.world.environment.LargeColumnsBottom; break;
				case Type.LargeColumnsMiddle: mesh = The.world.environment.LargeColumnsMiddle; break;
				case Type.LargeColumnsTop: mesh = The.world.environment.LargeColumnsTop; break;
				case Type.Bricks: meshCollection = The.world.environment.backgroundBricks; break;
				}
				if (meshCollection != null && meshCollection.Length > 0)
					mesh = meshCollection [Random.Range (0, meshCollection.Length)];
				
				if (mesh != null) {
					meshFilter.sharedMesh = mesh;
				} else {
					Destroy (gameObject);
				}
			}
		}

		if (mesh != null) {
			var childs = GetComponentsInChildren<Transform> ();
			foreach (var child in childs) {
				child.gameObject.isStatic = true;
			}
		}
	}
}
