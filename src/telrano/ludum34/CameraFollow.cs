/*
 * Moves the game camera each frame to track Reference.headPlayer by orbiting around the vertical
 * axis through the world origin, rather than sliding sideways. Height follows the player plus
 * offsetY but is held while the head minion is at or above its jump start, and both the orbit
 * angle and the height step are capped per second. The camera container's local Z eases between
 * minCameraZ and maxCameraZ according to how many controllers exist. The three shake methods start
 * coroutines that share the shaking flag, so a new shake does nothing while another is active.
 */
using UnityEngine;
using System;
using System.Collections;
using DG.Tweening;

namespace telrano.ludum34
{
    public class CameraFollow : MonoBehaviour
    {
        /// <summary>
        /// Maximum orbit speed in degrees per second: it is multiplied by Time.deltaTime and passed
        /// to RotateAround as an angle.
        /// </summary>
        public float maxSpeed = 60;
        /// <summary>
        /// Maximum vertical speed in units per second.
        /// </summary>
        public float maxSpeedY = 1f;

        /// <summary>
        /// Container Z used at ten or more controllers; minCameraZ is used at one.
        /// </summary>
        public float maxCameraZ;
        public float offsetY = 5f;
        public float minCameraZ = -15f;
        public float maxCameraZChange = 2f;

        public Transform cameraContainer;
        public Transform cameraTrans;
        public Transform backgroundCamera;

        public int minionNumberTest = 1;

        private Transform trans;
        /// <summary>
        /// Set while any shake coroutine runs; all three check it before starting.
        /// </summary>
        private bool shaking;

        void Awake()
        {
            Reference.gameCameraController = this;
        }

        void Start()
        {
            trans = transform;

            // Faces the vertical axis through the origin at the camera's own height, the same axis
            // Update orbits around.
            trans.LookAt(new Vector3(0f, trans.position.y, 0f));
        }

        // Update is called once per frame
        void Update()
        {
            // With no head player the camera does not move at all, including the Z blend.
            if (Reference.headPlayer != null)
            {
                // adjust the position to be the player plus an offset
                float camY = Reference.headPlayer.position.y + offsetY;

                // if the player is jumping AND the jump is going upwards
                if (Reference.headPlayerMinion.jumping)
                {
                    // While the player is at or above the jump's starting height the current
                    // camera height is kept, so the camera only follows once the player drops
                    // below that height.
                    if (Reference.headPlayerMinion.jumpStartingHeight <= Reference.headPlayer.position.y)
                    {
                        camY = trans.position.y;
                    }
                }
                Vector3 camPos = new Vector3(Reference.headPlayer.position.x, camY, Reference.headPlayer.position.z);

                // get the angle left or right towards the trackPos;
                // should only go left or right, 
                // since we'll use the cross product sign to determine the direction
                // if so
                float maxAngle = maxSpeed * Time.deltaTime;

                // Angle in degrees between the camera and target positions seen from above,
                // measured around the origin; Vector2.Angle is never negative, so the direction
                // comes from the cross product.
                float angle = Vector2.Angle(new Vector2(trans.position.x, trans.position.z),
                                            new Vector2(camPos.x, camPos.z));

                // The Vector2 arguments convert to Vector3 with z 0, so cross.z is the top-down 2D
                // cross product x1*z2 - z1*x2.
                Vector3 cross = Vector3.Cross(new Vector2(trans.position.x, trans.position.z),
                                              new Vector2(camPos.x, camPos.z));

                float finalAngle = angle;
                // Example: maxSpeed 60 at 0.016 s per frame caps the turn at 0.96 degrees even
                // when the target is 30 degrees away.
                if (angle > maxAngle)
                {
                    finalAngle = maxAngle;
                }

                // Camera at (1,0) and target at (0,1) in x-z give cross.z = 1, which needs a
                // negative angle because a positive turn about Vector3.up carries +x toward -z.
                if (cross.z > 0f)
                {
                    finalAngle = -finalAngle;
                }

                // adjust in Y
                float deltaY = camPos.y - trans.position.y;
                // Example: maxSpeedY 1 and deltaTime 0.02 limit the height change to 0.02 this
                // frame, keeping its sign.
                if (Mathf.Abs(deltaY) > maxSpeedY * Time.deltaTime)
                {
                    deltaY = Mathf.Sign(deltaY) * maxSpeedY * Time.deltaTime;
                }

                trans.position = new Vector3(trans.position.x, trans.position.y + deltaY, trans.position.z);
            
                // rotate
                trans.RotateAround(new Vector3(0f, trans.position.y, 0f), Vector3.up, finalAngle);


                // blend camping z position
                float camZ = Mathf.Lerp(minCameraZ, maxCameraZ,(Mathf.Min(Reference.control.controllers.Count, 10) - 1) / 9f);

                // One controller gives minCameraZ, ten or more give maxCameraZ, five give 4/9 of
                // the way; zero controllers give t = -1/9, which Mathf.Lerp clamps to minCameraZ.
                float deltaCam = camZ - cameraContainer.localPosition.z;
                // The Z step is capped at maxCameraZChange per second in either direction, like
                // the height step.
                if (Mathf.Abs(deltaCam) > maxCameraZChange * Time.deltaTime)
                {
                    if (deltaCam > 0f)
                    {
                        deltaCam = maxCameraZChange * Time.deltaTime;
                    }
                    else
                    {
                        deltaCam = -maxCameraZChange * Time.deltaTime;
                    }
                }
                cameraContainer.localPosition = new Vector3(cameraContainer.localPosition.x, cameraContainer.localPosition.y, cameraContainer.localPosition.z + deltaCam);
            }
        }

