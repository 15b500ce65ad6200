/*
 * Reads one player's buttons through Rewired and turns them into jump, dash and direction-change
 * actions queued on every minion in Control's list, built from the head's position, speed and
 * height. It also keeps that list: RegisterPlayer and UnRegisterPlayer add and remove minions,
 * choose the head, outline it through MinionCosmeticChooser and respace everyone by AngleFromHead.
 * During a tutorial step every minion is stopped; only the matching button ends the step, unlocks
 * that move and resumes them. Input is read only once introFinished is set and the level has run
 * for one second.
 */
using System.Collections.Generic;
using Tordabex.ObjectPool;
using UnityEngine;
using Rewired;
using System.Linq;

namespace telrano.ludum34
{
    public class PlayerInput : MonoBehaviour
    {
        #region Variables
        /// <summary>
        /// none means normal play; any other step keeps the minions stopped until its button is
        /// pressed.
        /// </summary>
        public enum TutorialStep { none, jump, dash, changeDirection }

        TutorialStep currentTutorialStep = TutorialStep.none;

        public bool introFinished;

        /// <summary>
        /// Each move stays locked until its tutorial step has been completed once; nothing in this
        /// class locks it again.
        /// </summary>
        public bool tutorialJumpBlocked = true;
        public bool tutorialDashBlocked = true;
        public bool tutorialChangeDirectionBlocked = true;

        Player playerInput;
        #endregion

        #region Base Methods
        void Awake ()
        {
            Reference.playerInput = this;
            // Only Rewired player 0 is read.
            playerInput = ReInput.players.GetPlayer(0);
        }

        void Update()
        {
            if (Time.timeSinceLevelLoad < 1)
                return;
            if (introFinished)
            {
                GetInput();
            }

               
        }
        #endregion

        #region Methods

        void GetInput ()
        {
            // Each check below clears the step before acting, so the checks after it in the same
            // frame see none, and a single press finishes only one step.
            if (currentTutorialStep != TutorialStep.none)
            {
                if (playerInput.GetButtonDown("Action") && currentTutorialStep == TutorialStep.jump)
                {
                    tutorialJumpBlocked = false;
                    SetTutorialStep(TutorialStep.none);
                    Jump();
                }

                // Either button finishes the dash step.
                if (playerInput.GetButtonDown("Action") || playerInput.GetButtonDown("ChangeDirection"))
                {
                    if (currentTutorialStep == TutorialStep.dash)
                    {
                        tutorialDashBlocked = false;
                        SetTutorialStep(TutorialStep.none);
                        Jump();
                    }
                }

                if (playerInput.GetButtonDown("ChangeDirection") && currentTutorialStep == TutorialStep.changeDirection)
                {
                    tutorialChangeDirectionBlocked = false;
                    SetTutorialStep(TutorialStep.none);
                    ChangeDirection();
                }

            }
            else
            {
                // While the head is jumping and dash is unlocked, both buttons dash; otherwise
                // Action jumps and ChangeDirection turns, each only once unlocked. With dash still
                // locked, a press in the air falls through to Jump or ChangeDirection, whose own
                // guards then refuse it because the head is jumping.
                if (playerInput.GetButtonDown("Action"))
                {
                    if (Reference.headPlayerMinion.jumping && !tutorialDashBlocked)
                    {
                        Dash();
                    }
                    else if(!tutorialJumpBlocked)
                    {
                        Jump();
                    }
                }
                if (playerInput.GetButtonDown("ChangeDirection"))
                {
                    if (Reference.headPlayerMinion.jumping && !tutorialDashBlocked)
                    {
                        Dash();
                    }
                    else if(!tutorialChangeDirectionBlocked)
                    {
                        ChangeDirection();
                    }
                }
            }

        }

        void Jump()
        {
            // Refused while the head is jumping, has been falling for more than 0.15 s or is
            // turning, so a fall of up to 0.15 s still allows a jump.
            if (Reference.headPlayerMinion != null)
            {
                if (Reference.headPlayerMinion.jumping || Reference.headPlayerMinion.fallingTime > .15f || Reference.headPlayerMinion.changingDirection)
                    return;
            }

            // Every minion, the head included, gets its own action built from the head's position,
            // speed and height as they are in this frame.
            for (int i = 0; i < Reference.control.controllers.Count; i++)
            {
                Reference.control.controllers[i].EnqueueAction(new JumpAction(Reference.headPlayer.transform.position, Reference.headPlayerMinion.MinionSpeed, Reference.headPlayer.transform.position.y));
            }
        }

        void Dash()
        {
            if (Reference.headPlayerMinion != null)
            {
                // Allowed only in the air and once per jump: dashedThisJump blocks a second dash,
                // and a dash or turn already under way blocks it too.
                if (Reference.headPlayerMinion.controller.isGrounded || Reference.headPlayerMinion.changingDirection || Reference.headPlayerMinion.dashing || Reference.headPlayerMinion.dashedThisJump)
                    return;
            }

            for (int i = 0; i < Reference.control.controllers.Count; i++)
            {
                Reference.control.controllers[i].EnqueueAction(new DashAction(Reference.headPlayer.transform.position, Reference.headPlayerMinion.MinionSpeed, Reference.headPlayer.transform.position.y));
            }

        }


