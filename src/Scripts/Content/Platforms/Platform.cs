using UnityEngine;

#if UNITY_EDITOR
using UnityEditor;
#endif

[ExecuteInEditMode]
public class Platform : TilePiece
{
	public Animator anim;

	// Editor functionality
	private Type oldType;

	// Properties
	public Direction direction;

	public InteractionType interaction;

	public BoxCollider boxCollider;

	public Type type = Type.Basic;
	public bool canLedgeGrab = true;
	public bool isDisabled;
	internal Block parentBlock;

	// ~ ~ ~ ~ ~ MONO BEHAVIOUR ~ ~ ~ ~ ~

	// Automatically refresh references when inspector component is reset
	public override void Reset()
	{
		base.Reset();

		boxCollider = GetComponent<BoxCollider>();
	}

	public virtual void Awake()
	{
		if (!Application.isPlaying)
		{
			oldType = type;
		}
	}

	public override void Setup()
	{
		meshRend = GetComponentInChildren<MeshRenderer>();
		meshFilter = GetComponentInChildren<MeshFilter>();

		// Color
		Material mat = Environment.GetPaletteMaterial();
		if (mat)
			meshRend.material = mat;

		// Attach to a block
		if (!parentBlock)
		{
			RaycastHit[] hits = Physics.RaycastAll(transform.position + new Vector3(0, 0.5f, 0), Vector3.down, 1, The.gameLogic.solidLayers);
			if (hits.Length > 0)
			{
				// Look for parent block
				foreach (RaycastHit hit in hits)
				{
					Block checkBlock = hit.collider.GetComponent<Block>();
					if (checkBlock)
					{
						// Set parent block and parent transform to this platform
						parentBlock = checkBlock;
						transform.SetParent(checkBlock.transform);
						transform.localScale = new Vector3(1, 1, parentBlock.boxCollider.size.z * 0.25f);
						Vector3 currentPos = transform.localPosition;
						currentPos.z = 0;
						transform.localPosition = currentPos;

						// Instatiate decorative backdrop
						Mesh[] backdrops = The.world.environment.underPlatformDecorations;
						if (backdrops.Length > 0)
						{
							MeshRenderer backdrop = Instantiate(meshRend, meshRend.transform.position, meshRend.transform.rotation);
							backdrop.transform.SetParent(meshRend.transform.parent);
							backdrop.GetComponent<MeshFilter>().sharedMesh = backdrops[Random.Range(0, backdrops.Length)];

							// Remove unwanted elements
							foreach (Transform childTransform in backdrop.transform)
								Destroy(childTransform.gameObject);
						}

						break;
					}
				}
			}
		}
	}

	public override void Generate()
	{
		SetupGraphics();
	}

	public virtual void SetupGraphics()
	{
		meshFilter.sharedMesh = Environment.GetPlatformMesh(type);
	}

	public override void LateUpdate()
	{
	}


	// ~ ~ ~ ~ ~ PLATFORM ~ ~ ~ ~ ~

	public virtual void GrabOnto(Pawn pawn)
	{

	}

	public virtual void StepOn(Pawn pawn)
	{

	}

	public virtual void Disable()
	{
		isDisabled = true;
		type = Type.Basic;
		Refresh();
	}

	public void TypeChanged(Type oldType)
	{
		// No substantial change
		if (oldType == type || The.prefabs == null)
			return;

		Refresh();
	}

	public void Refresh()
	{
		switch (type)
		{
			case Type.Basic:
				Clone(The.prefabs.basicPlatform);
				break;
			case Type.PressurePlate:
				Clone(The.prefabs.pressurePlate);
				break;
			case Type.Crumbling:
				Clone(The.prefabs.crumblingPlatform);
				break;
			case Type.Spikes:
				Clone(The.prefabs.spikePlatform);
				break;
		}

		// Stop when in editor
		if (!Application.isPlaying)
			return;
		Destroy(gameObject);
	}

	private void Clone(Platform plat)
	{
		Platform newObject = null;

		if (Application.isPlaying)
		{
			// Don't spawn spike platforms if they face downward
			bool spawn = true;
			if (this is SpikePlatform)
			{
				SpikePlatform spikePlat = (SpikePlatform)this;
				if (spikePlat.direction != Direction.Up)
					spawn = false;
			}

			// Spawn prefab
			if (spawn)
				newObject = Instantiate(plat, transform.position, transform.rotation);
		}

		// Copy modes
		if (newObject)
		{
			newObject.transform.SetParent(transform.parent);
			newObject.direction = direction;
			newObject.interaction = interaction;
			newObject.canLedgeGrab = canLedgeGrab;
			newObject.gameObject.SetActive(gameObject.activeSelf);
		}
	}

	public enum Direction
	{
		Up = 0,
		Down = 1,
		Left = 2,
		Right = 3
	}

	public enum InteractionType
	{
		Platform = 0,
		LedgeOnly = 1
	}

	public enum Type
	{
		Basic = 0,
		PressurePlate,
		Crumbling,
		Spikes
	}
}
