/*
 * Kills any minion that sets off this trap. ActivateTrap plays a particle and a sound chosen by
 * deathType, then passes the minion to Control.RemoveCharacter, which recycles it and may end the
 * game. A destroyable trap also counts kills in life. Once life drops below 1, it plays a break
 * effect chosen by trapBreakType and deactivates its own GameObject.
 */
using UnityEngine;
using Tordabex;
using Tordabex.ObjectPool;

namespace telrano.ludum34
{
	public class DeathTrap : Trap 
	{

		/// <summary>
		/// Each kill subtracts one, and the trap breaks once life is below 1, so a value of 3
		/// breaks on the third kill. The default -200 is already below 1, so it breaks on the first
		/// kill.
		/// </summary>
		[SerializeField]
		private int life = -200;

		[SerializeField]
		private bool isDestroyable;

		public DeathType deathType;

		public TrapBreakType trapBreakType;

		public enum DeathType
		{
			fire,
			poison,
			blood
		}

		public enum TrapBreakType
		{
			none,
			spikedDoor,
			spikes
		}
		
		protected override void ActivateTrap (Minion minion)
		{
			GameObject deathParticle;

			// Each death particle spawns one unit above the minion and returns to the pool after 3
			// s.
			switch (deathType)
			{
			case DeathType.fire:
				deathParticle = Reference.prefabPointers.fireDeathParticle.Spawn(Reference.playerInput.transform, minion.transform.position + Vector3.up, Quaternion.Euler (90,0,0));
				deathParticle.GetComponent<ParticleSystem>().Play();
				Reference.prefabPointers.Recycle(deathParticle, 3f);

				Reference.audioNames.PlaySound3DFollowTransform(Reference.audioNames.lavaDeathSFX, minion.transform, 0.3f);
				break;
			case DeathType.poison:

				deathParticle = Reference.prefabPointers.poisonDeathParticle.Spawn(Reference.playerInput.transform, minion.transform.position + Vector3.up, Quaternion.Euler (270,0,0));
				deathParticle.GetComponent<ParticleSystem>().Play();
				Reference.prefabPointers.Recycle(deathParticle, 3f);

				Reference.audioNames.PlaySound3DFollowTransform(Reference.audioNames.poisonDeathSFX, minion.transform, 0.3f);
				break;
			case DeathType.blood:
				deathParticle = Reference.prefabPointers.bloodDeathParticle.Spawn(Reference.playerInput.transform, minion.transform.position + Vector3.up, Quaternion.Euler (270,0,0));
				deathParticle.GetComponent<ParticleSystem>().Play();
				Reference.prefabPointers.Recycle(deathParticle, 3f);

				Reference.audioNames.PlaySound3DFollowTransform(Reference.audioNames.regularDeathSFX, minion.transform, 0.3f);
				break;

			}

			Reference.control.RemoveCharacter(minion);
			if (isDestroyable)
			{
				life--;
				if (life < 1)
				{
					GameObject breakParticle;

					// TrapBreakType.none matches no case, so no break particle spawns, but the
					// sound and deactivation below still happen.
					switch (trapBreakType)
					{
					case TrapBreakType.spikedDoor:
						breakParticle = Reference.prefabPointers.spikeDoorParticle.Spawn(Reference.playerInput.transform, trapCollider.bounds.center + Vector3.up, Quaternion.Euler (270,0,0));
						breakParticle.GetComponent<ParticleSystem>().Play();
						Reference.prefabPointers.Recycle(breakParticle, 1.5f);
						break;
					case TrapBreakType.spikes:
						breakParticle = Reference.prefabPointers.spikeParticle.Spawn(Reference.playerInput.transform, trapCollider.bounds.center + Vector3.up, Quaternion.Euler (270,0,0));
						breakParticle.GetComponent<ParticleSystem>().Play();
						Reference.prefabPointers.Recycle(breakParticle, 1.5f);
						break;
					
					}



					Reference.audioNames.PlaySound3DFollowTransform(Reference.audioNames.breakTrap, minion.transform, 0.3f);

					gameObject.SetActive(false);
				}
			}
		}
	}

}
