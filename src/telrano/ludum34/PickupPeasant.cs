/*
 * Trigger on a child of a peasant: when the current head minion touches it, the parent's Minion is
 * told it was picked up, and this collider is switched off so it fires only once.
 */
using UnityEngine;

namespace telrano.ludum34
{
    public class PickupPeasant : MonoBehaviour
    {
        private void OnTriggerEnter(Collider other)
        {
            Minion minionTrigger = other.transform.GetComponent<Minion>();
            if (minionTrigger != null)
            {
                if (minionTrigger == Reference.headPlayerMinion)
                {
                    Minion minion = this.transform.parent.GetComponent<Minion>();
                    if (minion != null)
                    {

                        minion.PeasantPicked();
                        this.GetComponent<Collider>().enabled = false;
                    }
                }
            }
        }
    }

}
