/*
 * Holds the prefabs other code spawns: Awake publishes this object through Reference, and Start
 * builds a pool of fixed size for each prefab except character, such as 20 for slide smoke and
 * dash trails. Recycle returns an instance to its pool after a delay, half a second by default,
 * through a coroutine running on this object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Tordabex.ObjectPool;

namespace telrano.ludum34
{
    public class PrefabPointers : MonoBehaviour
    {

        public GameObject slideSmokeParticle;
        public GameObject spawnSmokeParticle;
        public GameObject dashTrail;
        public GameObject character;
        public GameObject fireDeathParticle;
        public GameObject poisonDeathParticle;
        public GameObject bloodDeathParticle;
        public GameObject spikeDoorParticle;
        public GameObject spikeParticle;

        private void Awake()
        {
            Reference.prefabPointers = this;
        }

        private void Start()
        {
            slideSmokeParticle.CreatePool(20);
            spawnSmokeParticle.CreatePool(5);
            dashTrail.CreatePool(20);
            fireDeathParticle.CreatePool(10);
            poisonDeathParticle.CreatePool(10);
            bloodDeathParticle.CreatePool(10);
            spikeDoorParticle.CreatePool(3);
            spikeParticle.CreatePool(3);
        }

        public void Recycle (GameObject go, float delay = .5f)
        {
            StartCoroutine(RecycleDelayed(go, delay));
        }

        IEnumerator RecycleDelayed(GameObject go, float delay)
        {
            yield return new WaitForSeconds(delay);
            // The object may have been destroyed during the wait; Unity's null check is then true,
            // and the recycle is skipped.
            if (go != null)
            {
                go.Recycle();
            }
        }
    }
}
