/*
 * Snaps this object's position to followTrans every frame, when one is assigned.
 */
using UnityEngine;

public class FollowThis : MonoBehaviour {
	public Transform followTrans;

	private void Update () {
		if (this.followTrans != null) {
			transform.position = this.followTrans.position;
		}
	}
}
