using System.Collections.Generic;
using UnityEngine;

namespace telrano.ludum34
{
    /// <summary>
    /// The start of the level: hands the crowd placed in the scene to Control and lets input in.
    /// </summary>
    public class Intro : MonoBehaviour
    {
        public List<Minion> crowd = new List<Minion>();

        private void Start()
        {
            Reference.control.Initialize(crowd);
            Reference.playerInput.introFinished = true;
        }
    }
}
