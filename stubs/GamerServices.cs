// Stand-in for Microsoft.Xna.Framework.GamerServices (Xbox LIVE: sign-in, guide and marketplace),
// which MonoGame does not have. The guide never shows, the game is always the trial unless a test
// itself sets the full version, and there is no marketplace to open.
using System;

namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        public static bool IsVisible
        {
            get { return false; }
        }

        /// <summary>
        /// Answers unpaid; only the tests assembly can set the full version.
        /// </summary>
        public static bool IsTrialMode { get; internal set; } = true;

        public static void ShowMarketplace(PlayerIndex player)
        {
            throw new InvalidOperationException("There is no marketplace here.");
        }
    }

    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Microsoft.Xna.Framework.Game game)
            : base(game)
        {
        }
    }
}
