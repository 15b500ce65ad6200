/*
 * A step queued on a minion that runs at its point and dequeues once PerformAction returns true.
 */
using UnityEngine;

namespace telrano.ludum34
{
	public abstract class MinionAction
	{
		public float prevVel
		{
			get;
			set;
		}
		public Vector3 actionVector
		{
			get;
			set;
		}
		public float actionY
		{
			get;
			set;
		}

		public abstract bool PerformAction(Minion minion);
	}
}
