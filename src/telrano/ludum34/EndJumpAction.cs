/*
 * A minion action whose PerformAction does nothing and always returns false.
 */
using UnityEngine;

namespace telrano.ludum34 {
    public class EndJumpAction : MinionAction {
        public EndJumpAction () {
        }

        public override bool PerformAction (Minion minion) {
            return false;
        }
    }
}
