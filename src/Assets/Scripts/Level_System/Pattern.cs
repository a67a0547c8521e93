using System;
using System.Collections.Generic;
using UnityEngine;

#if UNITY_EDITOR
using UnityEditor;
#endif

[ExecuteInEditMode]
public class Pattern : MonoBehaviour
{
	public Type type = Type.Generic;
	public bool isPuzzle;
	public bool combatZone;

	[Header("Shape")]
	public Transform startPoint;
	public Transform endPoint;
	public GameObject[] VariableDifficultyObjects;
	public GameObject[] VariableHelpfulObjects;

	public Transform startPieceEndPoint;
	public MiddlePiece middlePiece;
	public GameObject endPiece;

	[Header("Environment grapics")]
	public EnvironmentContent environmentContent;

	public float floor = -20;

	[Header("Difficulty")]
	[Range(1, 7)]
	public int difficulty = 1;

	[Header("Extending pieces")]
	[Range(1, 10)]
	public int middlePieceCount = 1;
	[Range(1, 10)]
	public int minMiddlePieceCount = 1;
	[Range(1, 10)]
	public int maxMiddlePieceCount = 4;
	private int prevPieceCount = 1;

	// Script properties
	private Transform middlePieceEnd;
	private Transform activePieceEnd;
	private Block[] blocks;
	private List<SpawnRandomObjects> randomObjects;
	private System.Random seedRandom;

	// Script functions
	internal List<MiddlePiece> middlePieces = new List<MiddlePiece>();
	internal PotionItem[] potions = new PotionItem[0];
	internal Enemy[] enemies = new Enemy[0];


	// ~ ~ ~ ~ ~ MONO BEHAVIOUR ~ ~ ~ ~ ~

	private void Awake()
	{
		if (!Application.isPlaying)
		{
			if (middlePiece)
			{
				MiddlePiece[] mps = GetComponentsInChildren<MiddlePiece>();
				foreach (MiddlePiece mp in mps)
					if (mp != middlePiece)
						DestroyImmediate(mp.gameObject);
			}
		}
	}

	private void Update()
	{

	}

	private void OnDrawGizmos()
	{
		// Start point
		Gizmos.color = Color.green;
		Gizmos.DrawSphere(transform.position, 0.5f);

		// End point
		if (endPoint)
		{
			Gizmos.color = Color.yellow;
			Gizmos.DrawLine(transform.position, endPoint.position);
			Gizmos.DrawSphere(endPoint.position, 0.4f);
		}
	}

	private void OnDrawGizmosSelected()
	{
		if (!endPoint)
			return;

		// Floor
		Gizmos.color = Color.red;
		float width = endPoint.position.x - transform.position.x;
		Gizmos.DrawCube(transform.position + new Vector3(width * 0.5f, floor - 5, 0), new Vector3(width, 10, 4));
	}


	// ~ ~ ~ ~ ~ PATTERN ~ ~ ~ ~ ~

	/// <summary> Prepares the pattern for gameplay. </summary>
	/// <param name="seed"> Pattern-seed </param>
	/// <param name="levelDifficulty"> Level difficulty </param>
	public void Generate(int seed, int levelDifficulty)
	{
		// Gather children
		enemies = GetComponentsInChildren<Enemy>(true);
		potions = GetComponentsInChildren<PotionItem>(true);
		foreach (PotionItem potion in potions)
			potion.gameObject.SetActive(false);

		// Generate middle pieces
		GenerateMiddlePiece(seed);

		// Update variable pieces
		ConfigureVariablePieces(seed, levelDifficulty);

		// Make SpawnRandomObjects scripts seed-aware
		seedRandom = new System.Random(seed);
		randomObjects = new List<SpawnRandomObjects>(transform.GetComponents<SpawnRandomObjects>());
		randomObjects.AddRange(transform.GetComponentsInChildren<SpawnRandomObjects>(true));
		foreach (SpawnRandomObjects spawner in randomObjects)
		{
			spawner.seedRandom = seedRandom;
			spawner.Randomize();
		}

		// Make Blocks seed-aware
		blocks = transform.GetComponentsInChildren<Block>(true);
		foreach (Block block in blocks)
			block.seedRandom = seedRandom;

		// Environment content
		SetupEnvironmentContent();

		// Pattern background collider
		GameObject g = new GameObject("BackgroundCollider");
		g.transform.SetParent(transform);
		float halfWay = Mathf.Lerp(transform.position.x, endPoint.position.x, 0.5f);
		BoxCollider bCol = g.AddComponent<BoxCollider>();
		bCol.size = new Vector3(Mathf.Abs(transform.position.x - endPoint.position.x), 100, 12);
		g.transform.position = new Vector3(halfWay, transform.position.y, 8f);
	}

