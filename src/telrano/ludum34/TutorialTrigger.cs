using UnityEngine;

namespace telrano.ludum34
{
    /// <summary>
    /// Trigger on the track that starts its tutorial step when the current leader enters it.
    /// </summary>
    public class TutorialTrigger : MonoBehaviour
    {
        public PlayerInput.TutorialStep tutorialStep;

        private void OnTriggerEnter(Collider other)
        {
            Minion minion = other.GetComponent<Minion>();
            if (minion != null && minion == Reference.headPlayerMinion)
            {
                Reference.playerInput.SetTutorialStep(tutorialStep);
                // Turned off so that each step is shown only once.
                this.GetComponent<Collider>().enabled = false;
            }
        }
    }
}
