/*
 * Shared assets component. Awake registers it as The.resources, and it holds the sounds, prefabs,
 * weapons and skins. The name lookups scan linearly and return the first match or null. Sounds and
 * Prefabs are plain serializable classes whose fields Scene.BuildResources fills by reflection.
 */
using UnityEngine;

/// <summary> Shared assets: sounds, prefabs and the skins and weapons sold in the shop. </summary>
public class GameResources : MonoBehaviour {

	public Sounds sounds = new Sounds ();
	public Prefabs prefabs = new Prefabs ();
	public Weapon[] weapons;
	/// <summary>
	/// The first three entries serve as the player's default head, torso and legs skins.
	/// </summary>
	public BodySkin[] skinElemnets;

	void Awake () {
		The.resources = this;
	}

	/// <summary>
	/// Compares asset names; for duplicate names the first wins, and no match gives null.
	/// </summary>
	public BodySkin GetSkinElementByName (string elementName) {
		foreach (BodySkin skin in skinElemnets)
			if (skin.name == elementName)
				return skin;
		return null;
	}

	public Weapon GetWeaponByName (string weaponName) {
		foreach (Weapon weapon in weapons)
			if (weapon.name == weaponName)
				return weapon;
		return null;
	}
}

/// <summary>
/// Every field is an AudioGroup, so a field added here automatically gets a blank group named after
/// it from BuildResources.
/// </summary>
[System.Serializable]
public class Sounds {

	[Header ("Player")]
	public AudioGroup footsteps;
	public AudioGroup jump;
	public AudioGroup roll;
	public AudioGroup skid;
	public AudioGroup bump;
	public AudioGroup falling;
	public AudioGroup landSoft;
	public AudioGroup landHard;
	public AudioGroup landDeath;
	public AudioGroup ledgeGrab;
	public AudioGroup ledgeGrabEmpty;
	public AudioGroup ledgeClimb;
	public AudioGroup respawn;

	[Header ("Fighting")]
	public AudioGroup drawSword;
	public AudioGroup holsterSword;
	public AudioGroup swordSwish;
	public AudioGroup pawnSlashed;
	public AudioGroup pawnSliced;
	public AudioGroup pawnSpiked;

	[Header ("World")]
	public AudioGroup buttonPress;
	public AudioGroup gateOpenClick;
	public AudioGroup gateCloseFast;
	public AudioGroup movingObject;
	public AudioGroup movingObjectStop;
	public AudioGroup platformFall;
	public AudioGroup platformCrumble;
	public AudioGroup platformCrash;
	public AudioGroup slicer;
	public AudioGroup spikes;
	public AudioGroup trampoline;
	public AudioGroup finishDoorsOpening;

	[Header ("UI")]
	public AudioGroup reviveUse;
	public AudioGroup levelSkipUse;
	public AudioGroup shopTabClick;
	public AudioGroup shopLockedClick;
	public AudioGroup unlockSkin;
}

/// <summary>
/// Fields of type GameObject, GameEffect and GoreEffect are filled by reflection; the platforms and
/// uiPawnDummy are set by name in BuildResources.
/// </summary>
[System.Serializable]
public class Prefabs {

	[Header ("Platforms")]
	public Platform basicPlatform;
	public PressurePlate pressurePlate;
	public CrumblingPlatform crumblingPlatform;
	public SpikePlatform spikePlatform;

	[Header ("Effects")]
	public GameObject footstepParticles;
	public GameObject jumpParticles;
	public GameEffect jumpTrail;
	public GameEffect landSoftParticles;
	public GameEffect landHardParticles;
	public GameObject ledgeGrabParticles;
	public GameObject wallHitParticles;
	public GameEffect blockMoveParticles;
	public GameEffect damageEffect;
	public GoreEffect spikedBlood;
	public GoreEffect simpleBloodSpurt;
	public GameObject preSpawnEffect;
	public GameObject spawnEffect;

	[Header ("UI")]
	public DummyPawn uiPawnDummy;
}