        public void DashShake()
        {
            // The coroutine checks the flag as soon as it starts, so a call during an active shake
            // returns with no effect.
            StartCoroutine(DoDashShake());
        }

        IEnumerator DoDashShake()
        {
            if(!shaking)
            {
                shaking = true;
                // Both cameras punch along Z, the background one farther (6 against 4), over the
                // same 0.3 s the coroutine waits before clearing the flag.
                cameraTrans.DOPunchPosition(new Vector3(0f, 0f, 4f), 0.3f, 1, 1f).SetEase(Ease.InCubic);
                backgroundCamera.DOPunchPosition(new Vector3(0f, 0f, 6f), 0.3f, 1, 1f).SetEase(Ease.InCubic);
                yield return new WaitForSeconds(0.3f);
                shaking = false;
            }
        }

        public void ChangeDirectionShake(float MinionSpeed)
        {
            StartCoroutine(DoChangeDirectionShake(MinionSpeed));
        }

        IEnumerator DoChangeDirectionShake(float MinionSpeed)
        {
            if(!shaking)
            {
                shaking = true;
                Sequence seq = DOTween.Sequence();
                // Each camera tilts around Z toward the sign of the minion's speed for
                // slideValue*2 seconds, then a tween inserted at that time rotates it back; the
                // flag clears after the first half, so another shake can start while the return
                // runs.
                seq.Insert(0f, cameraTrans.DOLocalRotate(new Vector3(0f, 0f, Reference.control.slideRotationShake * Mathf.Sign(MinionSpeed)), Reference.control.slideValue * 2f));
                seq.Insert(Reference.control.slideValue * 2f, cameraTrans.DOLocalRotate(new Vector3(0f, 0f, 0f), Reference.control.slideValue * 2f));
                seq.SetEase(Ease.OutCubic);
                seq.Play();
                seq = DOTween.Sequence();
                seq.Insert(0f, backgroundCamera.DOLocalRotate(new Vector3(0f, 0f, Reference.control.slideRotationShake * Mathf.Sign(MinionSpeed)), Reference.control.slideValue * 2f));
                seq.Insert(Reference.control.slideValue * 2f, backgroundCamera.DOLocalRotate(new Vector3(0f, 0f, 0f), Reference.control.slideValue * 2f));
                seq.SetEase(Ease.OutCubic);
                seq.Play();
                yield return new WaitForSeconds(Reference.control.slideValue * 2f);
                shaking = false;
            }
        }

        public void RemoveCharacterShake()
        {
            StartCoroutine(DoRemoveCharacterShake());
        }

        IEnumerator DoRemoveCharacterShake()
        {
            if(!shaking)
            {
                shaking = true;
                // Both cameras shake position and rotation for 0.5 s, matching the wait before the
                // flag clears.
                cameraTrans.DOShakePosition(0.5f, 2.5f, 20, 10, false).SetEase(Ease.InCubic);
                cameraTrans.DOShakeRotation(0.5f, 2f, 20, 10).SetEase(Ease.InCubic);
                backgroundCamera.DOShakePosition(0.5f, 2.5f, 20, 10, false).SetEase(Ease.InCubic);
                backgroundCamera.DOShakeRotation(0.5f, 2f, 20, 10).SetEase(Ease.InCubic);
                yield return new WaitForSeconds(0.5f);
                shaking = false;
            }
        }

    }
}
