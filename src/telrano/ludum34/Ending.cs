/*
 * Runs the end-of-level sequence once a minion touches this collider. Each minion gets the next
 * endingpositions slot, and a coroutine tweens it there while it is counted in
 * minionsLeftToFinalPos. The first arrival also starts endingRoutine, which stops music and
 * disables camera following and control. It then waits for that count to reach zero before
 * animating the camera, Igor and the sign and showing dialogue. CameraToCredits separately pans
 * the camera up, fades to black and shows the ending UI.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

namespace telrano.ludum34 {
    [RequireComponent(typeof(Collider))]
    public class Ending : MonoBehaviour {
    	public Control controlSCP;
    	public CameraFollow camerafollowSCP;
        public Transform cameraTrans;
        public Transform igorTrans;
        public Animator igorAnimator;
    	public Transform carteloteTrans;
    	public Transform[] endingpositions;
    	public bool started;

        private Collider endCollider;
        /// <summary>
        /// Counts minions still tweening to their slot; endingRoutine waits for this to reach zero.
        /// </summary>
        private int minionsLeftToFinalPos;
        /// <summary>
        /// Index of the next free slot in endingpositions, growing by one per accepted minion.
        /// </summary>
        private int positionsAssigned;

        private void Awake () {
            this.endCollider = this.GetComponent<Collider>();
            Reference.endingSCP = this;
        }
        
        private IEnumerator endingRoutine () {
            Reference.audioNames.PlaySound2D(Reference.audioNames.outroName, 0.2f);
            DarkTonic.MasterAudio.MasterAudio.StopAllOfSound(Reference.audioNames.lowIntensityName);
            DarkTonic.MasterAudio.MasterAudio.StopAllOfSound(Reference.audioNames.mediumIntensityName);
            DarkTonic.MasterAudio.MasterAudio.FadeOutAllOfSound(Reference.audioNames.highIntensityName, 0.6f);
            DarkTonic.MasterAudio.MasterAudio.StopAllOfSound(Reference.audioNames.peasantLostSFX);

            this.started = true;
            this.camerafollowSCP.enabled = false;
            this.controlSCP.enabled = false;

            this.cameraTrans.DOMove(new Vector3(47.7f, 204.4f, 33.4f), 2f);
            this.cameraTrans.DORotate(new Vector3(0, 235f, 0), 1.2f);
            // minionGoToFinalPos is started before this routine, so the first minion is already
            // counted here; later arrivals extend the wait only if they come before the count
            // reaches zero.
            while (minionsLeftToFinalPos > 0) {
                yield return null;
            }
            this.cameraTrans.DOMove(new Vector3(26f, 198f, 18f), 1.2f);
            this.cameraTrans.DORotate(new Vector3(0, 235f, 0), 1.2f);

            yield return new WaitForSeconds(1.2f);

            Reference.audioNames.PlaySound2D(Reference.audioNames.igorPointing, 0.2f);
            this.igorAnimator.SetBool("Point", true);

            yield return new WaitForSeconds(0.3f);

            Reference.audioNames.PlaySound2D(Reference.audioNames.finalPoster, 0.2f);
            this.carteloteTrans.DORotate(new Vector3(90, 0, 0), 0.5f, RotateMode.LocalAxisAdd).SetEase(Ease.Linear);

            yield return new WaitForSeconds(0.5f);
            this.carteloteTrans.DOPunchRotation(new Vector3(15, 0, 0), 0.5f, 10, 1).SetEase(Ease.InCubic);

            yield return new WaitForSeconds(1.5f);
            UI.ShowIgorDialogue();
            Reference.audioNames.PlaySound2D(Reference.audioNames.finalIgor, 0.2f);
        }

        public void CameraToCredits () {
            StartCoroutine(CamToCredits());
        }

        private IEnumerator CamToCredits () {
            this.cameraTrans.DOMove(new Vector3(26, 215.13f, 18f), 1.2f);

            yield return new WaitForSeconds(0.7f);
            
            UI.DoAlphaToBlack();

            yield return new WaitForSeconds(1.5f);
            UI.ShowEnding();
            UI.HideInGame();
        }

    	private IEnumerator minionGoToFinalPos (Minion minion, Transform finalPos) {
    		this.minionsLeftToFinalPos++;
    		// Disabling the Minion and setting endingGoingToFinal hands the minion to the tweens
    		// and keeps the collision handlers from picking it again.
    		minion.enabled = false;
            minion.endingGoingToFinal = true;
    	    minion.transform.DOMove(finalPos.position, 2f);
    	    minion.transform.DOLookAt(finalPos.position, 0.35f, AxisConstraint.Y, null);

    	    // Turning to the slot's facing waits until the minion is within 2 units, so it first
    	    // looks along its path.
    	    while (Vector3.Distance(minion.transform.position, finalPos.position) > 2f) {
        		yield return null;
        	}
    	    minion.transform.DORotate(finalPos.rotation.eulerAngles, 0.4f);

        	while (Vector3.Distance(minion.transform.position, finalPos.position) > 0.15f) {
        		yield return null;
        	}

                minion.animator.SetBool("ManifaLoop", true);
    	    this.minionsLeftToFinalPos--;
    	}

    	protected void OnCollisionEnter (Collision collision) {
            Minion minionSCP = collision.transform.GetComponent<Minion>();
            
    		if (minionSCP != null && !minionSCP.endingGoingToFinal) {
    			// Slots are handed out in arrival order, one per minion, so endingpositions needs
    			// an entry for each minion that can arrive.
    			StartCoroutine(minionGoToFinalPos(minionSCP, this.endingpositions[this.positionsAssigned]));
    			this.positionsAssigned++;


                // started is set inside endingRoutine before its first yield, so only the first
                // arrival starts the routine.
                if (!this.started)
                    StartCoroutine(endingRoutine());
            }
    	}

        protected void OnTriggerEnter (Collider other) {
            Minion minionSCP = other.transform.GetComponent<Minion>();
            
            // Same handling as OnCollisionEnter, for trigger colliders.
            if (minionSCP != null && !minionSCP.endingGoingToFinal) {
                StartCoroutine(minionGoToFinalPos(minionSCP, this.endingpositions[this.positionsAssigned]));
                this.positionsAssigned++;


                if (!this.started)
                    StartCoroutine(endingRoutine());
            }
        }
    }
}
