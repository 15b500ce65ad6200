// Stand-in for Rewired, the input device. Player.Press (a stand-in call made by the host) makes
// GetButtonDown(name) and GetAnyButtonDown() true during the next frame only.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public class Player
    {
        private readonly HashSet<string> pressed = new HashSet<string>();
        private readonly HashSet<string> down = new HashSet<string>();

        internal Player() { }

        /// <summary>Presses the named button; it reads as down during the next frame.</summary>
        public void Press(string actionName)
        {
            pressed.Add(actionName);
        }

        internal void NextFrame()
        {
            down.Clear();
            down.UnionWith(pressed);
            pressed.Clear();
        }

        public bool GetButtonDown(string actionName)
        {
            return down.Contains(actionName);
        }

        public bool GetAnyButtonDown()
        {
            return down.Count > 0;
        }
    }

    public class PlayerList
    {
        private readonly Dictionary<int, Player> players = new Dictionary<int, Player>();

        internal PlayerList()
        {
            Engine.FrameStarted += () =>
            {
                foreach (Player p in players.Values)
                    p.NextFrame();
            };
        }

        public Player GetPlayer(int playerId)
        {
            if (!players.TryGetValue(playerId, out Player p))
                players[playerId] = p = new Player();
            return p;
        }
    }

    public static class ReInput
    {
        public static PlayerList players { get; } = new PlayerList();
    }
}
