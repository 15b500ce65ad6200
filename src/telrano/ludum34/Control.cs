/*
 * Runs one play session. It places minions on a circular track around the world origin, spaces
 * them by angle, sets layered music from the head's height, and handles pausing, game over and
 * scene reload. Awake publishes this instance through Reference.control and creates the lists.
 * Start launches a coroutine that checks the head's height every frame. New minions go through
 * SpawnCharacter, which copies the head's motion state and pending actions onto them. Removals go
 * through RemoveCharacter, which ends the game when the last head goes. Update reads Paused and
 * GameOver and turns any button press into unpausing or restarting.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using Tordabex;
using Tordabex.ObjectPool;
using DarkTonic.MasterAudio;

namespace telrano.ludum34
{
	public class Control : MonoBehaviour
	{
		/// <summary>
		/// Update sets this on any button press once GameOver is true. The GAMEOVER coroutine polls
		/// it before reloading the scene.
		/// </summary>
		private bool gameOverRestart;
		public AnimationCurve slideCurve;
		/// <summary>
		/// Speed given to every spawned minion. Its sign is flipped to match the head when the head
		/// moves the other way.
		/// </summary>
		[SerializeField]
		private float _playerSpeed;

		public float playerSpeed
		{
			get { return this._playerSpeed; }
		}

		[Tooltip("Velocidad extra con la que intentamos recuperar nuestra posición")]
		[SerializeField]
		private float recoverPositionExtraSpeed = 0.2f;

		public float RecoverPositionExtraSpeed
		{
			get { return recoverPositionExtraSpeed; }
		}

		[SerializeField]
		private float _jumpForce = 2f;

		public float jumpForce
		{
			get { return this._jumpForce; }
		}

		[SerializeField]
		private float _gravity = -1f;

		public float gravity
		{
			get { return this._gravity; }
		}

		[SerializeField]
		private float _fallConstSpeed = -9.8f;

		public float fallConstSpeed
		{
			get { return this._fallConstSpeed; }
		}

		[SerializeField]
		private float _fallMaxSpeed = -60f;

		public float fallMaxSpeed
		{
			get { return this._fallMaxSpeed; }
		}

		[SerializeField]
		private float _jumpHeight = 5f;

		public float jumpHeight
		{
			get { return this._jumpHeight; }
		}

		[SerializeField]
		private float _dashTime;

		public float dashTime
		{
			get { return this._dashTime; }
		}

		[SerializeField]
		private float _dashSpeed;

		public float dashSpeed
		{
			get { return this._dashSpeed; }
		}


		[SerializeField]
		private float _angleTriggerDif = 1f;

		[SerializeField]
		private float _slideValue = 0.5f;

		public float slideValue
		{
			get { return this._slideValue; }
		}

		/// <summary>
		/// Angular gap added per minion: each new minion's AngleFromHead is the previous one's plus
		/// this value. RemoveCharacter compares that angle against Vector3.Angle, so it is in
		/// degrees.
		/// </summary>
		[SerializeField]
		private float spawnDistance = 3f;

		[SerializeField]
		[Tooltip("Mínimo ángulo que respetamos cuando se compactan los mobs")]
		private float minSpawnDistance = 1f;

		[Tooltip("A partir de este valor compactamos con min")]
		[SerializeField]
		private int compactUntilMobIsSize = 12;

		/// <summary>
		/// Minions currently registered. The spawn code reads the second-to-last entry, so the
		/// newest minion must already be at the end.
		/// </summary>
		public List<Minion> controllers { get; private set; }
		public bool Paused { get; private set; }
		public bool GameOver { get; private set; }
		public List<Transform> torchesPointUp;

		[SerializeField]
		public float slideRotationShake = 3f;

		public enum Intensity
		{
			Low,
			Medium,
			High
		}

		Intensity intensity;

		/// <summary>
		/// Full width of the random band around spawnRadius where followers appear. The default 2.5
		/// gives radii from 51.5 to 54.0 around 52.75.
		/// </summary>
		[SerializeField]
		[Tooltip("Ancho de la pista")]
		private float spawnWidth = 2.5f;

		/// <summary>
		/// Distance from the world origin to the track centre. The first minion starts at z =
		/// -52.75 with the default.
		/// </summary>
		[Tooltip("Donde queda el centro de la pista")]
		[SerializeField]
		private float spawnRadius = 52.75f;

		/// <summary>
		/// Set to the count passed to Initialize and not changed elsewhere in this class.
		/// </summary>
		[HideInInspector]
		public int minionsRescued;

		[Tooltip("Tiempo que tardamos en considerar un aldeano como perdido")]
		[SerializeField]
		private float peasantLostFailsafe = 3f;

		[SerializeField]
		[Tooltip("intentamos recuperar nuestra posición si nos pasamos de este margen de angulo")]
		private float recoverPositionThresold = 0.1f;

		/// <summary>
		/// Height of one floor. UpdateIntensity multiplies it by floor counts to get the music
		/// thresholds.
		/// </summary>
		[SerializeField]
		[Tooltip("Cuanto mide cada piso")]
		private float floorHeight = 20f;
		public int floorsNumber = 10;

		public float SqrFailsafeUltraLost = 400f;

		/// <summary>
		/// Registers this instance and creates both lists before any Start runs, so other
		/// components can use them from their own Start.
		/// </summary>
		private void Awake()
		{
			Reference.control = this;
			controllers = new List<Minion>();
			torchesPointUp = new List<Transform>();
		}
		
		private void Start ()
		{
			StartCoroutine(UpdateIntensity());

			UI.ShowInGame();

		}

		public float PeasantLostFailsafe
		{
			get { return this.peasantLostFailsafe; }
		}

		public float RecoverPositionThresold
		{
			get { return this.recoverPositionThresold; }
		}

		public float AngleTriggerDif
		{
			get
			{
				return _angleTriggerDif;
			}
		}

		public float MinSpawnDistance
		{
			get
			{
				return minSpawnDistance;
			}
		}

		public int CompactUntilMobIsSize
		{
			get
			{
				return compactUntilMobIsSize;
			}
		}

		public float SpawnDistance
		{
			get
			{
				return spawnDistance;
			}
		}

		/// <summary>
		/// Setting the value fades the medium and high music groups over 1.5 s. Low mutes both,
		/// Medium raises only medium, and High raises both. The low group is not touched here.
		/// Setting the same value again repeats the fade calls.
		/// </summary>
		public Intensity CurrentIntensity
		{
			get
			{
				return intensity;
			}
			set
			{
				switch (value)
				{
				case Intensity.Low:
					Debug.Log("Changing to low");
					MasterAudio.FadeSoundGroupToVolume(Reference.audioNames.mediumIntensityName, 0, 1.5f);
					MasterAudio.FadeSoundGroupToVolume(Reference.audioNames.highIntensityName, 0, 1.5f);
					break;
				case Intensity.Medium:
					Debug.Log("Changing to medium");
					MasterAudio.FadeSoundGroupToVolume(Reference.audioNames.mediumIntensityName, 1, 1.5f);
					MasterAudio.FadeSoundGroupToVolume(Reference.audioNames.highIntensityName, 0, 1.5f);
					break;
				case Intensity.High:
					Debug.Log("Changing to high");
					MasterAudio.FadeSoundGroupToVolume(Reference.audioNames.mediumIntensityName, 1, 1.5f);
					MasterAudio.FadeSoundGroupToVolume(Reference.audioNames.highIntensityName, 1, 1.5f);
					break;
				}

				intensity = value;
			}
		}

		/// <summary>
		/// Enables and places each given minion in list order. StartCoroutine runs a coroutine up
		/// to its first yield at once, so each minion is placed and registered before the next one
		/// starts.
		/// </summary>
		public void Initialize(List<Minion> minions)
		{
			minionsRescued = minions.Count;

			for (int i = 0; i < minions.Count; i++)
			{
				minions[i].enabled = true;
				SpawnCharacter(minions[i]);
			}
			UI.UpdatePersonsNumber(minions.Count);
		}

		public void SpawnCharacter(Minion existingMinion)
	    {
		    StartCoroutine(_SpawnCharacter(existingMinion));
	    }

		/// <summary>
		/// A null argument takes a new torch-bearing minion from the pool; otherwise the given
		/// minion is reused. Placement, registration and angle assignment all happen before the
		/// first yield, so they finish inside the SpawnCharacter call. Only the 0.3 s grow-in spans
		/// later frames.
		/// </summary>
		IEnumerator _SpawnCharacter(Minion existingMinion)
		{
			Minion minion;
			GameObject character;

			if (existingMinion == null)
			{
				character = Reference.prefabPointers.character.Spawn(Reference.playerInput.transform, Vector3.zero);

				minion = character.GetComponent<Minion>();
				minion.GetComponent<MinionCosmeticChooser>().ApplyWeapon(MinionCosmeticChooser.MinionCosmetic.Weapon.torch);

			}
			else
			{
				character = existingMinion.gameObject;
				minion = existingMinion;
			}


			Vector3 position;
			// An empty list means this is the first minion. It starts at a fixed point on the
			// track instead of copying a head.
			if (Reference.control.controllers.Count == 0)
			{
				minion.MinionSpeed = Reference.control.playerSpeed;
				position = new Vector3(0, 0.08f, -spawnRadius);
			}
			else
			{
				Minion headPlayer = Reference.headPlayerMinion;
				Transform headPlayerTrans = headPlayer.transform;

				float newY = headPlayerTrans.position.y + 0.4f;

				// Y is zeroed before normalizing, so the direction ignores height. The newcomer
				// lands on the head's radial line, 0.4 above the head.
				Vector3 headMinionPos = headPlayerTrans.position;
				headMinionPos.y = 0f;

				// Spawn randomly
				float halfwidth = spawnWidth / 2f;

				float randomRadius = spawnRadius + UnityEngine.Random.Range(-halfwidth, halfwidth);

				position = headMinionPos.normalized * randomRadius;
				position.y = newY;

				minion.MinionSpeed = Reference.control.playerSpeed;

				// If the player is going the other way
				if (headPlayer.MinionSpeed < 0f)
				{
					minion.MinionSpeed = -minion.MinionSpeed;
				}

				// If changing direction
				minion.changingDirection = headPlayer.changingDirection;

				// A turn or dash already underway on the head is also started on the newcomer,
				// using the head's timer value.
				if (minion.changingDirection)
				{
					minion.DoChangeDirectionSpawned(headPlayer.changingDirectionTime);
				}

				// If changing jumping
				minion.jumping = headPlayer.jumping;

				// If changing dashing
				minion.dashing = headPlayer.dashing;

				if (minion.dashing)
				{
					minion.DoDashSpawned(headPlayer.dashingTime);
				}

				// Jump progress is copied too, so a minion spawned mid-jump gets the head's
				// starting height and stage.
				minion.jumpStartingHeight = headPlayer.jumpStartingHeight;
				minion.jumpStage = headPlayer.jumpStage;

				// Get the player actions 
				MinionAction[] actions = new MinionAction[headPlayer.myActions.Count];
				// The head's pending actions are copied into an array and enqueued in array order,
				// so the newcomer holds the same queued moves. The head's own queue is only read.
				headPlayer.myActions.CopyTo(actions, 0);

				for (int i = 0; i < actions.Length; i++)
				{
					minion.myActions.Enqueue(actions[i]);
				}
			}

			// The two animator flags are always set as a pair, one true and one false, so exactly
			// one weapon pose is active.
			if (minion.hasTorch)
			{
				minion.animator.SetBool("HasTorch", true);
				minion.animator.SetBool("HasTrident", false);

			}
			else
			{
				minion.animator.SetBool("HasTorch", false);
				minion.animator.SetBool("HasTrident", true);
			}
			minion.lastSafePos = position;
			minion.previousLastSafePos = position;
			character.transform.position = position;
			Reference.playerInput.RegisterPlayer(minion);

			Transform chartrans = minion.animator.transform;
			// Scale starts at zero, so the model is invisible until the grow-in loop below scales
			// it to 2.
			chartrans.localScale = Vector3.zero;

			Reference.audioNames.PlaySound2D(Reference.audioNames.peasantSpawnSFX, 0.2f);

			// The smoke spawns under the player input object, gets a FollowThis pointing at the
			// character, and returns to the pool after 0.6 s.
			GameObject smokeParticle = Reference.prefabPointers.spawnSmokeParticle.Spawn(Reference.playerInput.transform, new Vector3(0, 0.2f, 0), Quaternion.Euler(new Vector3(270f, 0f, 0f)));
			FollowThis follow = smokeParticle.AddComponent<FollowThis>();
			follow.followTrans = character.transform;
			smokeParticle.GetComponent<ParticleSystem>().Play();
			Reference.prefabPointers.Recycle(smokeParticle, 0.6f);



			// Update character distance.
			if (Reference.headPlayerMinion != minion)
			{
				// The new angle trails the minion registered before it by spawnDistance, e.g.
				// 3 + 3 = 6 with the default spacing. The new minion is already the last entry.
				Minion lastMinion = controllers[controllers.Count-2];

				float angleToHead = lastMinion.AngleFromHead + spawnDistance;
				
				minion.AngleFromHead = angleToHead;
			}
			else
			{
				// The head sits at angle zero, and every follower's angle is counted from it.
				minion.AngleFromHead = 0f;
			}

			position.y = 0f;
			// Squared horizontal distance from the origin; for the first minion this is 52.75
			// squared = 2782.5625.
			minion.SqrRadius = position.sqrMagnitude;

			UI.UpdatePersonsNumber(controllers.Count);

			// Marked active only after it has a position, an angle and a radius.
			minion.PeasantState = Minion.PeasantStates.Active;

			float time = 0f;
			// Grows from 0 to 2 over 0.3 s of scaled time. While paused, deltaTime is 0, so the
			// loop stalls rather than finishing.
			while (time < 0.3f)
			{
				time += Time.deltaTime;

				float sc = Mathf.Lerp(0, 2f, time/0.3f);

				chartrans.localScale = new Vector3(sc, sc, sc);
				yield return null;
			}

			chartrans.localScale = Vector3.one * 2f;
		}

		/// <summary>
		/// A lost minion is unregistered but left in the scene, with no shake and no recycling;
		/// otherwise it goes back to the pool. The game-over check runs before unregistering, so
		/// Count == 1 means the head is the only minion left.
		/// </summary>
		public void RemoveCharacter(Minion charToRemove, bool lost = false)
		{
			if (!lost)
			{
				// Vector3.Angle treats both positions as vectors from the world origin. If the
				// result is within 0.5 degrees of the assigned AngleFromHead (e.g. 6.3 against 6),
				// the camera shakes; at 7 it does not.
				float difAngle = Vector3.Angle(Reference.headPlayer.transform.position, charToRemove.transform.position);
			
				if (Mathf.Abs(difAngle - charToRemove.AngleFromHead) <= 0.5f)
				{
					Reference.gameCameraController.RemoveCharacterShake();
				}
			}
		
			// if i'm the head
			if (charToRemove == Reference.headPlayerMinion && controllers.Count == 1)
			{

				StartCoroutine(GAMEOVER());
			}


			var character = charToRemove.gameObject;
			Reference.playerInput.UnRegisterPlayer(charToRemove);
			if (!lost)
			{
				character.Recycle();				
			}

			UI.UpdatePersonsNumber(controllers.Count);

		}

		/// <summary>
		/// Switches every minion from the loop animation to the Oh pose. The sound call sits inside
		/// the loop, so it fires once per minion.
		/// </summary>
		public void DoSetOh ()
		{
			for (int i = 0; i < controllers.Count ; i++)
			{
				Minion minion = controllers[i];
				minion.animator.SetBool("ManifaLoop", false);
				minion.animator.SetBool("Oh", true);

				Reference.audioNames.PlaySound2D(Reference.audioNames.ohSFX, 0.2f);
			}
		}

		public void DoFlashTorches ()
		{
			StartCoroutine(FlashTorches());
		}

		/// <summary>
		/// Brightens every torch light over 0.2 s and dims it back over the next 0.2 s. time * 5
		/// maps 0–0.2 s onto Lerp's 0–1; at 0.1 s, intensity is 3.375 and range is 19.5. The list
		/// is re-read every frame.
		/// </summary>
		IEnumerator FlashTorches()
		{
			float time = 0f;

			float intensity = 3f;
			float range = 15f;

			while (time < 0.2f)
			{
				intensity = Mathf.Lerp(2.25f, 4.5f, time * 5f);
				range = Mathf.Lerp(15f, 24f, time * 5f);

				for (int i = 0; i < controllers.Count ; i++)
				{
					var minion = controllers[i];
					var light = minion.TorchLight;

					light.intensity = intensity;
					light.range = range;
				}

				time += Time.deltaTime;
				yield return null;
			}

			while (time < 0.4f)
			{
				// (time - 0.2) * 5 restarts the factor at 0 for the second half; at 0.3 s it gives
				// 0.5, so intensity is back at 3.375.
				intensity = Mathf.Lerp(4.5f, 2.25f, (time - 0.2f) * 5f);
				range = Mathf.Lerp(24f, 15f, (time - 0.2f) * 5f);

				for (int i = 0; i < controllers.Count ; i++)
				{
					var minion = controllers[i];
					var light = minion.TorchLight;
					
					light.intensity = intensity;
					light.range = range;
				}

				time += Time.deltaTime;
				yield return null;
			}
		}

		/// <summary>
		/// Losing window focus pauses the game. Regaining it does nothing, so a button press is
		/// still needed to resume.
		/// </summary>
		private void OnApplicationFocus( bool focusStatus )
		{
			if (!focusStatus)
			{
				PauseGame();
			}
		}

		private void Update()
		{
			// Input is ignored for the first second after the level loads, except the press that
			// unpauses: that second does not pass while timeScale is 0.
			if (Time.timeSinceLevelLoad < 1f && !Paused)
			{
				return;
			}

			// Presses count from the moment GameOver is set, including during the 1 s wait in
			// GAMEOVER, so an early press restarts as soon as that wait ends.
			if (GameOver)
			{

				if (Rewired.ReInput.players.GetPlayer(0).GetAnyButtonDown())
				{			
					gameOverRestart = true;
				}
			}

			if (Paused)
			{
				if (Rewired.ReInput.players.GetPlayer(0).GetAnyButtonDown())
				{
					UnPauseGame();
				}
			}

			// Registered torches are forced to this world rotation every frame, whatever their
			// parents do. Destroyed entries compare equal to null in Unity and are skipped.
			var torchRot = Quaternion.Euler(new Vector3(270, 0, 0));

			for (int i = 0; i < torchesPointUp.Count; i++)
			{
				var torch = torchesPointUp[i];

				if (torch != null)
				{
					torch.rotation = torchRot;
				}
			}
		}

		/// <summary>
		/// Every frame, sets music intensity by which third of the tower the head is in, with
		/// bounds from integer division. With 10 floors of 20, Low is below 20*(10/3+1)=80 and
		/// Medium is below 20*(20/3+1)=140. The field starts at Low, so no fade is issued while the
		/// head stays low. After a change, it waits 1.5 s, the fade length.
		/// </summary>
		private IEnumerator UpdateIntensity()
		{
			while (true)
			{
				if (Reference.headPlayer != null)
				{
					float headYPosition = Reference.headPlayer.transform.position.y;
					if (headYPosition < floorHeight * (floorsNumber / 3 + 1))
					{
						// First third of the dungeon.
						if (CurrentIntensity != Intensity.Low)
						{
							CurrentIntensity = Intensity.Low;
							yield return new WaitForSeconds(1.5f);
						}
					}
					else if (headYPosition < floorHeight * (2 * floorsNumber / 3 + 1))
					{
						// Second third.
						if (CurrentIntensity != Intensity.Medium)
						{
							CurrentIntensity = Intensity.Medium;
							yield return new WaitForSeconds(1.5f);
						}
					}
					else
					{
						// Last third.
						if (CurrentIntensity != Intensity.High)
						{
							CurrentIntensity = Intensity.High;
							yield return new WaitForSeconds(1.5f);
						}
					}
				}

				yield return null;
			}
		}

		/// <summary>
		/// Refused on the dead screen. A timeScale of 0 also halts WaitForSeconds and
		/// deltaTime-driven loops such as the spawn grow-in and the torch flash.
		/// </summary>
		private void PauseGame()
		{
			if (UI.Instance.currentScreen != UI.Screen.dead)
			{

				this.Paused = true;
				UI.Instance.PauseGame();
				Time.timeScale = 0f;
			}
		}

		public void UnPauseGame()
		{
			this.Paused = false;
			UI.Instance.UnPauseGame();
			Time.timeScale = 1f;
		}

		/// <summary>
		/// Shows the dead screen, stops all three music layers and plays the game-over sound. It
		/// then waits 1 s of scaled time before acting on the restart flag.
		/// </summary>
		IEnumerator GAMEOVER()
		{

			this.GameOver = true;
			// Set here and not cleared before the reload, so the reloaded scene sees it as true.
			Reference.NotFirstTime = true;
			UI.ShowDead();

			MasterAudio.StopAllOfSound(Reference.audioNames.lowIntensityName);
			MasterAudio.StopAllOfSound(Reference.audioNames.mediumIntensityName);
			MasterAudio.StopAllOfSound(Reference.audioNames.highIntensityName);

			Reference.audioNames.PlaySound2D(Reference.audioNames.gameOver, 0.2f);

			yield return new WaitForSeconds(1f);
			while (!this.gameOverRestart)
			{

				yield return null;
			}
			Reference.audioNames.PlaySound2D(Reference.audioNames.uiButtonSFX, 0.2f);

			Reference.control = null;
			Reference.headPlayer = null;
			Reference.headPlayerMinion = null;

			Reference.prefabPointers.StopAllCoroutines();
			UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name, UnityEngine.SceneManagement.LoadSceneMode.Single);

		}
	}

}
