using UnityEngine;

namespace telrano.ludum34
{
	/// <summary>
	/// Queued action that makes a minion jump when performed.
	/// </summary>
	public class JumpAction : MinionAction
	{

		public JumpAction (Vector3 position, float vel, float posY)
		{
			// Only the horizontal position is kept; height travels in actionY.
			this.actionVector = new Vector3(position.x, 0, position.z);
			this.actionY = posY;
			this.prevVel = vel;
		}

		public override bool PerformAction (Minion minion)
		{
			return minion.DoJump();
		}
	}

}
