using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// One test for each job of the game, played through Game1 with the stand-in controller.
    /// </summary>
    public class JobTests
    {
        [Fact]
        public void StartShowsCreditsThenTitle()
        {
            GameHarness.Run(Start);
        }

        IEnumerable<int> Start(GameHarness h)
        {
            yield return GameHarness.Second;
            foreach (int frame in h.Capture()) yield return frame;
            Assert.Equal(new Color(32, 48, 96), h.Pixel(400, 300));
            yield return 3 * GameHarness.Second;
            foreach (int frame in h.Capture()) yield return frame;
            Assert.Equal(new Color(96, 160, 224), h.Pixel(10, 10));
            Assert.True(h.Count(Color.DarkGreen) > 100, "Press A is drawn");
            Assert.True(h.Game1.gameOpen);
        }
    }
}
