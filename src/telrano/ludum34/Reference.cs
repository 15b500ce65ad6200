/*
 * Static registry through which scene objects find each other: components store themselves here,
 * as PlayerInput and PrefabPointers do in Awake, and others read them without searching. Each
 * value is null or false until set. Static fields outlive a scene reload, so the objects of a
 * reloaded scene must store themselves again.
 */
using UnityEngine;

namespace telrano.ludum34
{
    public static class Reference
    {
        public static PrefabPointers prefabPointers;

        public static AudioNames audioNames;

        public static Ending endingSCP;

        
        static Transform _headPlayer;

        public static Transform headPlayer
        {
            get
            {
                return _headPlayer;
            }

            set
            {
                _headPlayer = value;
            }
        }



        /// <summary>
        /// Set together with headPlayer, which holds the same minion's transform.
        /// </summary>
        public static Minion headPlayerMinion
        { get; set; }




        public static bool NotFirstTime
        { get; set; }

        public static bool TutorialDisabled
        { get; set; }


        static GameObject _gameCameraGO;
        static CameraFollow _gameCameraController;
        static Transform _gameCameraTrans;


        public static CameraFollow gameCameraController
        {
            get
            {
                return _gameCameraController;
            }

            set
            {
                _gameCameraController = value;
            }
        }

        public static PlayerInput playerInput
        { get; set; }


        public static Control control
        { get; set; }
    }
}
