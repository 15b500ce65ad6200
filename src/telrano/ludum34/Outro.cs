using DarkTonic.MasterAudio;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace telrano.ludum34
{
    /// <summary>
    /// Trigger at the end of the level. Only the current leader entering it starts the ending.
    /// </summary>
    public class Outro : MonoBehaviour
    {
        [SerializeField] private Transform[] finalPositions;
        


        private void StartOutro ()
        {
            Debug.Log("Starting outro");
            UI.HideInGame();
            // Fades out all three music layers over one second, so none of them is left playing
            // whichever one was active.
            MasterAudio.FadeOutAllOfSound(Reference.audioNames.lowIntensityName, 1f);
            MasterAudio.FadeOutAllOfSound(Reference.audioNames.mediumIntensityName, 1);
            MasterAudio.FadeOutAllOfSound(Reference.audioNames.highIntensityName, 1);
            StartCoroutine(PlacePeasants());
        }

        private IEnumerator PlacePeasants ()
        {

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
