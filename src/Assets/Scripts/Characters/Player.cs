/*
 * Drives the player character on top of the Pawn base: each fixed step it reads keyboard, mouse,
 * joystick or on-screen touch buttons into the pressing flags, then turns those flags into
 * running, jumping, ledge handling and attacks. Var.controlsMode picks the scheme: Runner runs
 * right on its own with a single action input, while Boy uses separate directional, jump and
 * attack inputs. A ledge grab hands control to a coroutine that holds the character against the
 * grabbed object, waits for input and then climbs or jumps off, and ReleaseLedge can stop it from
 * outside. Landing, death, revive and the level-exit walk are overrides and coroutines that set
 * animator parameters, sounds and effects, with state shared through The and Var.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class Player : Pawn {
	/// <summary>
	/// Snapshot of the player's movement and camera type, filled from The.player when constructed;
	/// constructing one also resets the player's timeSinceLastPastPoint to zero.
	/// </summary>
	public class PastPoint {
		public Pawn.State state;
		public Pawn.Direction direction;
		public Vector2 position;
		public Vector2 velocity;
		public GameCamera.Type cameraType;
		public float duration;

		public PastPoint() {
			state = The.player.state;
			direction = The.player.direction;
			position = The.player.transform.position;
			velocity = The.player.velocity;
			cameraType = The.gameCamera.type;
			// Read before the reset that follows, so duration is the time gathered since the
			// previous snapshot was taken.
			duration = The.player.timeSinceLastPastPoint;
			The.player.timeSinceLastPastPoint = 0;
		}
	}

	/// <summary>
	/// Set by a trampoline jump and cleared on landing; while set, the in-air animation uses full
	/// panic instead of the speed-based blend.
	/// </summary>
	internal bool panicFall = false;
	/// <summary>
	/// True when a grab happens with the character already near the ledge top, which makes the
	/// climb coroutine skip hanging and step straight up.
	/// </summary>
	internal bool halfLedge = false;
	internal float fallDeathSpin = 0;
	/// <summary>
	/// Handle of the running LedgeClimbCoroutine, kept so ReleaseLedge can stop it.
	/// </summary>
	private Coroutine ledgeClimbCoroutine;
	/// <summary>
	/// Kind of ledge last grabbed; Platform unless the grabbed component is a Ledge. JumpUp turns
	/// off WallStop and WallBounce and blocks the half-ledge case on the next grab.
	/// </summary>
	internal Ledge.Type ledgeType = Ledge.Type.Platform;

	/// <summary>
	/// Effect parented to the player after a jump, kept between the feet in LateUpdate and detached
	/// by StopJumpTrail.
	/// </summary>
	private GameEffect jumpTrail;

	/// <summary>
	/// Edge detector for the jump input: cleared when a jump fires and set again only once the
	/// input is let go, so holding the button jumps once.
	/// </summary>
	private bool jumpButtonReleased = true;

	//Past
	private Vector2 lastPointPos;
	/// <summary>
	/// Snapshots appended by SavePastPoint, each one after the player has moved more than 1.5 units
	/// from the previous one.
	/// </summary>
	internal List<PastPoint> pastPoints = new List<PastPoint>();
	private float timeSinceLastPastPoint;

	//Directional inputs
	internal bool pressingLeft;
	internal bool pressingRight;
	internal bool pressingUp;
	internal bool pressingDown;
	/// <summary>
	/// Forwards and backwards are the left/right flags made relative to facing, so for a
	/// left-facing player pressingLeft means forwards.
	/// </summary>
	internal bool pressingForwards;
	internal bool pressingBackwards;

	//Jumping
	internal Pawn.Direction jumpStartDirection;
	/// <summary>
	/// Heights passed to Pawn.Jump; ledge jumps use the higher one.
	/// </summary>
	private float genericJumpHeight = 15.4f;
	private float ledgeJumpHeight = 17.6f;
	/// <summary>
	/// True while the Boy scheme aims a ledge jump with the analog stick past the dead zone;
	/// cleared by jumps, landings and releases.
	/// </summary>
	internal bool jumpTargetting = false;
	internal bool pressingJump = false;

	// Attacking
	internal bool pressingAttack = false;

	//Condition variables for using button features
	internal float holdingJumpTime = 0;
	/// <summary>
	/// Runner hold meter shown in the jump bar: starts at 0.5 on the first held step, grows by 2.5
	/// per second while held and drops to zero on release.
	/// </summary>
	internal float holdTime = 0;

	// Boy controls
	internal float analogDeadzone = 0.6f;

	/// <summary>
	/// Smoothed copy of the analog vector, fed to the LookX and LookY animator parameters.
	/// </summary>
	private Vector2 lookVec;

	internal float startXPos;

	/// <summary>
	/// Skips in edit mode; at play time registers this instance as The.player, which PastPoint
	/// reads.
	/// </summary>
	public override void Awake () {
		if (!Application.isPlaying) {
			return;
		}
		base.Awake();
		The.player = this;
	}

	/// <summary>
	/// Records the start X for game logic and the first past-point origin, then equips the first
	/// weapon in the resources list.
	/// </summary>
	private void Start () {
		if (!Application.isPlaying) {
			return;
		}
		The.gameLogic.startPosition = transform.position.x;
		lastPointPos = transform.position;

		SetWeapon(The.resources.weapons[0]);
	}
		
	/// <summary>
	/// Per physics step: does nothing while reviving or in edit mode; in gameplay it checks the
	/// finish door, keeps Runner facing right, updates animation blends and timers, reads controls
	/// unless a cutscene runs, kills the player below the pattern floor and animates the jump bar.
	/// </summary>
	public override void FixedUpdate () {
		if (The.gameLogic.reviving || !Application.isPlaying) {
			return;
		}
		base.FixedUpdate();
		if (The.gameLogic.mode == GameMode.Gameplay) {
			if (The.finishDoor) {
				// The door is used once the player is past a point 3 units left of and 3 units
				// below the door; both checks are one-sided, so anywhere to the right and above
				// counts.
				if (transform.position.x > The.finishDoor.transform.position.x - 3) {
					if (transform.position.y > The.finishDoor.transform.position.y - 3) {
						The.finishDoor.Use();
					}
				}
			}
			//Controls
			if (grounded && Var.controlsMode == ControlsMode.Runner && direction == Direction.Left && !locked && !isKinematic) {
				SetDirection(Direction.Right, false);
				if (state != State.Running && !IsSolidInFront(0.5f, true)) {
					SwitchState(State.Running);
				}
			}
			if (alive) {
				#region Animation
				animator.SetFloat("SpeedXAmount", speedXAmount);

				if (state == State.InAir) {
					if (panicFall) {
						animator.SetFloat("PanicAmount", 1);
					} else if (velocity.y < 0) {
						// Falling speed maps to PanicAmount linearly: with these thresholds
						// velocity.y of -15 gives 0.5 and -20 or faster gives 1; a generic jump
						// with the weapon drawn doubles both, so -30 gives 0.5.
						float t1 = -10;
						float t2 = -20;
						if (jumpType == JumpType.Generic && weaponDrawn) {
							t1 = -20;
							t2 = -40;
						}
						animator.SetFloat("PanicAmount", Mathf.InverseLerp(t1, t2, velocity.y));
					}
				}
				#endregion
				#region Timers
				// Timers count down in fixed steps; Controls treats jumps or attacks as locked
				// while the matching timer is still above zero.
				if (jumpLockTimer > 0) {
					jumpLockTimer -= Time.fixedDeltaTime;
				}
				if (attackLockTimer > 0) {
					attackLockTimer -= Time.fixedDeltaTime;
				}
				#endregion
				if (!The.gameLogic.cutscene) {
					Controls();
				}
				if (The.gameLogic.currentPattern) {
					// floor is an offset from the current pattern's origin; dropping below it
					// counts as a falling death.
					if (transform.position.y < The.gameLogic.currentPattern.transform.position.y + The.gameLogic.currentPattern.floor) {
						Death(Pawn.DeathType.Falling, transform);
					}
				}
			}

			#region UI
			// The bar rises at once when holdTime grows but eases down towards holdTime clamped to
			// 0..1 at a rate of 15 per second, so a release drains it smoothly.
			if (holdTime > The.gameUI.jumpBar.value) {
				The.gameUI.jumpBar.SetValue(holdTime);
			} else {
				The.gameUI.jumpBar.SetValue(Mathf.Lerp(The.gameUI.jumpBar.value, Mathf.Clamp01(holdTime), Time.fixedDeltaTime * 15));
			}
			#endregion
		}
	}

	public override void LateUpdate () {
		if (!Application.isPlaying) {
			return;
		}
		base.LateUpdate();

		// Update jump trail
		if (jumpTrail) {
			// Done after animation so the trail follows the foot bones' final pose for the frame.
			jumpTrail.transform.position = Vector3.Lerp(bones.footL.position, bones.footR.position, 0.5f);
		}
	}

	#region Controls

	/// <summary>
	/// Reads input into the pressing flags and acts on them for the active scheme; FixedUpdate
	/// calls it once per step during gameplay outside cutscenes.
	/// </summary>
	void Controls () {
		// Jumping and attacking are locked while the pawn is locked or the matching timer has not
		// yet run out.
		jumpLocked = !(!locked && jumpLockTimer <= 0);
		attackLocked = !(!locked && attackLockTimer <= 0);

		// External controls
		if (Var.controlsMode != ControlsMode.Runner) {
			pressingLeft = false;
			pressingRight = false;
			pressingJump = false;
			pressingForwards = false;
			pressingBackwards = false;
			pressingAttack = false;

			//Keyboard keys
			if (Input.GetKey(KeyCode.LeftArrow)) {
				pressingLeft = true;
			}
			if (Input.GetKey(KeyCode.RightArrow)) {
				pressingRight = true;
			}
			if (Input.GetKey(KeyCode.Z)) {
				pressingJump = true;
			}
			if (Input.GetKey(KeyCode.X)) {
				pressingAttack = true;
			}

			if (Var.controlsMode == ControlsMode.Boy) {
				//Boy controls override

				//Directional inputs for Boy controls
				if (Mathf.Abs(The.controlsUI.analogVec.x) > analogDeadzone) {
					if (The.controlsUI.analogVec.x > 0) {
						pressingRight = true;
						pressingLeft = false;
					} else if (The.controlsUI.analogVec.x < 0) {
						pressingRight = false;
						pressingLeft = true;
					}
				} else {
					pressingRight = false;
					pressingLeft = false;
				}
				// Up and down come only from the stick and are not cleared earlier in the step, so
				// both branches set them explicitly.
				if (Mathf.Abs(The.controlsUI.analogVec.y) > analogDeadzone) {
					if (The.controlsUI.analogVec.y > 0) {
						pressingUp = true;
						pressingDown = false;
					} else if (The.controlsUI.analogVec.y < 0) {
						pressingUp = false;
						pressingDown = true;
					}
				} else {
					pressingUp = false;
					pressingDown = false;
				}

				//Look vec
				Vector3 analogTargetVec = The.controlsUI.analogVec;
				// While hanging the look target snaps to a unit direction or to zero, so the aim
				// pose is either full or neutral.
				if (state == Pawn.State.LedgeGrab) {
					if (analogTargetVec.magnitude > analogDeadzone) {
						analogTargetVec = analogTargetVec.normalized;
					} else {
						analogTargetVec = Vector3.zero;
					}
				}
				// Exponential smoothing towards the target at a rate of 10 per second.
				lookVec = Vector2.Lerp(lookVec, analogTargetVec, 10 * Time.fixedDeltaTime);
				// During a ledge grab with automatic ledge jumping the look values set by
				// LedgeGrab are left in place.
				if (!(Var.controlsMode == ControlsMode.Boy && state == Pawn.State.LedgeGrab && !Var.manualLedgeJumping)) {
					animator.SetFloat("LookX", lookVec.x * GetDirMult());
					animator.SetFloat("LookY", lookVec.y);
				}
			}

			//Post keyboard translation
			switch (direction) {
			// Turns absolute left/right into forwards/backwards for the current facing; any other
			// facing sets neither.
			case Direction.Right:
				if (pressingRight) {
					pressingForwards = true;
				}
				if (pressingLeft) {
					pressingBackwards = true;
				}
				break;
			case Direction.Left:
				if (pressingLeft) {
					pressingForwards = true;
				}
				if (pressingRight) {
					pressingBackwards = true;
				}
				break;
			}
		}
			
		switch (Var.controlsMode) {
		// Runner: the action input drives jumping, and the player always moves, in the wall-jump
		// direction after a ledge jump and to the right otherwise.
		case ControlsMode.Runner:
			//Jumping
			pressingJump = ActionInput();

			if (jumpType == JumpType.Ledge) {
				//Moving in wall jump direction
				MoveInDirection(direction);
			} else {
				//Moving right
				MoveInDirection(Direction.Right);
			}

			if (pressingJump) {
				// Max makes the first held step start at no less than 0.5; from 0 it becomes 0.5,
				// then rises by 0.05 per step at a 0.02 s fixed step.
				holdTime = Mathf.Max(0.5f, holdTime + Time.fixedDeltaTime * 2.5f);
				if (!jumpLocked) {
					//Jump down
					if (velocity.y > 0 && velocity.y < 5 && !flipped && !grounded && !groundHit.collider && (flipJump || (jumpType == JumpType.Trampoline && weaponDrawn))) {
						Flip();
						if (weaponDrawn) {
							jumpType = JumpType.Generic;
						}
					}
					// Jumps only on a fresh press while grounded.
					if (jumpButtonReleased && grounded) {
						PlayerJump();
						jumpButtonReleased = false;
					}
				}
			} else {
				holdTime = 0;
				jumpButtonReleased = true;
				// Letting go cuts the ascent short through DampAscension.
				DampAscension();
			}
			break;
		case ControlsMode.Boy:
			//Input checks
			foreach (Touch t in Input.touches) {
				int fingerId = t.fingerId;
				if (fingerId != The.controlsUI.dPadTouchId) {
					PointerEventData ped = ExtendedStandaloneInputModule.GetPointerEventData(fingerId);
					if (ped != null) {
						if (ped.hovered.Count > 0) {
							foreach (GameObject hoveredObject in ped.hovered) {
								BoyControlButton cb = hoveredObject.GetComponent<BoyControlButton>();
								if (cb) {
									switch (cb.type) {
									case BoyControlButton.Type.Left:
										pressingLeft = true;
										pressingForwards |= direction == Direction.Left;
										pressingBackwards |= direction == Direction.Right;
										break;
									case BoyControlButton.Type.Right:
										pressingRight = true;
										pressingForwards |= direction == Direction.Right;
										pressingBackwards |= direction == Direction.Left;
										break;
									case BoyControlButton.Type.Jump:
										pressingJump = true;
										break;
									case BoyControlButton.Type.Attack:
										pressingAttack = true;
										break;
									case BoyControlButton.Type.Pause:
										break;
									}
								}
							}
						}
					}
				}
			}
			//Action
			if (!locked) {
				if (pressingRight && !pressingLeft) {
					//Running
					MoveInDirection(Direction.Right);
				}
				if (pressingLeft && !pressingRight) {
					//Running
					MoveInDirection(Direction.Left);
				}
				if ((!pressingRight && !pressingLeft) || (pressingRight && pressingLeft)) {
					//Stopping
					if (grounded) {
						SwitchGroundState();
					}
				}
				if (pressingJump && jumpButtonReleased) {
					PressingJump();
				}
				if (!grounded && !pressingJump) {
					DampAscension();
				}
			}
			// Runs even while locked, so letting go during a lock still re-arms the jump.
			if (!pressingJump) {
				jumpButtonReleased = true;
			}
			break;
		}
		// Attacks are gated by the jump lock here; PressingJump checks attackLocked instead.
		if (pressingAttack && !jumpLocked) {
			Attack();
		}
	}

	/// <summary>
	/// Boy jump: above 2 units per second of horizontal speed it does a running jump, otherwise it
	/// forces the up-jump sequence.
	/// </summary>
	void PressingJump () {
		if (!jumpLocked && !attackLocked) {
			if (Mathf.Abs(velocity.x) > 2) {
				PlayerJump();
			} else {
				PlayerJump(true);
			}
		}
	}		

	/// <summary>
	/// True while the left mouse button is held and not blocked by touch controls, or while the up
	/// arrow or any of joystick buttons 0 to 19 is held.
	/// </summary>
	public bool ActionInput () {
		return (Input.GetMouseButton(0) && !TouchControls.IsPointerBlocked()) || (Input.GetKey(KeyCode.UpArrow) || Input.GetKey(KeyCode.JoystickButton0) || Input.GetKey(KeyCode.JoystickButton1) || Input.GetKey(KeyCode.JoystickButton2) || Input.GetKey(KeyCode.JoystickButton3) || Input.GetKey(KeyCode.JoystickButton4) || Input.GetKey(KeyCode.JoystickButton5) || Input.GetKey(KeyCode.JoystickButton6) || Input.GetKey(KeyCode.JoystickButton7) || Input.GetKey(KeyCode.JoystickButton8) || Input.GetKey(KeyCode.JoystickButton9) || Input.GetKey(KeyCode.JoystickButton10) || Input.GetKey(KeyCode.JoystickButton11) || Input.GetKey(KeyCode.JoystickButton12) || Input.GetKey(KeyCode.JoystickButton13) || Input.GetKey(KeyCode.JoystickButton14) || Input.GetKey(KeyCode.JoystickButton15) || Input.GetKey(KeyCode.JoystickButton16) || Input.GetKey(KeyCode.JoystickButton17) || Input.GetKey(KeyCode.JoystickButton18)) || Input.GetKey(KeyCode.JoystickButton19);
	}

	#endregion

	#region Collisions

	/// <summary>
	/// Ignored when kinematic, climbing, already bouncing, slower than 5 horizontally or after
	/// grabbing a JumpUp ledge; otherwise adds a bump voice clip and the WallStop animation to the
	/// base behaviour.
	/// </summary>
	public override void WallStop () {
		if (isKinematic || climbingLedge || wallBounce || Mathf.Abs(velocity.x) < 5 || ledgeType == Ledge.Type.JumpUp) {
			return;
		}
		base.WallStop();
		PlayVoiceClip(The.sounds.bump);
		animator.SetTrigger("WallStop");
	}

	/// <summary>
	/// Same guards as WallStop with a higher speed threshold of 7; the wall-hit particles spawn
	/// half a unit ahead of the centre, turned 90 degrees times the direction multiplier.
	/// </summary>
	public override void WallBounce () {
		if (isKinematic || climbingLedge || wallBounce || Mathf.Abs(velocity.x) < 7 || ledgeType == Ledge.Type.JumpUp) {
			return;
		}
		base.WallBounce();
		if (alive) {
			PlayVoiceClip(The.sounds.bump);
		}
		float dirMult = GetDirMult();
		Instantiate(The.prefabs.wallHitParticles, GetWorldCenter() + new Vector3(0.5f * dirMult, 0, 0), Quaternion.Euler(0, 90 * dirMult, 0));
	}

	/// <summary>
	/// Ledge grab entry: ignores repeat grabs and dead players, decides whether this is a half
	/// ledge, starts LedgeClimbCoroutine for the grabbed collider, then picks the grab animation,
	/// jump lock and sound.
	/// </summary>
	public override void LedgeGrab (Component targetComponent, Vector3 ledgePos) {
		if (state == State.LedgeGrab || !alive) {
			return;
		}
		base.LedgeGrab(targetComponent, ledgePos);
		StopJumpTrail();

		// The exact runtime type is compared rather than using is, so each listed component type
		// needs its own branch and an unlisted type starts no coroutine.
		Type type = targetComponent.GetType();

		wallLedgeGrab = false;
		jumpedFromLedge = false;
		halfLedge = false;
		animator.SetBool("LedgeGrab", true);

		// Half ledge: the player is less than 1.5 below the grab point, the target is not a Ledge,
		// and neither the previous ledgeType nor the jump was an up jump. With a grab point at y
		// 10, a player at y 9 gets a half ledge and one at y 8 does not.
		if (transform.position.y > ledgePos.y - 1.5f && type != typeof(Ledge) && ledgeType != Ledge.Type.JumpUp && jumpType != JumpType.Up) {
			halfLedge = true;
		}
			
		// Reset after the half-ledge check; only a Ledge target sets it to something else.
		ledgeType = Ledge.Type.Platform;

		Platform platform = null;
		if (type == typeof(Platform)) {
			platform = (Platform)targetComponent;
			ledgeClimbCoroutine = StartCoroutine(LedgeClimbCoroutine(targetComponent.transform, GetLedgePos(platform.boxCollider)));
		} else if (type == typeof(CrumblingPlatform)) {
			platform = (CrumblingPlatform)targetComponent;
			ledgeClimbCoroutine = StartCoroutine(LedgeClimbCoroutine(targetComponent.transform, GetLedgePos(platform.boxCollider)));
		} else if (type == typeof(PressurePlate)) {
			platform = (PressurePlate)targetComponent;
			ledgeClimbCoroutine = StartCoroutine(LedgeClimbCoroutine(targetComponent.transform, GetLedgePos(platform.boxCollider)));
		} else if (type == typeof(SpikePlatform)) {
			platform = (SpikePlatform)targetComponent;
			ledgeClimbCoroutine = StartCoroutine(LedgeClimbCoroutine(targetComponent.transform, GetLedgePos(platform.boxCollider)));
		} else if (type == typeof(Ledge)) {
			Ledge ledge = (Ledge)targetComponent;
			ledgeClimbCoroutine = StartCoroutine(LedgeClimbCoroutine(targetComponent.transform, GetLedgePos(ledge.boxCollider), ledge.type));
			wallLedgeGrab = true;
			ledgeType = ledge.type;
		} else if (type == typeof(Trampoline)) {
			platform = (Trampoline)targetComponent;
			ledgeClimbCoroutine = StartCoroutine(LedgeClimbCoroutine(targetComponent.transform, GetLedgePos(platform.boxCollider)));
		} else if (type == typeof(Block)) {
			Block block = (Block)targetComponent;
			ledgeClimbCoroutine = StartCoroutine(LedgeClimbCoroutine(block.transform, GetLedgePos(block.boxCollider)));
			wallLedgeGrab = true;
		}
		// A platform belonging to a block counts as a wall grab, like grabbing a Block or Ledge
		// directly.
		if (platform && platform.parentBlock) {
			wallLedgeGrab = true;
		}

		// Half ledges skip the hang animation; wall grabs set a look direction per ledge type
		// (forward, up or away) unless Boy manual ledge jumping is on and allow jumping after 0.12
		// s, while empty grabs wait 0.5 s.
		if (!halfLedge) {
			if (wallLedgeGrab) {
				switch (ledgeType) {
				case Ledge.Type.Platform:
					animator.SetTrigger("WallLedgeGrab");
					if (Var.controlsMode == ControlsMode.Runner || !Var.manualLedgeJumping) {
						animator.SetFloat("LookX", 1);
						animator.SetFloat("LookY", 0);
					}
					break;
				case Ledge.Type.JumpUp:
					animator.SetTrigger("WallLedgeGrab");
					if (Var.controlsMode == ControlsMode.Runner || !Var.manualLedgeJumping) {
						animator.SetFloat("LookX", 0);
						animator.SetFloat("LookY", 1);
					}
					break;
				case Ledge.Type.JumpAway:
					animator.SetTrigger("WallLedgeGrab");
					if (Var.controlsMode == ControlsMode.Runner || !Var.manualLedgeJumping) {
						animator.SetFloat("LookX", -1);
						animator.SetFloat("LookY", 0);
					}
					break;
				}
				jumpLockTimer = 0.12f;
			} else {
				animator.SetTrigger("GrabLedgeEmpty");
				jumpLockTimer = 0.5f;
			}
		}

		Vibration.Impact(0, false);
		if (wallLedgeGrab) {
			Audio.PlayClip(The.sounds.ledgeGrab, volume);
		} else {
			Audio.PlayClip(The.sounds.ledgeGrabEmpty, volume);
		}

		// Animator sync
		animator.SetBool("Grounded", false);
	}

	/// <summary>
	/// Top corner of the collider box on the near side: centre x minus half width plus 0.4 along
	/// the direction multiplier, at the box top. Centre x 10, width 4 and multiplier 1 give x 7.6.
	/// </summary>
	Vector3 GetLedgePos (BoxCollider coll) {
		Vector3 c = coll.transform.position + coll.center;
		Vector3 s = coll.size * 0.5f;
		return new Vector3(c.x - (s.x + 0.4f) * GetDirMult(), c.y + s.y, c.z);
	}

	/// <summary>
	/// Runs a grab to completion: slides onto the hang position over attachDur, waits in the hang
	/// loop for input, then climbs onto the top or jumps. ReleaseLedge can stop it at any yield,
	/// which skips the cleanup at the end.
	/// </summary>
	IEnumerator LedgeClimbCoroutine (Transform grabbedTransform, Vector3 ledgePos, Ledge.Type ledgeType = Ledge.Type.Platform) {
		float attachDur = 0.125f;
		const float grabUpOffset = 3;
		Vector3 startPos = transform.position;
		// Hang position puts the pivot 3 below the ledge top at the ledge's x.
		Vector3 endPos = new Vector3(ledgePos.x, ledgePos.y - grabUpOffset, ledgePos.z);
		float dirMult = GetDirMult();
		// A full climb moves one unit along the direction multiplier and 3 up from the hang
		// position.
		Vector3 ledgeEndOffset = new Vector3(dirMult, 3, 0);

		// Half ledges end half a unit past the edge at ledge height, with a longer 0.225 s attach
		// and no hang.
		if (halfLedge) {
			SwitchGroundState();
			animator.SetTrigger("HalfLedgeClimb");

			ledgeEndOffset = new Vector3(dirMult * 0.5f, 0, 0);
			endPos = new Vector3(ledgePos.x + ledgeEndOffset.x, ledgePos.y, ledgePos.z);

			attachDur = 0.225f;
		} else {
			animator.SetBool("LedgeGrab", true);
		}

		// Kept relative to the grabbed object so every target follows it if it moves during the
		// grab.
		Vector3 endPosOffset = endPos - grabbedTransform.position;

		Instantiate(The.prefabs.ledgeGrabParticles, ledgePos + new Vector3(dirMult * 0.5f, 0, 0), Quaternion.identity);

		// Attach to ledge
		float t = 0;
		// Lerps towards a target recomputed each step; Lerp clamps t above 1, so the last step
		// lands on the target. At 0.125 s and a 0.02 s step this takes 7 steps.
		while (t < 1) {
			t += Time.fixedDeltaTime / attachDur;
			Vector3 goalPos = grabbedTransform.position + endPosOffset;
			if (halfLedge) {
				// Half ledges add the end offset here, so the attach slide already ends at the
				// climb end point.
				goalPos = grabbedTransform.position + endPosOffset + ledgeEndOffset;
			}
			transform.position = Vector3.Lerp(startPos, goalPos, t);
			LedgeGrabFloorDetection();
			yield return new WaitForFixedUpdate();
		}
		bool climbing = false;
		bool jumped = false;
		// Hang loop, skipped for half ledges; it ends when the state leaves LedgeGrab, a climb is
		// chosen, or a break exits after a jump or release.
		while (state == State.LedgeGrab && !climbing && !halfLedge) {
			//Keep adjusting to platform size
			LedgeGrabFloorDetection();
			// Automatic ledge handling: a fresh jump press climbs a Platform ledge or jumps up or
			// away by ledge type.
			if (Var.controlsMode == ControlsMode.Runner || !Var.manualLedgeJumping) {
				if (pressingJump && jumpButtonReleased) {
					switch (ledgeType) {
					case Ledge.Type.Platform:
						climbing = true;
						break;
					case Ledge.Type.JumpUp:
						LedgeJumpUp();
						jumped = true;
						break;
					case Ledge.Type.JumpAway:
						LedgeJumpAway();
						jumped = true;
						break;
					}
				}
			} else {
				//Boy manual controls - jumping onto ledges
				if (jumpButtonReleased) {
					// Boy manual scheme on a jump ledge or wall: the stick picks the jump; inside
					// the dead zone a press climbs a wall Platform ledge and jumps up anywhere
					// else.
					if (ledgeType == Ledge.Type.JumpAway || ledgeType == Ledge.Type.JumpUp || wallLedgeGrab) {
						jumpTargetting = The.controlsUI.analogVec.magnitude > analogDeadzone;
						if (pressingJump) {
							if (!jumpTargetting) {
								if (wallLedgeGrab && ledgeType == Ledge.Type.Platform) {
									climbing = true;
									break;
								} else {
									LedgeJumpUp();
									jumped = true;
								}
							} else {
								// Analog select
								if (Mathf.Abs(The.controlsUI.analogVec.x) > 0.2f) {
									// A stick pointing away from the wall (against the facing)
									// jumps that way; otherwise pointing up, or any direction with
									// the X d-pad shape, climbs or jumps up, and pointing down
									// lets go.
									if (The.controlsUI.analogVec.x < 0 && direction == Direction.Right || The.controlsUI.analogVec.x > 0 && direction == Direction.Left) {
										LedgeJumpDirection(The.controlsUI.analogVec);
									} else {
										if (The.controlsUI.analogVec.y > 0 || Var.dPadShape == DPadShape.X) {
											if (wallLedgeGrab && ledgeType == Ledge.Type.Platform) {
												climbing = true;
												break;
											} else {
												LedgeJumpUp();
											}
										} else {
											ReleaseLedge(true);
										}
										jumped = true;
									}
								} else {
									if (The.controlsUI.analogVec.y > 0 || Var.dPadShape == DPadShape.X) {
										if (wallLedgeGrab && ledgeType == Ledge.Type.Platform) {
											climbing = true;
											break;
										} else {
											LedgeJumpUp();
										}
										jumped = true;
									} else {
										ReleaseLedge(true);
										jumped = true;
									}
								}
							}
							// Any handled press leaves the hang loop here.
							break;
						}
					} else {
						// Empty grab in manual mode: jump climbs and down drops.
						jumpTargetting = false;
						if (pressingJump) {
							climbing = true;
							break;
						} else if (pressingDown) {
							ReleaseLedge(true);
							break;
						}
					}
				}
			}
			yield return new WaitForFixedUpdate();
		}
		// Unless a jump already happened, a chosen climb or a half ledge now runs the climb
		// motion.
		if (!jumped) {
			if (climbing || halfLedge) {
				if (!grabbedObject) {
					ReleaseLedge(false);
				}
				jumpButtonReleased = false;
				manualJump = false;
				climbingLedge = true;
				jumpTargetting = false;
				animator.SetFloat("LookX", 0);
				animator.SetFloat("LookY", 0);

				switch (ledgeType) {
				case Ledge.Type.Platform:
					// The climb lasts 0.6 s, or 0.4 s for a half ledge, with the body kinematic
					// throughout so physics does not move it.
					float dur = 0.6f;
					isKinematic = true;
					if (!halfLedge) {
						animator.SetTrigger("LedgeClimb");
						animator.SetBool("LedgeGrab", false);
						Audio.PlayClip(The.sounds.ledgeClimb, volume);
					} else {
						dur = 0.4f;
					}

					animator.SetBool("Grounded", true);

					The.gameCamera.SwitchType(GameCamera.Type.Normal, true);

					t = 0;
					grounded = true;
					while (t < 1) {
						if (!grabbedObject) {
							ReleaseLedge(false);
						}
						t += Time.fixedDeltaTime / dur;
						startPos = grabbedTransform.position + endPosOffset;
						endPos = grabbedTransform.position + endPosOffset + ledgeEndOffset;
						if (!halfLedge) {
							// Full climb: the root follows the lerp with a sideways sine bulge of
							// up to 0.25 units against the direction multiplier at mid-climb,
							// while the graphics stay pinned at the hang point for the climb
							// animation to move.
							transform.position = Vector3.Lerp(startPos, endPos, t) + new Vector3(-dirMult * Mathf.Sin(Mathf.PI * t) * 0.25f, 0, 0);
							graphics.position = startPos;
						} else {
							// Half ledge: the root snaps to the end point each step and the
							// graphics stay on the root.
							transform.position = endPos;
							graphics.localPosition = Vector3.zero;
						}
						yield return new WaitForFixedUpdate();
					}
					transform.position = endPos;
					graphics.localPosition = Vector3.zero;
					velocity.y = 0;
					isKinematic = false;

					// After a half ledge Runner resumes at half of maxSpeed so the run continues
					// without a stop.
					if (halfLedge) {
						if (Var.controlsMode == ControlsMode.Runner) {
							velocity.x = dirMult * maxSpeed * 0.5f;
							animator.Play("Run", 0, 0f);
						}
					} else {
						animator.Play("Null", 1);
					}

					SwitchGroundState();
					// Runner goes on running and Boy stands.
					switch (Var.controlsMode) {
					case ControlsMode.Runner:
						SwitchState(State.Running);
						break;
					case ControlsMode.Boy:
						SwitchState(State.Standing);
						break;
					}
					break;
				case Ledge.Type.JumpUp:
					LedgeJumpUp();
					break;
				case Ledge.Type.JumpAway:
					LedgeJumpAway();
					break;
				}
			}
		}
		// Runs on every path that reaches the end, including after jumps.
		climbingLedge = false;
		graphics.localPosition = Vector3.zero;
		animator.SetBool("LedgeGrab", false);
	}

	/// <summary>
	/// Casts down from the centre for half the collider height against solid layers; a Platform
	/// underneath ends the grab and puts the feet on its surface, so hanging over a floor turns
	/// into standing.
	/// </summary>
	void LedgeGrabFloorDetection () {
		RaycastHit hitInfo;
		if (Physics.Raycast(GetWorldCenter(), Vector3.down, out hitInfo, boxCollider.size.y * 0.5f, The.gameLogic.solidLayers)) {
			Platform platform = hitInfo.collider.GetComponent<Platform>();
			if (platform) {
				ReleaseLedge(false);
				grounded = true;
				Vector3 pos = transform.position;
				pos.y = hitInfo.point.y;
				transform.position = pos;
			}
		}
			
	}

	/// <summary>
	/// Fades the jump bar's canvas group at 2 alpha per second, so from full it is gone in half a
	/// second.
	/// </summary>
	IEnumerator FadeOutJumpBar () {
		CanvasGroup jumpBarCanvas = The.gameUI.jumpBar.GetComponent<CanvasGroup>();
		while (jumpBarCanvas.alpha > 0) {
			jumpBarCanvas.alpha -= Time.deltaTime * 2;
			yield return null;
		}
	}

	#endregion

	#region Finishing

	/// <summary>
	/// Starts the exit sequence unless a cutscene is already running; a pending tutorial flag is
	/// cleared and the current time is stored in player prefs as a file-time string.
	/// </summary>
	public void StartEndLevel () {
		if (The.gameLogic.cutscene) {
			return;
		}
		if (Var.needsTutorial) {
			Var.needsTutorial = false;
			PlayerPrefs.SetString("lastSessionTime", DateTime.Now.ToFileTime().ToString());
			PlayerPrefs.Save();
		}
		StartCoroutine(ExitLevelSequence());
	}

	/// <summary>
	/// Marks a cutscene so FixedUpdate stops calling Controls, lets the player come down, runs them
	/// to the door's centre, then walks them up the stairs while fading colour and volume.
	/// </summary>
	IEnumerator ExitLevelSequence () {
		The.gameLogic.cutscene = true;
		// While airborne, horizontal speed decays at a rate of 3 per second and vertical speed
		// loses an extra 5 per second.
		while (!grounded) {
			velocity.x -= velocity.x * 3 * Time.deltaTime;
			velocity.y -= 5 * Time.deltaTime;
			yield return null;
		}
		SwitchState(State.Running);

		bool reachedCenter = false;
		// Runs in the facing direction until the door's x is crossed, turning towards the door
		// each frame until then.
		while (!reachedCenter) {
			switch (direction) {
			case Direction.Right:
				if (transform.position.x > The.finishDoor.transform.position.x) {
					reachedCenter = true;
				}
				break;
			case Direction.Left:
				if (transform.position.x < The.finishDoor.transform.position.x) {
					reachedCenter = true;
				}
				break;
			}
			MoveInDirection(direction);
			if (!reachedCenter) {
				if (transform.position.x < The.finishDoor.transform.position.x) {
					SetDirection(Direction.Right, false);
				} else {
					SetDirection(Direction.Left, false);
				}
			}
			yield return null;
		}

		if (weaponDrawn) {
			HolsterWeapon(true);
		}

		// Snaps onto the door, faces in and goes kinematic so physics does not disturb the
		// scripted walk.
		transform.position = The.finishDoor.transform.position;

		velocity = Vector2.zero;

		SetDirection(Direction.In, false);
		SwitchState(State.Running);
		isKinematic = true;

		float t = 0;
		Vector3 origPos = transform.position;
		// Door to stairs start takes about 0.29 s at 3.5 per second, then stairs start to end
		// takes 0.4 s while colour blends to the background colour and volume goes from 1 to 0.
		while (t < 1) {
			t += 3.5f * Time.deltaTime;
			transform.position = Vector3.Lerp(origPos, The.finishDoor.stairsStart.position, t);
			yield return null;
		}
		t = 0;
		Renderer[] rends = GetComponentsInChildren<Renderer>();
		Color col = Color.white;
		while (t < 1) {
			t += 2.5f * Time.deltaTime;
			transform.position = Vector3.Lerp(The.finishDoor.stairsStart.position, The.finishDoor.stairsEnd.position, t);
			col = Color.Lerp(Color.white, The.world.palette.backgroundColor, t);
			volume = Mathf.Lerp(1, 0, t);
			foreach (Renderer rend in rends) {
				if (!rend) {
					continue; // null material prevention
				}
				foreach (Material mat in rend.materials) {
					mat.SetColor("_Color", col);
				}
			}
			yield return null;
		}

		animator.SetBool("Running", false);
		SwitchState(State.Standing);
	}

	#endregion

	#region Reviving

	/// <summary>
	/// Adds player resets to the base revive and plays ReviveSequence, which clears reviving again
	/// at its end.
	/// </summary>
	public override void Revive () {
		base.Revive();

		reviving = true;
		fallDeathSpin = 0;

		#region Other
		jumpedFromLedge = false;

		The.gameCamera.targetSwitchT = 0;
		The.gameCamera.SwitchType(GameCamera.Type.Normal, false);

		StartCoroutine(ReviveSequence());
		#endregion
	}

	/// <summary>
	/// Hides the body 3 units behind the spawn point, plays the pre-spawn effect after 0.2 s, shows
	/// it after another 0.6 s, then runs the graphics forward at 5 units per second until they
	/// reach the root (0.6 s for 3 units) before unlocking.
	/// </summary>
	IEnumerator ReviveSequence () {
		#region Start revive
		isKinematic = true;
		graphics.position = transform.position + new Vector3(-3, 0, 0);
		graphics.gameObject.SetActive(false);
		shadow.gameObject.SetActive(false);
		yield return new WaitForSeconds(0.2f);
		Audio.PlayClip(The.resources.sounds.respawn, 1);
		Instantiate(The.resources.prefabs.preSpawnEffect, graphics.position, Quaternion.identity);
		yield return new WaitForSeconds(0.6f);
		graphics.gameObject.SetActive(true);
		shadow.gameObject.SetActive(true);
		StartCoroutine(ReviveFlash());
		Instantiate(The.resources.prefabs.spawnEffect, graphics.position, Quaternion.identity);
		#endregion

		SetDirection(Direction.Right, false);
		SwitchState(State.Standing);
		animator.SetBool("Running", true);
		while (graphics.position.x < transform.position.x) {
			graphics.position += new Vector3(5, 0, 0) * Time.deltaTime;
			yield return null;
		}
		graphics.localPosition = Vector3.zero;
		isKinematic = false;
		locked = false;
		reviving = false;
		SwitchGroundState();

		// Boy stops the running animation after the run-in; Runner keeps running.
		switch (Var.controlsMode) {
		case ControlsMode.Runner:
			break;
		case ControlsMode.Boy:
			animator.SetBool("Running", false);
			StopRunningAnimation();
			break;
		}
	}

	/// <summary>
	/// Sets a blue rim colour, then over one second fades the rim multiplier from 3 to 0 and raises
	/// rim power from 0 to 1.
	/// </summary>
	IEnumerator ReviveFlash () {
		SkinnedMeshRenderer[] rends = GetComponentsInChildren<SkinnedMeshRenderer>();
		float t = 0;
		foreach (SkinnedMeshRenderer rend in rends) {
			rend.material.SetColor("_RimColor", new Color(0.3f, 0.55f, 1f, 1));
		}
		while (t < 1) {
			t += Time.deltaTime;
			foreach (SkinnedMeshRenderer rend in rends) {
				rend.material.SetFloat("_RimMultiplier", Mathf.Lerp(3, 0, t));
				rend.material.SetFloat("_RimPower", Mathf.Lerp(0, 1, t));
			}
			yield return null;
		}
	}

	#endregion

	#region Breaths & Falls & Landings

	public override void SnapToPosition (Vector3 newPos) {
		base.SnapToPosition(newPos);
		// The camera snaps as well, so a teleport shows no camera pan.
		The.gameCamera.SnapToTarget();
	}

	/// <summary>
	/// Ignores a death of the same type as the current deathType, and any death while dead when
	/// onlyIfAlive is set; otherwise runs the base death, stops an attack in progress, plays the
	/// reaction for the type and ends the game with a death game-over.
	/// </summary>
	public override void Death (DeathType type, Transform deathTrans, bool onlyIfAlive = false, Pawn killerPawn = null) {
		if (!alive && onlyIfAlive) {
			return;
		}
		if (this.deathType == type) {
			return; // prevent repeated deaths of the same kind
		}
		base.Death(type, deathTrans, onlyIfAlive, killerPawn);
		if (attackCoroutine != null) {
			StopCoroutine(attackCoroutine);
		}

		switch (type) {
		case DeathType.Generic:
			break;
		case DeathType.Spikes:
			PlayVoiceClip(null);
			velocity = Vector2.zero;
			switch (trapDirection) {
			case Platform.Direction.Up:
				animator.SetTrigger("Spiked"); // up
				break;
			case Platform.Direction.Down:
				animator.SetTrigger("CeilingSpiked"); // down
				break;
			case Platform.Direction.Left:
			case Platform.Direction.Right:
				animator.SetTrigger("WallSpiked"); // side
				break;
			}
			break;
		case DeathType.Slicer:
			break;
		case DeathType.Landing:
			break;
		case DeathType.Falling:
			PlayVoiceClip(The.sounds.falling);
			break;
		case DeathType.Fight:
			EnableRagdoll(0f);
			if (killerPawn) {
				// The sign of the killer's offset flips the x force, so the ragdoll is pushed away
				// from the killer and upward.
				ragdoll.SetForce(Mathf.Sign(killerPawn.transform.position.x - transform.position.x) * new Vector3(UnityEngine.Random.Range(-8, -9), UnityEngine.Random.Range(10, 12), 0), new Vector3(0, 20, 0));
			}
			Audio.PlayClip(The.sounds.pawnSlashed, 1);
			break;
		}

		The.gameLogic.GameOver(GameOverType.Death);
	}

	public override void StartFalling () {
		base.StartFalling();

		animator.SetTrigger("StartFalling");
	}

	/// <summary>
	/// Acts only when grounded: clears ledge flags, then rolls keep running, Runner runs unless
	/// something solid is within 1 unit ahead, and Boy stops only when no direction is pressed.
	/// </summary>
	public override void SwitchGroundState () {
		if (!grounded) {
			return;
		}
		jumpedFromLedge = false;
		wallLedgeGrab = false;
		if (roll) {
			SwitchState(State.Running);
		} else {
			if (Var.controlsMode == ControlsMode.Runner) {
				if (!IsSolidInFront(1, true)) {
					SwitchState(State.Running);
				} else {
					SwitchState(State.Standing);
				}
			} else if (!pressingLeft && !pressingRight) {
				StopRunning();
			}
		}
	}

	/// <summary>
	/// The skid animation and sound play only when stopping from a run faster than 6.
	/// </summary>
	public override void StopRunning () {
		if (!grounded) {
			return;
		}
		if (state == State.Running && Mathf.Abs(velocity.x) > 6) {
			StopRunningAnimation();
		}
		SwitchState(State.Standing);
		base.StopRunning();
	}

	void StopRunningAnimation () {
		Audio.PlayClip(The.resources.sounds.skid, 1);
		animator.SetTrigger("StopRunning");
	}

	#endregion

	#region Jumping & Falling

	/// <summary>
	/// Blocked when dead, kinematic, locked, airborne off a ledge or still rising. Moving slower
	/// than 2 with a wall within 1 unit, or forceUp, starts the delayed up-jump; otherwise a
	/// generic jump that sets a moving player to full speed along the direction multiplier.
	/// </summary>
	public void PlayerJump (bool forceUp = false) {
		if (!alive || isKinematic || locked || (!grounded && state != State.LedgeGrab) || velocity.y > 0) {
			return;
		}
		if ((Mathf.Abs(velocity.x) < 2 && IsSolidInFront(1, false)) || forceUp) {
			StartCoroutine(UpJumpSequence());
		} else {
			Jump(genericJumpHeight, JumpType.Generic, true, false);
			if (Mathf.Abs(velocity.x) > 2) {
				velocity.x = maxSpeed * GetDirMult();
			}
		}
		jumpButtonReleased = false;
	}

	/// <summary>
	/// Jump up from a ledge with the ledge height; jumpStartDirection becomes the opposite of the
	/// facing and horizontal speed is 4 along the direction multiplier.
	/// </summary>
	void LedgeJumpUp () {
		isKinematic = false;
		jumpedFromLedge = true;
		Jump(ledgeJumpHeight, JumpType.Up, true, false);
		if (direction == Direction.Left) {
			jumpStartDirection = Direction.Right;
		} else {
			jumpStartDirection = Direction.Left;
		}
		velocity.x = GetDirMult() * 4;

		CreateJumpEffect(GetWorldCenter());

		jumpButtonReleased = false;
	}

	/// <summary>
	/// Wall jump: records the facing before turning around, moves 0.2 off the wall and sets full
	/// speed in the new direction.
	/// </summary>
	void LedgeJumpAway () {
		isKinematic = false;
		jumpedFromLedge = true;
		Jump(ledgeJumpHeight, JumpType.Ledge, true, false);
		jumpStartDirection = direction;
		TurnAround();
		switch (direction) {
		case Direction.Right:
			transform.position += new Vector3(0.2f, 0, 0);
			velocity.x = maxSpeed;
			break;
		case Direction.Left:
			transform.position += new Vector3(-0.2f, 0, 0);
			velocity.x = -maxSpeed;
			break;
		}

		CreateJumpEffect(GetWorldCenter());

		jumpButtonReleased = false;
	}

	/// <summary>
	/// Starts a wall jump, then for the XY d-pad reshapes velocity from the stick: upward aims
	/// scale by ledgeJumpHeight with y clamped to 15..17.6, other aims scale by maxSpeed with y set
	/// to 5; x is clamped to maxSpeed. Stick (-0.6, 0.8) gives (-10.56, 14.08), and y clamps to 15.
	/// </summary>
	void LedgeJumpDirection (Vector2 jumpDir) {
		LedgeJumpAway();
		switch (Var.dPadShape) {
		case DPadShape.X:
			jumpDir.y = 1; // force up
			break;
		case DPadShape.XY:
			if (jumpDir.y > 0) {
				velocity = jumpDir * ledgeJumpHeight;
				velocity.y = Mathf.Clamp(velocity.y, 15, ledgeJumpHeight);
			} else {
				velocity = jumpDir * maxSpeed;
				velocity.y = 5;
			}
			break;
		}
		velocity.x = Mathf.Clamp(velocity.x, -maxSpeed, maxSpeed);
	}

	/// <summary>
	/// Locks the player for a 0.25 s crouch in which forward or backward input can turn them, then
	/// jumps straight up if idle or backing into a wall within 0.8, or else jumps at full speed in
	/// the chosen direction.
	/// </summary>
	IEnumerator UpJumpSequence () {
		#region Start
		locked = true;
		animator.SetTrigger("PrepareJumpUp");

		float t = 0;
		while (t < 1) {
			t += Time.deltaTime / 0.25f;
			if (pressingForwards) {
				SetDirection(direction, false);
			} else if (pressingBackwards) {
				SetDirection(GetOppositeDirection(), false);
			}
			yield return null;
		}
		#endregion
		#region End
		locked = false;
		// Reads as no input, or backwards with a wall ahead, since && binds tighter than ||.
		if (!pressingForwards && !pressingBackwards || pressingBackwards && IsSolidInFront(0.8f, true)) {
			// Idle or hitting a wall
			Jump(genericJumpHeight, JumpType.Up, true, false);
		} else {
			// Moving in direction
			if (pressingForwards) {
				SetDirection(direction, false);
			} else if (pressingBackwards) {
				SetDirection(GetOppositeDirection(), false);
			}

			velocity.x = maxSpeed * GetDirMult();
			Jump(genericJumpHeight, JumpType.Generic, true, false);
		}
		#endregion
	}

	/// <summary>
	/// Any facing other than Left, such as In, gives Left.
	/// </summary>
	Direction GetOppositeDirection () {
		if (direction == Direction.Left) {
			return Direction.Right;
		}
		return Direction.Left;
	}

	/// <summary>
	/// Same guards as the base, with forced allowing a jump from the air; resets flip, targetting
	/// and wall grab state, plays the jump sound and picks the trigger by jump type. grounded is
	/// read before the base jump, so the jump effect spawns only on take-off from the ground.
	/// </summary>
	public override void Jump (float jumpHeight, JumpType type, bool isManual = false, bool forced = false) {
		if (!alive || isKinematic || locked || (!grounded && state != State.LedgeGrab && !forced)) {
			return;
		}

		bool startingOnGround = grounded;

		holdingJumpTime = 0;
		flipped = false;
		jumpTargetting = false;
		wallLedgeGrab = false;
		Audio.PlayClip(The.sounds.jump, volume);
		base.Jump(jumpHeight, type, isManual, forced);

		animator.SetFloat("PanicAmount", 0);

		switch (type) {
		case JumpType.None:
			break;
		case JumpType.Generic:
			animator.SetTrigger("Jump"); // generic
			break;
		case JumpType.Up:
			if (jumpedFromLedge) {
				animator.SetTrigger("JumpUpLedge");
			} else {
				animator.SetTrigger("JumpUp");
			}
			break;
		case JumpType.Ledge:
			SetDirection(direction, true);
			animator.SetTrigger("WallJump"); // left and right
			break;
		case JumpType.Panic:
			break;
		case JumpType.Trampoline:
			animator.SetTrigger("TrampolineJump");
			// Marks the trampoline fall as panic for the in-air blend; Land clears it.
			panicFall = true;
			break;
		}

		animator.SetBool("Grounded", false);
			
		if (startingOnGround) {
			CreateJumpEffect(transform.position);
		}
	}

	/// <summary>
	/// Replaces any previous trail with a new one parented to the player.
	/// </summary>
	public override void CreateJumpEffect (Vector3 pos) {
		base.CreateJumpEffect(pos);
		StopJumpTrail();
		jumpTrail = Instantiate(The.prefabs.jumpTrail, transform.position, Quaternion.identity);
		jumpTrail.transform.SetParent(transform);
	}

	/// <summary>
	/// Acts only while a grab coroutine exists and the state is LedgeGrab: stops the coroutine,
	/// resets grab flags, sets a 0.25 s cooldown before the next grab, zeroes velocity and puts the
	/// player in the air.
	/// </summary>
	public void ReleaseLedge (bool stopAirMove, bool stopAnimation = false) {
		if (ledgeClimbCoroutine == null || state != State.LedgeGrab) {
			return;
		}
		StopCoroutine(ledgeClimbCoroutine);
		animator.SetBool("LedgeGrab", false);
		animator.SetBool("Grounded", false);
		graphics.localPosition = Vector3.zero;
		if (stopAnimation && climbingLedge) {
			animator.Play("Null", 1);
		}
		jumpTargetting = false;
		ledgeGrabCooldown = 0.25f;
		climbingLedge = false;
		isKinematic = false;
		grounded = false;
		velocity = Vector2.zero;
		SwitchState(State.InAir);
	}

	/// <summary>
	/// Detaches the trail and stops its emitters, so existing particles finish in place instead of
	/// following the player.
	/// </summary>
	private void StopJumpTrail () {
		if (!jumpTrail) {
			return;
		}
		jumpTrail.transform.SetParent(null);
		foreach (ParticleSystem psys in jumpTrail.particleSystems) {
			psys.Stop();
		}
		jumpTrail = null;
	}

	/// <summary>
	/// Resets jump flags with a 0.05 s jump lock, then picks a landing: a pending falling death
	/// plays the death landing and ragdoll; otherwise panic and trampoline jumps roll unless
	/// landing on a trampoline, a drawn weapon after a generic jump slashes, and other landings are
	/// graded by vertical speed.
	/// </summary>
	public override void Land () {
		bool trampolineLand = false;
		jumpLockTimer = 0.05f;
		panicFall = false;
		flipJump = false;
		flipped = false;
		jumpTargetting = false;
		wallLedgeGrab = false;
		bool isSolidInFront = IsSolidInFront(0.9f, true);
		if (currentPlatform is Trampoline) {
			trampolineLand = true;
		}
		if (deathType == DeathType.Falling) {
			animator.SetBool("Grounded", false);
			PlayVoiceClip(null);
			animator.SetTrigger("FallDeath");
			CreateHardLandParticles();
			Audio.PlayClip(The.sounds.landDeath, volume);
			EnableRagdoll(0.25f);
		} else {
			switch (jumpType) {
			case JumpType.None:
				break;
			case JumpType.Generic:
				break;
			case JumpType.Up:
				break;
			case JumpType.Ledge:
				break;
			case JumpType.Panic:
				if (!trampolineLand) {
					Roll();
				}
				break;
			case JumpType.Trampoline:
				if (!trampolineLand) {
					Roll();
				}
				break;
			}
			if (!roll) {
				bool soft = false;
				if (weaponDrawn && jumpType == JumpType.Generic) {
					// Attack on the ground
					Audio.PlayClip(The.sounds.landSoft, volume);
					CreateSoftLandParticles();
					Attack(true, AttackType.GroundSlash);
				} else {
					// Below -28 with horizontal speed over 5 rolls; -18 to -28, or slower
					// sideways, is a hard landing with particles; -16 to -18 is soft with the
					// hard-landing animation; -2 to -16 is soft; above -2 plays no landing effect.
					// Landing at -20 gives hard particles.
					if (velocity.y < -16) {
						//Hard land
						if (velocity.y < -18) {
							if (velocity.y < -28 && Mathf.Abs(velocity.x) > 5 && !trampolineLand) {
								Audio.PlayClip(The.sounds.landHard, volume);
								Roll();
							} else {
								CreateHardLandParticles();
								Audio.PlayClip(The.sounds.landHard, volume);
							}
						} else {
							soft = true;
						}
						if (!roll) {
							animator.SetTrigger("HardLandingRun");
							if (!isSolidInFront) {
								animator.CrossFade("Run", 0.2f, 0, 0.55f);
							}
						}
					} else if (velocity.y < -2) {
						soft = true;
						animator.SetBool("Grounded", true);
						if (!isSolidInFront) {
							if (speedXAmount > 0.5f && (Var.controlsMode == ControlsMode.Runner || pressingLeft || pressingRight)) {
								animator.CrossFade("Run", 0.2f, 0, 0.55f);
							} else {
								SwitchGroundState();
							}
							animator.SetTrigger("Land");
						}
					}
					if (soft) {
						CreateSoftLandParticles();
						Audio.PlayClip(The.sounds.landSoft, volume);
					}
				}
			}

			// The camera returns to Normal only when no trigger is active, so a camera lock stays
			// in place.
			if (currentTrigger == null) {
				The.gameCamera.SwitchType(GameCamera.Type.Normal, true);
			}
		}
		base.Land();
		// A game over forces standing after the base landing.
		if (The.gameLogic.mode == GameMode.GameOver) {
			SwitchState(State.Standing);
		}
	}

	/// <summary>
	/// One flip per jump: ignored while rolling or already flipped; Jump and Land reset flipped.
	/// </summary>
	public void Flip () {
		if (roll) {
			return;
		}
		if (flipped) {
			return;
		}
		flipped = true;
		animator.SetTrigger("Flip");
		Audio.PlayClip(The.sounds.jump, volume);
	}

	public void Roll () {
		if (roll) {
			return;
		}
		roll = true;
		CreateHardLandParticles();
		Audio.PlayClip(The.sounds.roll, volume);
		StartCoroutine(RollSequence());
	}

	/// <summary>
	/// Forced run in the facing direction for 0.4 s (2.5 per second); roll stays true throughout,
	/// which Land and SwitchGroundState read.
	/// </summary>
	IEnumerator RollSequence () {
		float t = 0;
		float multDir = GetDirMult();

		roll = true;
		animator.SetTrigger("Roll");
		animator.CrossFade("Run", 0.2f, 0, 0.25f);
		SwitchState(State.Running);
		animator.SetBool("Running", true);
		while (t < 1) {
			t += Time.deltaTime * 2.5f;
			MoveInDirection(direction);
			yield return null;
		}
		roll = false;
	}

	/// <summary>
	/// Particle x velocity is 50 to 60 percent of the landing horizontal speed, so the dust trails
	/// the movement.
	/// </summary>
	void CreateSoftLandParticles () {
		GameEffect radial = Instantiate(The.prefabs.landSoftParticles, transform.position, Quaternion.identity);
		ParticleSystem.VelocityOverLifetimeModule velMod = radial.particleSystems[0].velocityOverLifetime;
		velMod.x = new ParticleSystem.MinMaxCurve(velocity.x * 0.5f, velocity.x * 0.6f);
	}

	/// <summary>
	/// Same as the soft landing, at 60 to 70 percent of horizontal speed.
	/// </summary>
	void CreateHardLandParticles () {
		GameEffect radial = Instantiate(The.prefabs.landHardParticles, transform.position, Quaternion.identity);
		ParticleSystem.VelocityOverLifetimeModule velMod = radial.particleSystems[0].velocityOverLifetime;
		velMod.x = new ParticleSystem.MinMaxCurve(velocity.x * 0.6f, velocity.x * 0.7f);
	}

	#endregion

	#region Attack

	/// <summary>
	/// Skipped while attacking unless forced, and any running attack coroutine is restarted.
	/// Grounded generic attacks draw the weapon and use the running or standing attack timings, the
	/// standing one also locking attacks for 0.6 s; in the air it only draws the weapon; a ground
	/// slash is the landing attack.
	/// </summary>
	public override void Attack (bool force = false, AttackType attackType = AttackType.Generic) {
		if (!force && attacking) {
			return;
		}
		base.Attack(force, attackType);

		SetAttackCooldown(1);

		if (weaponInstance) {
			weaponInstance.smoothRotation = false;
		}

		if (attackCoroutine != null) {
			StopCoroutine(attackCoroutine);
		}

		switch (attackType) {
		case AttackType.Generic:
			if (grounded) {
				if (pressingLeft || pressingRight) {
					if (!weaponDrawn) {
						DrawWeapon(false);
					}
					animator.SetTrigger("RunningAttack");
					attackCoroutine = StartCoroutine(AttackSequence(0.01f, 0.15f, 0.2f));
				} else {
					if (!weaponDrawn) {
						DrawWeapon(false);
					}
					animator.SetTrigger("Attack");
					attackLockTimer = 0.6f;
					attackCoroutine = StartCoroutine(AttackSequence(0.1f, 0.15f, 0.2f));
				}
			} else {
				// Draw weapon in air
				if (!weaponDrawn) {
					DrawWeapon(true);
				}
			}
			break;
		case AttackType.GroundSlash:
			if (!weaponDrawn) {
				DrawWeapon(false);
			}
			animator.SetTrigger("GroundSlash");
			if (!IsSolidInFront(0.9f, true)) {
				animator.CrossFade("Run", 0.2f, 0, 0.55f);
			}
			attackCoroutine = StartCoroutine(AttackSequence(0.01f, 0.09f, 0.08f));
			break;
		}
	}

	/// <summary>
	/// Swish, wait startDelay, turn the trail on, wait hitDelay, kill each living enemy whose
	/// centre is within 1.5 of a point 1.5 ahead of the player's centre, then fade the trail after
	/// fadeDelay and restore smooth weapon rotation 0.2 s later. The standing attack hits 0.25 s
	/// after it starts.
	/// </summary>
	IEnumerator AttackSequence (float startDelay, float hitDelay, float fadeDelay) {
		Audio.PlayClip(The.resources.sounds.swordSwish, 1);
		yield return new WaitForSeconds(startDelay);
		if (weaponInstance) {
			weaponInstance.trail.colorTint = Color.white;
			weaponInstance.trail.emit = true;
		}
		yield return new WaitForSeconds(hitDelay);

		Vector3 collisionPoint = GetWorldCenter() + new Vector3(GetDirMult() * 1.5f, 0, 0);
		if (The.gameLogic.enemies.Count > 0) {
			foreach (Enemy e in The.gameLogic.enemies) {
				if (e == null || !e.alive) {
					continue; // death
				}
				if (Vector3.Distance(e.GetWorldCenter(), collisionPoint) < 1.5f) {
					e.Death(Pawn.DeathType.Fight, e.transform, true);
				}
			}
		}

		yield return new WaitForSeconds(fadeDelay);
		if (weaponInstance) {
			weaponInstance.FadeOutTrail();
		}
		yield return new WaitForSeconds(0.2f);
		if (weaponInstance) {
			weaponInstance.smoothRotation = true;
		}
	}

	#endregion

	#region Trigger Events

	/// <summary>
	/// Only camera X-lock triggers have a player-specific effect, handing the trigger to the
	/// camera.
	/// </summary>
	public override void TriggerCollision (Trigger trig) {
		base.TriggerCollision(trig);

		switch (trig.type) {
		case Trigger.Type.Generic:
			break;
		case Trigger.Type.Pitfall:
			break;
		case Trigger.Type.Finish:
			break;
		case Trigger.Type.CameraXLock:
			// Camera lock
			The.gameCamera.SetTargetTrigger(trig);
			break;
		}
	}

	/// <summary>
	/// Null triggers are ignored; leaving a camera lock resets the camera only if the trigger asks
	/// for it.
	/// </summary>
	public override void LeaveTrigger (Trigger trig) {
		if (!trig) {
			return;
		}
		base.LeaveTrigger(trig);

		switch (trig.type) {
		case Trigger.Type.Generic:
			break;
		case Trigger.Type.Pitfall:
			break;
		case Trigger.Type.Finish:
			break;
		case Trigger.Type.CameraXLock:
			// Camera lock
			if (trig.resetCameraOnExit) {
				The.gameCamera.SwitchType(GameCamera.Type.Normal, true);
			}
			break;
		}
	}

	#endregion

	/// <summary>
	/// Gathers time on each call and saves a snapshot once the player is more than 1.5 units from
	/// the last saved position.
	/// </summary>
	void RecordPast () {
		timeSinceLastPastPoint += Time.deltaTime;
		if (Vector2.Distance(lastPointPos, transform.position) > 1.5f) {
			SavePastPoint();
		}
	}

	/// <summary>
	/// Order matters: the PastPoint constructor reads and resets the timer, then the current
	/// position becomes the new reference.
	/// </summary>
	public void SavePastPoint () {
		pastPoints.Add(new PastPoint());
		lastPointPos = transform.position;
	}

	/// <summary>
	/// Applies the saved skin for each body part, with a default for a missing name, and the saved
	/// weapon by name or else the default weapon.
	/// </summary>
	public override void SetupSkinElements () {
		#region Apply skin
		SetStartingSkin(Var.appliedHeadSkin, defaultHeadSkin);
		SetStartingSkin(Var.appliedTorsoSkin, defaultTorsoSkin);
		SetStartingSkin(Var.appliedLegSkin, defaultLegsSkin);
		#endregion
		#region Apply weapon
		if (Var.currentWeapon != null) {
			SetWeapon(The.resources.GetWeaponByName(Var.currentWeapon));
		} else {
			SetWeapon(The.gameLogic.defaultWeapon);
		}
		#endregion
	}

	/// <summary>
	/// Null or empty names fall back to the default skin.
	/// </summary>
	void SetStartingSkin (string loadedSkinName, BodySkin defaultSkin) {
		if (loadedSkinName != null && loadedSkinName != string.Empty) {
			ApplyBodySkin(The.resources.GetSkinElementByName(loadedSkinName), false);
		} else {
			ApplyBodySkin(defaultSkin, false);
		}
	}

	/// <summary>
	/// After the base applies the skin, its name for that body part is written to Var and saved, so
	/// every change, including the startup defaults, persists.
	/// </summary>
	public override void ApplyBodySkin (BodySkin targetElement, bool withEffect) {
		base.ApplyBodySkin(targetElement, withEffect);
		switch (targetElement.type) {
		case SkinElement.Type.Legs:
			Var.appliedLegSkin = legSkin.name;
			break;
		case SkinElement.Type.Torso:
			Var.appliedTorsoSkin = torsoSkin.name;
			break;
		case SkinElement.Type.Head:
			Var.appliedHeadSkin = headSkin.name;
			break;
		}
		Var.Save();
	}
}
