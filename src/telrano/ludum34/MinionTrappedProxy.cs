/*
 * Replaces this placeholder on its first frame with a spawned minion in the Captured state, at the
 * same local position and rotation under the same parent, and then hides the placeholder.
 */
using Tordabex.ObjectPool;
using UnityEngine;

namespace telrano.ludum34
{
    public class MinionTrappedProxy : MonoBehaviour
    {


        private void Start()
        {
            GameObject minion = Reference.prefabPointers.character.Spawn(Reference.playerInput.transform, Vector3.zero);
            minion.GetComponent<Minion>().PeasantState = Minion.PeasantStates.Captured;
            minion.transform.parent = transform.parent;
            minion.transform.localPosition = transform.localPosition;
            minion.transform.localRotation = transform.localRotation;
            this.gameObject.SetActive(false);
        }
    }
}
