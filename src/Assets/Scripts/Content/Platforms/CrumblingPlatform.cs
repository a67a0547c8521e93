/*
 * A platform that crumbles when a pawn that can interact steps on or grabs it, or when the call
 * passes a null pawn, and then drops in freefall. StartCrumble runs CrumbleSequence, which plays
 * the crumble animation and sound for the given duration and then calls Fall. Fall switches off
 * the collider and sets falling, so FixedUpdate starts moving the platform down. Its downward
 * raycast can press pressure plates, set other crumbling platforms crumbling, or break it on
 * spikes through Crash, which spawns debris and deactivates the object. Restart undoes all of this
 * and puts the platform back at origPosition.
 */
using System.Collections;
using UnityEngine;

public class CrumblingPlatform : Platform
{
	[Header("Crumbling Platform")]
	public float crumbleDuration = 1.2f;

	public ParticleSystem crumbleParticles;
	internal bool crumbling;

	private bool falling;
	private Vector3 velocity;

	public bool hasVariance;
	public Vector3 maxVariance;
	public Vector3 minVariance;
	private GameEffect spawnedDebrisEffect;

	// Functionality
	private Coroutine crumbleCoroutine;
	private Vector3 origPosition;
	private GameSound crumbleSound;


	// ~ ~ ~ ~ ~ MONO BEHAVIOUR ~ ~ ~ ~ ~

	public override void Awake()
	{
		// generated is set at the end of this block, so the random offset is applied at most once
		// per instance.
		if (Application.isPlaying && !generated)
		{
			base.Awake();

			crumbleParticles.gameObject.SetActive(false);

			// Platform variance
			if (hasVariance)
			{
				// The seed combines the level and the x position, so each platform gets the same
				// offset every time the same level loads. Next(min, max) excludes max, and the
				// fraction adds [-0.5, 0.5): with min -2 and max 2 the offset is an integer from
				// -2 to 1 plus that fraction, giving [-2.5, 1.5). If min exceeds max, Min lowers
				// the bound to max and Next returns max.
				System.Random rnd = new System.Random(Var.currentLevel + (int)transform.position.x);
				transform.position += new Vector3(
					rnd.Next((int)Mathf.Min(minVariance.x, maxVariance.x), (int)maxVariance.x) + (float)rnd.NextDouble() - 0.5f,
					rnd.Next((int)Mathf.Min(minVariance.y, maxVariance.y), (int)maxVariance.y) + (float)rnd.NextDouble() - 0.5f,
					rnd.Next((int)Mathf.Min(minVariance.z, maxVariance.z), (int)maxVariance.z) + (float)rnd.NextDouble() - 0.5f);
			}

			// Stored after the offset so Restart returns to the shifted spot, not the authored
			// one.
			origPosition = transform.position;
			generated = true;
		}
	}

	private void FixedUpdate()
	{
		if (Application.isPlaying)
		{
			if (falling)
			{
				// Freefall
				velocity += Physics.gravity * 2 * Time.fixedDeltaTime;
				transform.position += velocity * Time.fixedDeltaTime;

				// Collisions
				RaycastHit hit;
				// The ray starts 1 unit above the pivot and is 4 long, so it finds solids down to
				// 3 below. Fall has already disabled this platform's own collider.
				if (Physics.Raycast(transform.position + Vector3.up, Vector3.down, out hit, 4, The.gameLogic.solidLayers))
				{
					Platform platform = hit.collider.GetComponent<Platform>();
					// The crash happens only once the pivot has passed below the surface that was
					// hit.
					if (transform.position.y < hit.point.y)
					{
						// Switch pressure plates
						if (platform as PressurePlate != null)
							platform.StepOn(null);

						// Makes crumbling platfoms crumble
						if (platform as CrumblingPlatform != null)
							((CrumblingPlatform)platform).StartCrumble(0.5f);

						// Crash
						Crash();
					}

					// Break on spike platforms
					else if (transform.position.y < hit.point.y + 1.5f && platform as SpikePlatform != null)
					{
						// Spikes break the platform within 1.5 units above their surface, but only
						// while spiked.
						SpikePlatform spikePlat = (SpikePlatform)platform;
						if (spikePlat.spiked)
							Crash();
					}
				}

				// Don't bother updating anything below deathline
				if (transform.position.y < The.gameCamera.transform.position.y - 50)
					gameObject.SetActive(false);
			}
		}
	}

	public override void GrabOnto(Pawn pawn)
	{
		base.GrabOnto(pawn);

		// Only activate when being grabbed by the player
		if (pawn == null || pawn.canInteract)
			StartCrumble(crumbleDuration);
	}

	public override void StepOn(Pawn pawn)
	{
		base.StepOn(pawn);

		// Only activate when being stepped on by the player
		if (pawn == null || pawn.canInteract)
			StartCrumble(crumbleDuration);
	}

