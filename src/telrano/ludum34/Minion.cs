/*
 * Moves one character along a circle around the world origin, one physics step at a time from
 * FixedUpdate. Horizontal motion rotates the position about the Y axis by MinionSpeed degrees per
 * second, then snaps it back to the radius held in SqrRadius. Followers speed up or slow down to
 * keep an angle of AngleFromHead to the head player, and are marked lost if they stay off that
 * angle too long or get too far away. Queued MinionAction objects fire when the character reaches
 * their point. Jumps, dashes and direction changes are driven by flags, and coroutines time the
 * dashes and slides and restore MinionSpeed when they end.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Tordabex.ObjectPool;
using DarkTonic.MasterAudio;
using DG.Tweening;


namespace telrano.ludum34
{
	/// <summary>
	/// Movement goes through CharacterController.Move so that its collision flags can drive the
	/// jump and landing states.
	/// </summary>
	[RequireComponent (typeof(CharacterController))]
	public class Minion : MonoBehaviour 
	{
		public Animator animator;

		/// <summary>
		/// Actions run in order: ProcessQueue only looks at the head, and the queue is cleared when
		/// the minion is captured or lost.
		/// </summary>
		[HideInInspector]
		public Queue<MinionAction> myActions = new Queue<MinionAction>();

		/// <summary>
		/// Angular speed in degrees per second around the Y axis; its sign sets the direction of
		/// travel.
		/// </summary>
		public float MinionSpeed
		{
			get;
			set;
		}


		[HideInInspector]
		public CharacterController controller
		{
			get;
			private set;
		}

		[HideInInspector]
		public float jumpStartingHeight;
		/// <summary>
		/// Starting as Descending means a new minion gets gravity until it lands.
		/// </summary>
		public JumpStages jumpStage = JumpStages.Descending;


		/// <summary>
		/// ///////////////////BOOLS
		/// </summary>
		[HideInInspector]
		public bool isMale = true;
		[HideInInspector]
		public bool stopped;

		/// <summary>
		/// Set once a descent has begun, so the ledge case in AdvancePlayer resets the jump state
		/// only once per fall.
		/// </summary>
		private bool falling;

		public bool jumping
		{
			get;
			set;
		}

		public bool dashing
		{
			get;
			set;
		}
		public bool dashedThisJump
		{
			get;
			set;
		}

		public float dashingTime;
		public float changingDirectionTime;

		private Vector3 moveVector;
		public float fallingTime;


		/// <summary>
		/// Target angle in degrees between this minion and the head player, measured from the
		/// origin; AdvancePlayer steers toward it.
		/// </summary>
		public float AngleFromHead
		{
			get;
			set;
		}

		/// <summary>
		/// Squared radius of the circle the minion is held on; AdvancePlayer takes its square root
		/// when snapping back onto the circle.
		/// </summary>
		public float SqrRadius
		{
			get;
			set;
		}

		public bool changingDirection
		{
			get;
			set;
		}

		/// <summary>
		/// FixedUpdate takes a new snapshot every 1.5 seconds; previousLastSafePos keeps the one
		/// before, and lastSafePosSaved is the timer in seconds.
		/// </summary>
		public Vector3 lastSafePos;
		public Vector3 previousLastSafePos;
		public float lastSafePosSaved;

		[HideInInspector]
		public bool hasTorch = true;
		/// <summary>
		/// Seconds spent past the recovery threshold; once it exceeds PeasantLostFailsafe the
		/// minion is marked lost.
		/// </summary>
		private float timeLost;
		private PlaySoundResult lostSound;


		public bool endingGoingToFinal;

		[SerializeField]
		private Collider lostPeasantPickupTrigger;
		[SerializeField]
		private Collider capturedPeasantPickupTrigger;
		[SerializeField]
		private GameObject trappedPost;

		[SerializeField]
		private PeasantStates peasantState;
		/// <summary>
		/// The setter does nothing when the value is unchanged, so each branch runs only on a real
		/// change of state. Captured and Lost both clear the action queue, so stale actions cannot
		/// fire later.
		/// </summary>
		public PeasantStates PeasantState
		{
			get
			{
				return this.peasantState;
			}
			set
			{
				if(peasantState != value)
				{
					peasantState = value;

					switch(peasantState)
					{
					case PeasantStates.Active:
						{
							capturedPeasantPickupTrigger.enabled = false;
							lostPeasantPickupTrigger.enabled = false;
							animator.SetBool("Lost", false);
							animator.SetBool("Trapped", false);
							trappedPost.SetActive(false);
							if(lostSound != null)
							{
								lostSound.ActingVariation.Stop();
								lostSound = null;
							}
						}
						break;
					case PeasantStates.Captured:
						{
							capturedPeasantPickupTrigger.enabled = true;
							animator.SetBool("Trapped", true);
							animator.SetBool("Lost", false);
							trappedPost.SetActive(true);
							myActions.Clear();
						}
						break;
					case PeasantStates.Lost:
						{
							lostPeasantPickupTrigger.enabled = true;
							animator.SetBool("Lost", true);
							animator.SetBool("Trapped", false);
							trappedPost.SetActive(false);
							myActions.Clear();
						}
						break;
					}
				}
			}
		}

		[SerializeField]
		private Light myLight;
		public Light TorchLight
		{
			get
			{
				return myLight;
			}
		}


		/// <summary>
		/// The state setter skips unchanged values, so the triggers for the serialized starting
		/// state have to be set directly here.
		/// </summary>
		void Awake()
		{
			controller = this.GetComponent<CharacterController>();
			changingDirection = false;
			jumping = false;
			dashing = false;
			dashedThisJump = false;

			switch(peasantState)
			{
			case PeasantStates.Active:
				{
					lostPeasantPickupTrigger.enabled = false;
					capturedPeasantPickupTrigger.enabled = false;
				}
				break;
			case PeasantStates.Captured:
				{
					lostPeasantPickupTrigger.enabled = false;
					capturedPeasantPickupTrigger.enabled = true;
				}
				break;
			case PeasantStates.Lost:
				{
					lostPeasantPickupTrigger.enabled = true;
					capturedPeasantPickupTrigger.enabled = false;
				}
				break;
			default:
				{
					lostPeasantPickupTrigger.enabled = false;
					capturedPeasantPickupTrigger.enabled = false;
				}
				break;
			}
		}

		/// <summary>
		/// The safe-position snapshot runs in every state, but queued actions and movement only run
		/// while Active, so Captured and Lost minions stay put.
		/// </summary>
		void FixedUpdate()
		{
			lastSafePosSaved += Time.fixedDeltaTime;
			if(lastSafePosSaved > 1.5f)
			{
				previousLastSafePos = lastSafePos;
				lastSafePos = transform.position;
				lastSafePosSaved = 0;
			}
			if(PeasantState == PeasantStates.Active)
			{
				ProcessQueue();
				AdvancePlayer();
			}
		}

		/// <summary>
		/// An action fires when the angle between the flattened position and its actionVector is
		/// under AngleTriggerDif. The minion is snapped onto the action point first. A false return
		/// leaves the action at the head, so it is retried and snapped again on the next step.
		/// </summary>
		void ProcessQueue()
		{
			if(myActions.Count>0)
			{
				MinionAction nextAction = myActions.Peek();
				Vector3 actionVector = nextAction.actionVector;

				float dif = Vector3.Angle(new Vector3(transform.position.x, 0, transform.position.z), actionVector);

				if(dif < Reference.control.AngleTriggerDif)
				{
					transform.position = new Vector3(actionVector.x, nextAction.actionY, actionVector.z);

					if(nextAction.PerformAction(this))
						myActions.Dequeue();
				}
			}
		}

		public void EnqueueAction(MinionAction action)
		{
			myActions.Enqueue(action);
		}
			
		public void StopPlayer()
		{
			stopped = true;
			animator.speed = 0f;
		}

		public void ResumePlayer()
		{
			stopped = false;
			animator.speed = 1f;
		}
			

		/// <summary>
		/// A grounded minion farther than the ultra-lost distance from the head player is lost at
		/// once. Otherwise the method works out an angular step and a vertical step and applies
		/// both in one Move call.
		/// </summary>
		public void AdvancePlayer()
		{
			if(stopped)
				return;
			
			Vector3 pos = transform.position;
			Vector3 headPos = Reference.headPlayer.transform.position;

			Vector3 vectorDif = pos - headPos;
			if(controller.isGrounded && vectorDif.sqrMagnitude > Reference.control.SqrFailsafeUltraLost)
			{
				PeasantLost();
			}
			else
			{
				// Y is cleared so that the angles and the rotation below work in the horizontal
				// plane only.
				pos.y = 0;
				headPos.y = 0;

				float speed = MinionSpeed;
				// Formation correction applies only to grounded followers. It is skipped for the
				// head minion and once the ending sequence has started.
				if(controller.isGrounded && Reference.headPlayerMinion != this && Reference.endingSCP.started == false)
				{
					if(!dashing && !jumping && !changingDirection)
					{
						float actualDif = Vector3.Angle(headPos, pos);
						speed = Mathf.Abs(MinionSpeed);
						if(Mathf.Abs(actualDif-AngleFromHead) > Reference.control.RecoverPositionThresold)
						{
							// mod reaches 1 at zero angle error and falls as the error grows, so
							// the Lerp blends toward the full RecoverPositionExtraSpeed. For
							// example, with an error of 0.5 degrees mod is 0.5 and half the extra
							// speed is used; at an error of 1 degree or more Lerp clamps it to the
							// full extra speed.
							float mod = 1-Mathf.Abs(actualDif-AngleFromHead);
							// An angle smaller than the target means the follower is too close, so
							// it slows down, but only if both move the same way and are within 4
							// units of height.
							if(actualDif < AngleFromHead)
							{
								float heightDif = Mathf.Abs(Reference.headPlayer.transform.position.y - transform.position.y);
								if(MinionSpeed*Reference.headPlayerMinion.MinionSpeed > 0f && heightDif<4f)
								{
									speed = Mathf.Lerp(speed-Reference.control.RecoverPositionExtraSpeed, speed, mod);
								}
							}
							else
							{
								speed = Mathf.Lerp(speed+Reference.control.RecoverPositionExtraSpeed, speed, mod);
							}

							timeLost += Time.fixedDeltaTime;
							if(timeLost > Reference.control.PeasantLostFailsafe)
							{
								PeasantLost();
							}
						}
						else 
						{
							timeLost = 0;
						}
					}
					else
					{
						timeLost = 0;
					}

					// The correction worked on the magnitude of the speed; this puts back the sign
					// of MinionSpeed so the direction of travel is kept.
					if((speed < 0f && MinionSpeed > 0f) || (speed > 0f && MinionSpeed<0f))
						speed = -speed;
				}

				// Quaternion.Euler takes degrees, so a speed of 90, for example, carries the point
				// a quarter turn per second.
				Vector3 newPoint = RotatePointAroundPivot(pos, Vector3.zero, new Vector3(0, -speed * Time.fixedDeltaTime, 0));
				Vector3 currPoint = newPoint;
				currPoint.y = 0;
				float sqrdif = currPoint.sqrMagnitude - SqrRadius;
				// If the squared horizontal distance drifts by more than 0.1 from SqrRadius, the
				// point is pulled back onto the circle at its current height.
				if(Mathf.Abs(sqrdif) > 0.1f)
				{
					newPoint.y = 0f;
					newPoint = newPoint.normalized * Mathf.Sqrt(SqrRadius);
					newPoint.y = pos.y;
				}
				// A rotation about Y never changes y, so moveVector.y starts at 0 and stays 0
				// while dashing, which keeps a dash level.
				moveVector = newPoint - pos;

				if(!dashing)
				{
					if(jumpStage == JumpStages.Descending)
					{
						fallingTime += Time.fixedDeltaTime;
						// The gravity term grows with the square of fallingTime; Max keeps each
						// step from going below fallMaxSpeed per second.
						moveVector.y = Mathf.Max(Reference.control.fallMaxSpeed * Time.fixedDeltaTime, Reference.control.fallConstSpeed * Time.fixedDeltaTime + Reference.control.gravity * Mathf.Pow(fallingTime, 2));
					}
					else if(jumpStage == JumpStages.Ascending)
					{
						float heightGained = transform.position.y - jumpStartingHeight;
						// The cosine ease takes the rise from full jumpForce down to zero at
						// jumpHeight. Halfway up, for example, 1 - cos(45°) is about 0.29, which
						// leaves about 71% of jumpForce.
						float normalizedHeight = heightGained/Reference.control.jumpHeight;
						normalizedHeight = 1f - Mathf.Cos(normalizedHeight*Mathf.PI*0.5f);
						moveVector.y = Mathf.Lerp(Reference.control.jumpForce, 0, normalizedHeight) * Time.fixedDeltaTime;

						// Within 0.8 of the peak the rise ends, and the fall starts from a
						// fallingTime of 0.
						if(Reference.control.jumpHeight-heightGained<0.8f)
						{
							jumpStage = JumpStages.Descending;
							fallingTime = 0;
							falling = true;
							animator.SetBool("JumpUp", false);
							animator.SetBool("JumpDown", true);
						}
					}
				}

				CollisionFlags flags = controller.Move(moveVector);
				// We topped out
				if(jumpStage == JumpStages.Ascending && (flags & CollisionFlags.Above) != 0)
				{
					jumpStage = JumpStages.Descending;
					falling = true;
					animator.SetBool("JumpUp", false);
					animator.SetBool("JumpDown", true);
					fallingTime = 0f;
				}
				else if(jumpStage == JumpStages.Descending)
				{
					
					// Grounded
					if((flags & CollisionFlags.Below) != 0)
					{
						jumping = false;
						animator.SetBool("JumpDown", false);
						falling = false;
						fallingTime = 0f;
					}
					// We are throwen! We enter the falling stage
					else if(!falling)
					{
						falling = true;
						animator.SetBool("JumpDown", true);
						dashedThisJump = false;
						jumpStartingHeight = transform.position.y;
					}
				}

				// Crossing the flattened position with up or down gives the tangent of the circle,
				// so the minion faces its direction of travel. During a slide the sign is reversed
				// because MinionSpeed flips only when the slide ends.
				Vector3 lookVector = Vector3.Cross(pos, changingDirection ? (-speed > 0 ? Vector3.up : Vector3.down) : (speed > 0 ? Vector3.up : Vector3.down));
				controller.transform.rotation = Quaternion.LookRotation(lookVector);

				if(controller.isGrounded && Mathf.Abs(speed) > 0.2f)
				{
					Reference.audioNames.PlaySound2D(Reference.audioNames.walkSFX, 0.2f);
				}
			}
		}


		/// <summary>
		/// Refused during a slide, and for the head minion after 0.15 seconds of falling; other
		/// minions may still start a jump in the air.
		/// </summary>
		public bool DoJump()
		{
			if((!controller.isGrounded && this == Reference.headPlayerMinion && Reference.headPlayerMinion.fallingTime >= 0.15f) || changingDirection)
			{
				return false;
			}
			
			jumpStartingHeight = transform.position.y;
			moveVector.y = Reference.control.jumpForce;

			jumpStage = JumpStages.Ascending;
			jumping = true;
			animator.SetBool("JumpUp", true);
			
			dashedThisJump = false;


			if(isMale)
				Reference.audioNames.PlaySound2D(Reference.audioNames.jumpSFX, 0.2f);
			else
				Reference.audioNames.PlaySound2D(Reference.audioNames.femaleJumpSFX, 0.2f);
			
			return true;
		}

		/// <summary>
		/// Allows one dash per airborne spell. dashedThisJump is cleared again by a new jump or by
		/// walking off a ledge.
		/// </summary>
		public bool DoDash()
		{
			if(controller.isGrounded || changingDirection || dashing || dashedThisJump)
			{
				return false;
			}
			StartCoroutine(Dash());
			
			return true;
		}

		/// <summary>
		/// Dashes level at dashSpeed, keeping the sign of MinionSpeed, until dashTime runs out or
		/// the minion lands. It then goes back to playerSpeed with the same sign and falls from a
		/// fallingTime of 0.
		/// </summary>
		IEnumerator Dash()
		{
			dashingTime = Reference.control.dashTime;

			float angleToHead = Vector3.Angle(Reference.headPlayer.transform.position, this.transform.position);
			// The group dash sound plays when the minion is within 1 degree of its formation angle
			// and more than one controller exists; otherwise a solo sound is chosen by isMale.
			if(Mathf.Abs(angleToHead-AngleFromHead)<=1f && Reference.control.controllers.Count > 1)
			{
				Reference.audioNames.PlaySound3DFollowTransform(Reference.audioNames.dashSFX, this.transform, 0.5f);
			}
			else
			{
				if(isMale)
					Reference.audioNames.PlaySound3DFollowTransform(Reference.audioNames.dashSFXSolo, this.transform, 0.3f);
				else
					Reference.audioNames.PlaySound3DFollowTransform(Reference.audioNames.dashSFXSoloFemale, this.transform, 0.3f);
			}

			dashedThisJump = true;
			dashing = true;

			jumpStage = JumpStages.Descending;
			fallingTime = 0;
			falling = true;
			animator.SetBool("JumpUp", false);
			animator.SetBool("Dash", true);
			if(Reference.headPlayerMinion == this)
				Reference.gameCameraController.DashShake();
			MinionSpeed = Reference.control.dashSpeed*Mathf.Sign(MinionSpeed);

			GameObject dashTrail = Reference.prefabPointers.dashTrail.Spawn(transform, new Vector3(0, 1.1f, 0));
			TrailRenderer trail = dashTrail.GetComponent<TrailRenderer>();

			while(dashingTime > 0f && !controller.isGrounded)
			{
				dashingTime -= Time.fixedDeltaTime;
				yield return new WaitForFixedUpdate();
			}

			animator.SetBool("JumpDown", true);
			animator.SetBool("Dash", false);
			MinionSpeed = Reference.control.playerSpeed*Mathf.Sign(MinionSpeed);
			dashing = false;
			dashTrail.Recycle();
		}

		public bool DoDashSpawned(float time)
		{
			StartCoroutine(DashSpawned(time));
			
			return true;
		}

		/// <summary>
		/// Plays the dash animation and trail for the given seconds or until landing. It does not
		/// set dashing or the dash speed at the start, but at the end it resets MinionSpeed to
		/// playerSpeed with its current sign.
		/// </summary>
		IEnumerator DashSpawned(float time)
		{
			animator.SetBool("JumpUp", false);
			animator.SetBool("Dash", true);

			GameObject dashTrail = Reference.prefabPointers.dashTrail.Spawn(transform, new Vector3(0, 1.1f, 0));
			TrailRenderer trail = dashTrail.GetComponent<TrailRenderer>();

			while(time > 0f && !controller.isGrounded)
			{
				time -= Time.fixedDeltaTime;
				yield return new WaitForFixedUpdate();
			}

			animator.SetBool("JumpDown", true);
			animator.SetBool("Dash", false);
			MinionSpeed = Reference.control.playerSpeed*Mathf.Sign(MinionSpeed);
			dashing = false;

			dashTrail.Recycle();
		}

		/// <summary>
		/// By operator precedence this reads (!force &amp;&amp; head-airborne case) ||
		/// changingDirection, so even a forced call is refused during a slide. A forced call flips
		/// direction at once, and a MinionSpeed of 0 becomes +playerSpeed.
		/// </summary>
		public bool DoChangeDirection(bool force = false)
		{
			if(!force && (!controller.isGrounded && this == Reference.headPlayerMinion && Reference.headPlayerMinion.fallingTime >= 0.15f) || changingDirection)
			{
				return false;
			}
			
			if(!force)
				StartCoroutine(ChangeDirection());
			else
			{
				if(MinionSpeed > 0f)
				{
					MinionSpeed = -Reference.control.playerSpeed;
				}
				else
				{
					MinionSpeed = Reference.control.playerSpeed;
				}
			}
			
			return true;
		}

		/// <summary>
		/// Slides for slideValue seconds with changingDirection set, which pauses formation
		/// correction, then flips MinionSpeed to playerSpeed in the other direction.
		/// </summary>
		IEnumerator ChangeDirection()
		{
			changingDirectionTime = Reference.control.slideValue;
			changingDirection = true;
			animator.SetBool("Sliding", true);
			if(Reference.headPlayerMinion == this)
				Reference.gameCameraController.ChangeDirectionShake(MinionSpeed);

			Reference.audioNames.PlaySound2D(Reference.audioNames.peasantSlideSFX, 0.2f);

			// The smoke is queued to be recycled after 0.6 seconds, then given a fixed local
			// position.
			GameObject smokeParticle = Reference.prefabPointers.slideSmokeParticle.Spawn(transform, transform.position, Quaternion.Euler(new Vector3(-40f, 180f, 0f)));
			smokeParticle.GetComponent<ParticleSystem>().Play();
			Reference.prefabPointers.Recycle(smokeParticle, 0.6f);
			smokeParticle.transform.localPosition = new Vector3(0, 0.261f, -0.403f);

			while(changingDirectionTime > 0f)
			{
				changingDirectionTime -= Time.fixedDeltaTime;
				yield return new WaitForFixedUpdate();
			}

			if(MinionSpeed > 0f)
			{
				MinionSpeed = -Reference.control.playerSpeed;
			}
			else
			{
				MinionSpeed = Reference.control.playerSpeed;
			}
			changingDirection = false;
			animator.SetBool("Sliding", false);
			// Runs the queue at once, so an action waiting at this point does not have to wait for
			// the next FixedUpdate.
			ProcessQueue();
		}

		public void DoChangeDirectionSpawned(float time)
		{
			StartCoroutine(ChangeDirectionSpawned(time));
		}

		/// <summary>
		/// Waits the given seconds, then flips MinionSpeed and clears the slide flags, without
		/// setting them or playing any effects at the start.
		/// </summary>
		IEnumerator ChangeDirectionSpawned(float time)
		{
			while(time > 0f)
			{
				time -= Time.fixedDeltaTime;
				yield return new WaitForFixedUpdate();
			}

			if(MinionSpeed > 0f)
			{
				MinionSpeed = -Reference.control.playerSpeed;
			}
			else
			{
				MinionSpeed = Reference.control.playerSpeed;
			}
			changingDirection = false;
			animator.SetBool("Sliding", false);
			ProcessQueue();
		}
			
		#region Gameplay

		/// <summary>
		/// Rotates the offset from pivot by Euler angles in degrees; the only caller here passes
		/// the origin.
		/// </summary>
		Vector3 RotatePointAroundPivot(Vector3 point, Vector3 pivot, Vector3 angles)
		{
			Vector3 dir = point - pivot;
			dir = Quaternion.Euler(angles) * dir;
			point = dir + pivot;
			return point;
		}

		/// <summary>
		/// The Lost state enables the lost pickup trigger and clears any queued actions.
		/// </summary>
		private void PeasantLost()
		{
			Reference.control.RemoveCharacter(this, true);
			PeasantState = PeasantStates.Lost;
			// Plays until the minion is picked up again, when the Active state stops it.
			lostSound = Reference.audioNames.PlaySound3DFollowTransform(Reference.audioNames.peasantLostSFX, transform);
		}



		/// <summary>
		/// For an Active minion this only resets timeLost. A Lost minion is simply spawned again; a
		/// Captured one also counts as a rescue and gets a weapon first.
		/// </summary>
		public void PeasantPicked()
		{
			timeLost = 0f;
			
			if(peasantState != PeasantStates.Active)
			{
				if(PeasantState == PeasantStates.Captured)
				{
					Reference.control.DoFlashTorches();

					Reference.audioNames.PlaySound2D(Reference.audioNames.untieSFX, 0.1f);
					Reference.control.minionsRescued++;
					// Every eighth rescue (8, 16, ...) gets a scythe or a trident at even odds,
					// because the integer Random.Range excludes 2. Every other rescue gets a
					// torch.
					if(Reference.control.minionsRescued%8 == 0)
					{
						if(Random.Range(0, 2) == 0)
							GetComponent<MinionCosmeticChooser>().ApplyWeapon(MinionCosmeticChooser.MinionCosmetic.Weapon.scythe);
						else
							GetComponent<MinionCosmeticChooser>().ApplyWeapon(MinionCosmeticChooser.MinionCosmetic.Weapon.trident);

						hasTorch = false;
					}
					else
					{
						GetComponent<MinionCosmeticChooser>().ApplyWeapon(MinionCosmeticChooser.MinionCosmetic.Weapon.torch);
						hasTorch = true;
					}
				}

				//spawn
				Reference.control.SpawnCharacter(this);
			}
		}
		#endregion

		#region Enums
		public enum JumpStages
		{
			Ascending,
			Descending
		}
		public enum PeasantStates
		{
			Active,
			Captured,
			Lost
		}
		#endregion
	}
}
