/*
 * A queued action that stores the tap position on the x-z plane, a separate height and the prior
 * speed, then asks the minion to change direction, optionally forced.
 */
using UnityEngine;

namespace telrano.ludum34
{
	// action for a tap
	public class ChangeDirectionAction : MinionAction
	{
		private bool force;

		public ChangeDirectionAction(Vector3 position, float vel, float posY, bool _force)
		{
			// Y is dropped from the vector and kept separately in actionY.
			actionVector = new Vector3(position.x, 0f, position.z);
			actionY = posY;
			prevVel = vel;
			force = _force;
		}
		
		public override bool PerformAction(Minion minion)
		{
			return minion.DoChangeDirection(force);
		}
	}
}
