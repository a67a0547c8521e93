/*
 * Keeps a pawn's bone references, skin renderers and base state, and handles drawing, holstering
 * and attack cooldowns. An animated draw sets an animator trigger, and a coroutine then ramps the
 * WeaponDrawnAmount float up to 1, plays a sound and spawns the weapon under the right hand.
 * Holstering ramps the float down to 0 and destroys the weapon instance. Calls without animation
 * set the float at once. The cooldown coroutine holds the attacking flag true, and that flag
 * blocks attacks that aren't forced.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PawnBase : MonoBehaviour
{
	public Animator animator;
	
	[System.Serializable]
	public class Bones
	{
		[Header("Body")]
		public Transform pelvis;
		public Transform belly;
		public Transform chest;
		public Transform head;
		
		[Header("Arms")]
		public Transform armR;
		public Transform foreArmR;
		public Transform handR;
		public Transform armL;
		public Transform foreArmL;
		public Transform handL;
		
		[Header("legs")]
		public Transform thighL;
		public Transform legL;
		public Transform footL;
		public Transform thighR;
		public Transform legR;
		public Transform footR;
	}
	[Header("Graphics")]
	public Bones bones = new Bones();
	
	public SkinnedMeshRenderer baseHeadRenderer;
	public SkinnedMeshRenderer baseTorsoRenderer;
	public SkinnedMeshRenderer baseLegsRenderer;
	
	internal BodySkin headSkin;
	internal BodySkin torsoSkin;
	internal BodySkin legSkin;
	
	[Header("Base Physics")]
	
	public bool alive = true;
	public bool isKinematic = false;
	internal bool locked;
	
	internal bool grounded = true;
	internal float volume = 1;
	
	internal Weapon weapon;
	internal Weapon weaponInstance;
	internal bool weaponDrawn;
	
	internal Coroutine attackCoroutine;
	internal Coroutine attackCooldownCoroutine;
	internal bool attacking;
	
	public virtual void SetWeapon(Weapon targetWeapon)
	{
		// Weapons are matched by name, so a weapon with the same name keeps the current one.
		if (weapon && weapon.name == targetWeapon.name) return;
		
		weapon = targetWeapon;
	}
	
	public virtual void CreateWeaponInstance()
	{
		if (!weapon) return;
		
		// Clears any earlier instance so that only one weapon hangs off the hand.
		DestroyWeaponInstance();
		
		weaponInstance = Instantiate(weapon, bones.handR.position, bones.handR.rotation);
		weaponInstance.transform.SetParent(bones.handR);
		weaponInstance.transform.localScale = Vector3.one * 0.01f;
		// Rotation smoothing stays off at spawn, and the animated draw turns it on 0.1 seconds
		// later.
		weaponInstance.smoothRotation = false;
		
		weaponDrawn = true;
	}
	
	public virtual void DestroyWeaponInstance()
	{
		if (!weaponInstance) return;
		Destroy(weaponInstance.gameObject);
		weaponDrawn = false;
	}
	
	public virtual void DrawWeapon(bool useAnimation = true)
	{
		if (useAnimation)
		{
			if (!weaponDrawn)
			{
				animator.SetTrigger("DrawWeapon");
				StartCoroutine(DrawWeaponSequence());
			}
		}
		else
		{
			animator.SetFloat("WeaponDrawnAmount", 1);
			CreateWeaponInstance();
		}
		
		// Set at once, even mid-animation, so a second call doesn't start another draw sequence.
		weaponDrawn = true;
	}
	
	public virtual void HolsterWeapon(bool useAnimation = true)
	{
		if (!weaponDrawn) return;
		
		// Cleared before the sequence starts, so a repeated holster call returns early.
		weaponDrawn = false;
		
		if (useAnimation)
		{
			animator.SetTrigger("HolsterWeapon");
			StartCoroutine(HolsterWeaponSequence());
		}
		else
		{
			animator.SetFloat("WeaponDrawnAmount", 0);
			DestroyWeaponInstance();
		}
	}
	
	IEnumerator DrawWeaponSequence()
	{
		float t = 0;
		var origAmount = animator.GetFloat("WeaponDrawnAmount");
		
		while (t < 1)
		{
			// t grows by deltaTime/0.3 each frame and reaches 1 after about 0.3 seconds, which is
			// about 18 frames at 60 fps. Lerping from the starting value lets a half-drawn state
			// carry on from where it is.
			t += Time.deltaTime / 0.3f;
			animator.SetFloat("WeaponDrawnAmount", Mathf.Lerp(origAmount, 1, t));
			yield return null;
		}
		
		Audio.PlayClip(The.resources.sounds.drawSword, 1);
		CreateWeaponInstance();
		yield return new WaitForSeconds(0.1f);
		// Checked because the instance may be gone by then.
		if (weaponInstance) weaponInstance.smoothRotation = true;
	}
	
	IEnumerator HolsterWeaponSequence()
	{
		float t = 0;
		var origAmount = animator.GetFloat("WeaponDrawnAmount");
		
		while (t < 1)
		{
			t += Time.deltaTime / 0.3f;
			animator.SetFloat("WeaponDrawnAmount", Mathf.Lerp(origAmount, 0, t));
			yield return null;
		}
		
		Audio.PlayClip(The.resources.sounds.holsterSword, 1);
		DestroyWeaponInstance();
	}
	
	public virtual void Attack(bool force = false, Pawn.AttackType attackType = Pawn.AttackType.Generic)
	{
		if (!force && attacking) return;
		
		if (attackCoroutine != null)
		{
			StopCoroutine(attackCoroutine);
		}
	}
	
	internal void SetAttackCooldown(float cooldownTime)
	{
		// Stopping the earlier cooldown keeps it from clearing attacking before the new one ends.
		if (attackCooldownCoroutine != null) StopCoroutine(attackCooldownCoroutine);
		attackCooldownCoroutine = StartCoroutine(AttackCooldown(cooldownTime));
	}
	
	IEnumerator AttackCooldown(float cooldownTime)
	{
		attacking = true;
		yield return new WaitForSeconds(cooldownTime);
		attacking = false;
	}
}
