/*
 * Runs the ending when the head minion enters this trigger: the in-game UI is hidden, the three
 * music layers fade out over one second, and each minion in Control's list is stopped and tweened
 * onto its final spot.
 */
using DarkTonic.MasterAudio;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

namespace telrano.ludum34
{
    public class Outro : MonoBehaviour
    {
        [SerializeField] private Transform[] finalPositions;
        


        private void StartOutro ()
        {
            Debug.Log("Starting outro");
            UI.HideInGame();
            MasterAudio.FadeOutAllOfSound(Reference.audioNames.lowIntensityName, 1f);
            MasterAudio.FadeOutAllOfSound(Reference.audioNames.mediumIntensityName, 1);
            MasterAudio.FadeOutAllOfSound(Reference.audioNames.highIntensityName, 1);
            StartCoroutine(PlacePeasants());
        }

        /// <summary>
        /// Each member of the crowd stops running and moves to its final position, taking its
        /// facing, as Ending does with the minions that reach it.
        /// </summary>
        private IEnumerator PlacePeasants ()
        {
            for (int i = 0; i < Reference.control.controllers.Count; i++)
            {
                Minion minion = Reference.control.controllers[i];
                minion.enabled = false;
                // finalPositions[i] belongs to the i-th minion, so the array needs at least as
                // many entries as there are minions. The move takes 2 s, while the turn ends after
                // 0.4 s.
                minion.transform.DOMove(finalPositions[i].position, 2f);
                minion.transform.DORotate(finalPositions[i].rotation.eulerAngles, 0.4f);
            }
            // All tweens are started in the one frame above, and DOTween keeps running them after
            // the coroutine ends.
            yield return null;

        }



        void OnTriggerEnter(Collider other)
        {
            Minion minion = other.GetComponent<Minion>();
            if (minion != null && Reference.headPlayerMinion == minion)
            {
                StartOutro();
            }
        }
    }
}