	/// <summary>
	/// Starts crumbling sequence and lets it fall after a certain amount of time.
	/// </summary>
	/// <param name="duration"> Time in seconds </param>
	private void StartCrumble(float duration)
	{
		// crumbling stays true until OnEnable or Restart clears it, so repeated steps or grabs do
		// not restart the timer.
		if (crumbling || isDisabled)
			return;

		crumbling = true;
		crumbleParticles.gameObject.SetActive(true);

		// Restart crumble sequence
		if (crumbleCoroutine != null)
			StopCoroutine(crumbleCoroutine);
		crumbleCoroutine = StartCoroutine(CrumbleSequence(duration));
	}

	public override void Disable()
	{
		base.Disable();
	}

	private void OnEnable()
	{
		crumbling = false;
		crumbleParticles.gameObject.SetActive(false);
	}


	// ~ ~ ~ ~ ~ CRUMBLING PLATFORM ~ ~ ~ ~ ~

	private void Fall()
	{
		// Makes Fall run at most once per crumble.
		if (falling)
			return;
		falling = true;

		// Fall
		boxCollider.enabled = false;
		crumbleParticles.Stop();
		if (crumbleSound != null)
		{
			// Stop localized sound
			Destroy(crumbleSound.gameObject);
		}
		if (The.gameCamera.IsInCameraView(transform.position.x))
		{
			GameSound g = Audio.PlayClipAt(The.sounds.platformFall, transform.position, 1, 1, true);
			if (g && g.source)
			{
				g.source.minDistance = 5f;
				g.source.maxDistance = 12f;
			}
		}

		// Release player from ledge grab
		if (The.player.grabbedObject == this)
			The.player.ReleaseLedge(true, true);
	}

	private void Crash()
	{
		if (The.gameCamera.IsInCameraView(transform.position.x))
		{
			// Sound
			GameSound g = Audio.PlayClipAt(The.sounds.platformCrash, transform.position, 1, 1, true);
			if (g && g.source)
			{
				g.source.minDistance = 7f;
				g.source.maxDistance = 15f;
			}
		}
		
		// Spawn debris effect
		GameEffect effect = The.world.environment.platformDebris;
		if (effect)
		{
			spawnedDebrisEffect = Instantiate(effect, transform.position, transform.rotation);
			spawnedDebrisEffect.transform.SetParent(transform.parent);
		}

		// The object stays inactive until Restart turns it back on and removes the spawned debris.
		gameObject.SetActive(false);
	}

	private IEnumerator CrumbleSequence(float duration)
	{
		anim.SetTrigger("StartCrumbling");

		// The looping crumble sound is played only in the Boy controls mode.
		if (Var.controlsMode == ControlsMode.Boy)
		{
			// Localized sound
			crumbleSound = Audio.PlayClipAt(The.sounds.platformCrumble, transform.position, 1, 1, true);
			if (crumbleSound && crumbleSound.source)
			{
				crumbleSound.source.minDistance = 7f;
				crumbleSound.source.maxDistance = 15f;
			}
		}

		float t = 0;
		while (t < 1)
		{
			// t is progress from 0 to 1. With a duration of 1.2 at 60 fps, that takes about 72
			// frames.
			t += Time.deltaTime / duration;
			if (crumbleSound)
			{
				// The localized sound is destroyed as soon as the platform leaves the camera view.
				// Fall also destroys it when the platform drops.
				if (!The.gameCamera.IsInCameraView(transform.position.x))
				{
					Destroy(crumbleSound.gameObject);
				}
			}
			yield return null;
		}
		Fall();
	}

	public override void Restart()
	{
		if (The.world && The.world.environment)
		{
			boxCollider.enabled = true;
			crumbling = false;
			falling = false;
			velocity = Vector3.zero;
			crumbleParticles.gameObject.SetActive(false);
			anim.Play("Idle", 0);

			// Stopping the coroutine keeps an unfinished sequence from calling Fall after the
			// reset.
			if (crumbleCoroutine != null)
				StopCoroutine(crumbleCoroutine);

			if (spawnedDebrisEffect)
				Destroy(spawnedDebrisEffect.gameObject);

			transform.position = origPosition;
			gameObject.SetActive(true);
		}
	}

	private void OnDrawGizmos()
	{
		if (hasVariance)
		{
			Gizmos.color = Color.yellow;
			// Draws thin slabs at the top of the collider, moved by minVariance and by
			// maxVariance, to show the range of offsets.
			Gizmos.DrawCube(transform.position + minVariance + new Vector3(0, boxCollider.size.y / 2f, 0), new Vector3(boxCollider.size.x, 0.25f, boxCollider.size.z));
			Gizmos.DrawCube(transform.position + maxVariance + new Vector3(0, boxCollider.size.y / 2f, 0), new Vector3(boxCollider.size.x, 0.25f, boxCollider.size.z));
		}
	}
}
