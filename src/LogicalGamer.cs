/*
 * Maps logical gamer slots to controller PlayerIndex values through a table that starts as
 * One–Four in order. SetPlayerIndex remaps a slot, and any slot outside the table's four entries
 * throws IndexOutOfRangeException.
 */
using Microsoft.Xna.Framework;

namespace Game
{
    public static class LogicalGamer
    {
        private static readonly PlayerIndex[] playerIndices = new PlayerIndex[]
                {
                    PlayerIndex.One,
                    PlayerIndex.Two,
                    PlayerIndex.Three,
                    PlayerIndex.Four,
                };

        public static PlayerIndex GetPlayerIndex(LogicalGamerIndex index)
        {
            return playerIndices[(int)index];
        }

        public static void SetPlayerIndex(LogicalGamerIndex gamerIndex, PlayerIndex playerIndex)
        {
            playerIndices[(int)gamerIndex] = playerIndex;
        }
    }
}