        void ChangeDirection()
        {
            // Same guard as Jump.
            if (Reference.headPlayerMinion != null)
            {
                if (Reference.headPlayerMinion.jumping || Reference.headPlayerMinion.fallingTime > .15f || Reference.headPlayerMinion.changingDirection)
                    return;
            }


            for (int i = 0; i < Reference.control.controllers.Count; i++)
            {
                Reference.control.controllers[i].EnqueueAction(new ChangeDirectionAction(Reference.headPlayer.transform.position, Reference.headPlayerMinion.MinionSpeed, Reference.headPlayer.transform.position.y, false));
            }


        }

        /// <summary>
        /// The minion added to an empty list becomes head and is outlined. Adding a minion that is
        /// already listed changes nothing but the respacing.
        /// </summary>
        public void RegisterPlayer (Minion controller)
        {
            if (controller!= null && !Reference.control.controllers.Contains(controller))
            {
                Reference.control.controllers.Add(controller);
            }

            if (Reference.control.controllers.Count == 1)
            {
                Reference.headPlayer = controller.transform;
                Reference.headPlayerMinion = controller;
                controller.GetComponent<MinionCosmeticChooser>().ConvertThisMinionInHead();


            }


            // Mathf.Lerp clamps t to 0..1. For example, with SpawnDistance 10, MinSpawnDistance 4,
            // CompactUntilMobIsSize 6 and 3 minions, t is 0.5 and the spacing is 7, giving angles
            // 0, 7 and 14; from 6 minions on, the spacing stays at 4.
            float currentSpawnDistance = Mathf.Lerp(Reference.control.SpawnDistance, Reference.control.MinSpawnDistance, (float)Reference.control.controllers.Count / Reference.control.CompactUntilMobIsSize);
            for (int i = 0; i < Reference.control.controllers.Count; i++)
            {
                Reference.control.controllers[i].AngleFromHead = i * currentSpawnDistance;
            }

        }

        /// <summary>
        /// Removing a minion that is not in the list does nothing.
        /// </summary>
        public void UnRegisterPlayer(Minion controller)
        {
            if (controller != null && Reference.control.controllers.Contains(controller))
            {
                Reference.control.controllers.Remove(controller);
                if (Reference.headPlayerMinion == controller)
                {
                    controller.GetComponent<MinionCosmeticChooser>().ConvertThisMinionInNormal();
                    if (Reference.control.controllers.Count > 0)
                    {
                        // Index 0, the earliest registered minion still left, becomes head.
                        Reference.headPlayerMinion = Reference.control.controllers[0];
                        Reference.headPlayer = Reference.headPlayerMinion.transform;

                        // difference is the new head's backlog, which is thrown away; each
                        // follower below then loses that many of its newest actions.
                        int difference = Reference.headPlayerMinion.myActions.Count;
                        Reference.headPlayerMinion.myActions.Clear();
                        Reference.headPlayerMinion.GetComponent<MinionCosmeticChooser>().ConvertThisMinionInHead();



                        List<MinionAction> tempActionList = new List<MinionAction>();
                        for (int i = 1; i < Reference.control.controllers.Count; i++)
                        {
                            Minion mini = Reference.control.controllers[i];

                            // A follower with no more than difference actions loses them all; with
                            // difference 2 and 5 queued, the oldest 3 are kept.
                            if (mini.myActions.Count <= difference)
                            {
                                mini.myActions.Clear();
                                continue;
                            } 
                        

                            tempActionList.Clear();
                            // The oldest count minus difference actions are kept.
                            int keep = mini.myActions.Count - difference;
                            for (int j = 0; j < keep; j++)
                            {
                                tempActionList.Add(mini.myActions.Dequeue());
                            }

                            mini.myActions.Clear();

                            // The kept actions are put back in their order.
                            for (int j = 0; j < tempActionList.Count; j++)
                            {
                                mini.myActions.Enqueue(tempActionList[j]);
                            }

                        }
                    }
                }

                // Respacing with the smaller count closes the gap, and the spacing widens back
                // toward SpawnDistance as the mob shrinks.
                float currentSpawnDistance = Mathf.Lerp(Reference.control.SpawnDistance, Reference.control.MinSpawnDistance, (float)Reference.control.controllers.Count / Reference.control.CompactUntilMobIsSize);
                for (int i = 0; i < Reference.control.controllers.Count; i++)
                {
                    Reference.control.controllers[i].AngleFromHead = i * currentSpawnDistance;
                }
            }
        }

        /// <summary>
        /// Stops or resumes the minions registered at the time of the call; the UI is told of every
        /// change, none included.
        /// </summary>
        public void SetTutorialStep (TutorialStep tutorialStep)
        {
            currentTutorialStep = tutorialStep;
            UI.SetTutorialStep(currentTutorialStep);

            if (currentTutorialStep != TutorialStep.none)
            {
                for (int i = 0; i < Reference.control.controllers.Count; i++)
                {
                    Reference.control.controllers[i].StopPlayer();
                }
            }
            else
            {

                for (int i = 0; i < Reference.control.controllers.Count; i++)
                {
                    Reference.control.controllers[i].ResumePlayer();
                }

            }
        }



        #endregion
    }
}