	/// <summary>
	/// Creates empty GameObjects which wrap around environment graphics for this pattern.
	/// </summary>
	private void GenerateEnvironmentHolders()
	{
		if (!environmentContent.dungeon)
			environmentContent.dungeon = GenerateContentHolder(environmentContent.dungeon, "DungeonContent");

		if (!environmentContent.palace)
			environmentContent.palace = GenerateContentHolder(environmentContent.palace, "PalaceContent");

		if (!environmentContent.ruins)
			environmentContent.ruins = GenerateContentHolder(environmentContent.ruins, "RuinsContent");

		if (!environmentContent.temple)
			environmentContent.temple = GenerateContentHolder(environmentContent.temple, "TempleContent");
	}
	private GameObject GenerateContentHolder(GameObject holder, string holderName)
	{
		if (holder == null)
		{
			holder = new GameObject(holderName);
			holder.transform.SetParent(transform);
			holder.transform.localPosition = Vector3.zero;
			holder.transform.localRotation = Quaternion.identity;
			holder.transform.localScale = Vector3.one;
			return holder;
		}
		else
			return holder;
	}

	/// <summary>
	/// Activates the correct environment content based on the level environment, and disables all the others.
	/// </summary>
	private void SetupEnvironmentContent()
	{
		// Disable all environment content
		if (environmentContent.dungeon)
			environmentContent.dungeon.SetActive(false);
		if (environmentContent.palace)
			environmentContent.palace.SetActive(false);
		if (environmentContent.ruins)
			environmentContent.ruins.SetActive(false);
		if (environmentContent.temple)
			environmentContent.temple.SetActive(false);

		// Enable based on environment
		if (!The.world || !The.world.environment)
			return;
		if (The.world.environment.name == "Dungeon" && environmentContent.dungeon)
			environmentContent.dungeon.SetActive(true);
		if (The.world.environment.name == "Palace" && environmentContent.palace)
			environmentContent.palace.SetActive(true);
		if (The.world.environment.name == "Ruins" && environmentContent.ruins)
			environmentContent.ruins.SetActive(true);
		if (The.world.environment.name == "Temple" && environmentContent.temple)
			environmentContent.temple.SetActive(true);

		TryRevivePotion();
	}

	private void TryRevivePotion()
	{
		// Check for always spawn potions override
		if (Var.alwaysSpawnPotions)
		{
			foreach (PotionItem potion in potions)
				potion.gameObject.SetActive(true);
			return;
		}

		// Check whether this potion piece is unlocked (The player has completed enough levels)
		if (potions.Length <= 0 || Var.reviveSpawned || The.gameLogic.currentPuzzleAmount <= Var.reviveStartPosition)
			return;

		// Check if enough stages have passed since the last potion
		if (Var.runsSinceRevivePotion < Var.revivePotionPeriod)
			return;

		// Random chance to spawn
		if (UnityEngine.Random.value * 100 >= Var.revivePotionChance)
			return;

		// Caps throughout game
		if (Var.revivePotionCount >= Var.maxRevivePotions) 
			return;

		// Certain levels cannot have potions
		if (Var.currentLevel == 1)
			return;

		Var.runsSinceRevivePotion = 0;
		potions[UnityEngine.Random.Range(0, potions.Length)].gameObject.SetActive(true);
		Var.reviveSpawned = true;
	}


	// ~ ~ ~ ~ ~ MIDDLE PIECE EXTENDING ~ ~ ~ ~ ~

	/// <summary> Increases the size of the pattern by duplicating and connecting middle pieces. </summary>
	/// <param name="seed"> If !-1, middle piece count will be calculated based on seed </param>
	public void GenerateMiddlePiece(int seed = -1)
	{
		// Don't generate if there are no middle pieces
		if (!middlePiece)
			return;

		// Clear existing connected middle pieces
		ClearMiddlePieces();

		middlePieces.Add(middlePiece);

		// Calculate middlePieceCount from seed
		if (seed != -1)
			middlePieceCount = GetMiddlePieceCount(seed);

		// Update references
		middlePieceEnd = middlePiece.middlePieceEnd;
		activePieceEnd = middlePieceEnd;

		// Generate new middle pieces
		for (int i = 1; i < middlePieceCount; i++)
		{
			// Create new middle piece
			MiddlePiece newPiece = Instantiate(middlePiece, activePieceEnd.position, Quaternion.identity);
			newPiece.name = middlePiece.gameObject.name + " " + i;
			newPiece.transform.SetParent(middlePiece.transform.parent);
			middlePieces.Add(newPiece);

			// Update reference
			activePieceEnd = newPiece.middlePieceEnd;
		}

		// Move end piece to the end of the last middle piece
		endPiece.transform.position = activePieceEnd.transform.position;
	}

