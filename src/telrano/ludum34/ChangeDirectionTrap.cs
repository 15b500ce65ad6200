/*
 * A trap that, when the head minion touches it while not already changing direction, queues a
 * forced direction change on every controller; other minions touching it do nothing.
 */
using UnityEngine;

namespace telrano.ludum34
{
    public class ChangeDirectionTrap : Trap
    {
        protected override void ActivateTrap(Minion minion)
        {
            // check if this is the last character / head character
            if (minion == Reference.headPlayerMinion && !minion.changingDirection)
            {
                for (int i = 0; i < Reference.control.controllers.Count; i++)
                {
                    // Every controller receives the head player's current position, height and
                    // speed, so all of them turn at the same point.
                    Reference.control.controllers[i].EnqueueAction(new ChangeDirectionAction(Reference.headPlayer.transform.position, Reference.headPlayerMinion.MinionSpeed,
                                                                                             Reference.headPlayer.transform.position.y, true));
                }
            }
        }
    }
}
