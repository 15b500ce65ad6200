/*
 * Base for traps: Awake caches the collider, and a collision or trigger entered by an object on
 * the Player layer calls the subclass's ActivateTrap with that object's Minion, which is null if
 * it has none. Subclasses that override Awake need to call the base version to keep trapCollider
 * set.
 */
using UnityEngine;

namespace telrano.ludum34
{
    [RequireComponent(typeof(Collider))]
    public abstract class Trap : MonoBehaviour
    {
        protected Collider trapCollider;

        protected abstract void ActivateTrap(Minion minion);

        protected virtual void Awake()
        {
            trapCollider = GetComponent<Collider>();
        }

        protected virtual void OnCollisionEnter(Collision collision)
        {
            if (collision.gameObject.layer == LayerMask.NameToLayer("Player"))
            {
                ActivateTrap(collision.gameObject.GetComponent<Minion>());
            }
        }

        protected virtual void OnTriggerEnter(Collider other)
        {
            if (other.gameObject.layer == LayerMask.NameToLayer("Player"))
            {
                ActivateTrap(other.GetComponent<Minion>());
            }
        }
    }

}