	/// <summary>
	/// Destroy all connecting middle pieces and clear middlePieces list.
	/// </summary>
	private void ClearMiddlePieces()
	{
		// Destroy existing connected middle pieces
		if (middlePieces.Count > 1)
		{
			// First one is supposed to be the prefab BasicMiddlePiece,
			// the following one are supposed to be copies that have been attached
			for (int i = 1; i < middlePieces.Count; i++)
			{
				if (Application.isPlaying)
					Destroy(middlePieces[i].gameObject);
				else
					DestroyImmediate(middlePieces[i].gameObject);
			}
		}

		// Clear list
		middlePieces.Clear();
	}

	/// <summary>
	/// Converts a seed to an amount of middle pieces between minMiddlePieceCount and maxMiddlePieceCount.
	/// </summary>
	/// <param name="seed"> Seed </param>
	public int GetMiddlePieceCount(int seed)
	{
		return Mathf.Max(minMiddlePieceCount, (seed % (maxMiddlePieceCount + 1)));
	}

	/// <summary>
	/// Returns the relative end point of this pattern at a given middle piece count.
	/// </summary>
	/// <param name="count"> Middle piece count</param>
	public Vector3 GetEndPoint(int count = 0)
	{
		if (middlePiece)
		{
			if (count != -1)
				middlePieceCount = GetMiddlePieceCount(count);
			return startPieceEndPoint.localPosition + (middlePiece.middlePieceEnd.localPosition * middlePieceCount) + endPoint.localPosition;
		}
		else
			return endPoint.localPosition;
	}

	/// <summary>
	/// Randomly enables/disables objects in the VariableDifficultyObjects array based on the current seed and level difficulty.
	/// The more difficult the level is, the fewer objects will be disabled.
	/// </summary>
	/// <param name="seed"> Seed </param>
	/// <param name="levelDifficulty"> Level difficulty </param>
	public void ConfigureVariablePieces(int seed, int levelDifficulty)
	{
		// Gather variable objects from middle pieces
		if (middlePiece)
		{
			if (middlePieces[0].VariableDifficultyObjects.Length > 0)
			{
				List<GameObject> allVars = new List<GameObject>(VariableDifficultyObjects);
				foreach (MiddlePiece piece in middlePieces)
					allVars.AddRange(piece.VariableDifficultyObjects);
				VariableDifficultyObjects = allVars.ToArray();
			}
			if (middlePieces[0].VariableHelpfulObjects.Length > 0)
			{
				List<GameObject> allVars = new List<GameObject>(VariableHelpfulObjects);
				foreach (MiddlePiece piece in middlePieces)
					allVars.AddRange(piece.VariableHelpfulObjects);
				VariableHelpfulObjects = allVars.ToArray();
			}
		}

		// Disable variable pieces
		if (VariableDifficultyObjects.Length > 0)
		{
			int enableCount = Mathf.FloorToInt(levelDifficulty / 5f * VariableDifficultyObjects.Length);
			List<int> randomIndexes = Rennotra.Math.Rand.GetRandomIndexes(enableCount, VariableDifficultyObjects.Length, 0, seed);

			for (int i = 0; i < VariableDifficultyObjects.Length; i++)
			{
				GameObject obj = VariableDifficultyObjects[i];
				if (obj && randomIndexes.Contains(i) == false)
				{
					Platform platform = obj.GetComponent<Platform>();
					if (platform)
						platform.Disable();
					else
						obj.SetActive(false);
				}
			}
		}
		if (VariableHelpfulObjects.Length > 0)
		{
			int disableCount = VariableHelpfulObjects.Length - Mathf.FloorToInt(levelDifficulty / 5f * VariableHelpfulObjects.Length);
			List<int> randomIndexes = Rennotra.Math.Rand.GetRandomIndexes(disableCount, VariableHelpfulObjects.Length, 0, seed);

			for (int i = 0; i < VariableHelpfulObjects.Length; i++)
			{
				GameObject obj = VariableHelpfulObjects[i];
				if (obj && randomIndexes.Contains(i) == false)
				{
					Platform platform = obj.GetComponent<Platform>();
					if (platform)
						platform.Disable();
					else
						obj.SetActive(false);
				}
			}
		}
	}


	// ~ ~ ~ ~ ~ STRUCTS ~ ~ ~ ~ ~

	[System.Serializable]
	public class EnvironmentContent
	{
		public GameObject dungeon;
		public GameObject palace;
		public GameObject ruins;
		public GameObject temple;
	}

	public enum Type
	{
		Generic,
		RunPiece
	}
}
