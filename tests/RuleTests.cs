/*
 * Each fact hands a script to GameHarness.Run, which plays it in a fresh game process with its own
 * save folder. The script yields frame counts, sets the game's fields directly between frames, and
 * asserts on what the following frames leave behind. A run fails when an assertion throws or when
 * the game exits before the script's last step.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The rules, branches and error paths that the features rest on.
    /// </summary>
    public class RuleTests
    {
        [Fact]
        public void DotValuesScoreByTheBucketTheBarIsIn()
        {
            GameHarness.Run(Buckets);
        }

        IEnumerable<int> Buckets(GameHarness h)
        {
            // Lets one frame pass before the game's state is touched.
            yield return 1;
            Game1 game = h.Game1;
            // Pairs of bucket and expected multiplier: 0 to 29 score nothing, 30 to 119 once, 120
            // to 209 twice, 210 to 299 three times, and 300 nothing again.
            int[,] cases = { { 0, 0 }, { 29, 0 }, { 30, 1 }, { 119, 1 }, { 120, 2 }, { 209, 2 }, { 210, 3 }, { 299, 3 }, { 300, 0 } };
            for (int i = 0; i < cases.GetLength(0); i++)
            {
                game.CurrentBucket = cases[i, 0];
                game.CurrentScore = 0;
                game.AddDotValue(5);
                // The multiplier comes from the bucket before the value is added: at 29 the value
                // scores nothing, even though the bucket ends at 34.
                Assert.Equal(5 * cases[i, 1], game.CurrentScore);
                Assert.Equal(cases[i, 0] + 5, game.CurrentBucket);
            }
            game.CurrentBucket = 130;
            game.CurrentScore = 0;
            // Negative values use the same bands: at 130 the multiplier is 2, so -7 scores -14 and
            // the bucket falls to 123.
            game.AddDotValue(-7);
            Assert.Equal(-14, game.CurrentScore);
            Assert.Equal(123, game.CurrentBucket);
        }

        [Fact]
        public void BankingNeedsTheFloorAndTheCollectorGrowsAndStaysInTheArena()
        {
            GameHarness.Run(Banking);
        }

        IEnumerable<int> Banking(GameHarness h)
        {
            Game1 game = h.Game1;
            foreach (int frame in h.ToMenu()) yield return frame;
            foreach (int frame in h.ToRound()) yield return frame;
            // Dots are cleared here and after every held frame so that no ball reaches the
            // collector and changes the numbers under test.
            h.Dots.Dots.Clear();
            game.CurrentBucket = 25;
            game.CurrentScore = 7;
            // With the bucket at 25, below the first scoring band, A banks nothing and leaves the
            // bucket as it is.
            foreach (int frame in h.Hold(Buttons.A, 2, () => h.Dots.Dots.Clear())) yield return frame;
            Assert.Equal(0, game.LevelBucket);
            Assert.Equal(0, game.AllTimeScore);
            Assert.Equal(25, game.CurrentBucket);

            game.CurrentBucket = 180;
            game.CurrentScore = -3;
            // With the bucket at 180, X clears a negative score and sets the size to 3, making the
            // collector 96 wide, three times 32.
            foreach (int frame in h.Hold(Buttons.X, 1, () => h.Dots.Dots.Clear())) yield return frame;
            Assert.Equal(0, game.CurrentScore);
            Assert.Equal(3.0f, game.CurrentSize, 3);
            Assert.Equal(96, h.Dude.DudeRec.Width);

            game.CurrentScore = 40;
            game.BonusScore = 2;
            // Banking moves 150 of the bucket's 180 into LevelBucket, leaving 30, and adds score
            // plus bonus, 40 + 2 = 42, to both totals.
            foreach (int frame in h.Hold(Buttons.A, 1, () => h.Dots.Dots.Clear())) yield return frame;
            Assert.Equal(150, game.LevelBucket);
            Assert.Equal(42, game.AllTimeScore);
            Assert.Equal(42, game.LevelScore);
            Assert.Equal(30, game.CurrentBucket);
            Assert.Equal(0, game.CurrentScore);
            // After banking, X gives the collector back its width of 32.
            foreach (int frame in h.Hold(Buttons.X, 1, () => h.Dots.Dots.Clear())) yield return frame;
            Assert.Equal(32, h.Dude.DudeRec.Width);

            // These holds last long enough to push the collector against each wall; its position
            // then stops 16, half its width, inside the arena's 50 to 1050 edges.
            foreach (int frame in h.Hold(Buttons.DPadRight, 120, () => h.Dots.Dots.Clear())) yield return frame;
            foreach (int frame in h.Hold(Buttons.DPadUp, 120, () => h.Dots.Dots.Clear())) yield return frame;
            Assert.Equal(new Vector2(1050 - 16, 50 + 16), h.Dude.DudePosition);
            foreach (int frame in h.Hold(Buttons.DPadLeft, 220, () => h.Dots.Dots.Clear())) yield return frame;
            foreach (int frame in h.Hold(Buttons.DPadDown, 220, () => h.Dots.Dots.Clear())) yield return frame;
            Assert.Equal(new Vector2(50 + 16, 1050 - 16), h.Dude.DudePosition);
        }

        [Fact]
        public void BallsSpawnFromAllEightEdgePoints()
        {
            GameHarness.Run(SpawnPoints);
        }

        IEnumerable<int> SpawnPoints(GameHarness h)
        {
            yield return 1;
            HashSet<Vector2> used = new HashSet<Vector2>();
            // Each pass clears the dots and runs one spawn beside a 32-square collector at
            // 500,500, so exactly one new dot is expected.
            for (int i = 0; i < 400; i++)
            {
                h.Dots.Dots.Clear();
                h.Dots.Update(new GameTime(), new Rectangle(500, 500, 32, 32), h.Game1);
                Dot dot = h.Dots.Dots.Single();
                // Takes the dot back to where it spawned, treating it as 32 plus 3 per point of
                // value wide and as having moved one step of its momentum.
                int half = (32 + Math.Abs(dot.Value) * 3) / 2;
                used.Add(dot.DotPosition - new Vector2(half) - new Vector2(dot.XMomentum, dot.YMomentum));
            }
            // The set of spawn points seen over 400 tries must equal the game's positions list;
            // both are sorted so order does not matter.
            Assert.Equal(h.Game1.positions.OrderBy(p => p.X).ThenBy(p => p.Y), used.OrderBy(p => p.X).ThenBy(p => p.Y));
        }

        [Fact]
        public void FullVersionMenuStopsAtSettings()
        {
            // Runs the full version rather than the trial.
            GameHarness.Run(FullMenu, null, false);
        }

        IEnumerable<int> FullMenu(GameHarness h)
        {
            foreach (int frame in h.ToMenu()) yield return frame;
            Assert.Equal(1, h.Game1.selectedMenu);
            // Four presses down from Start Game must leave the selection on 3, the Settings entry.
            for (int i = 0; i < 4; i++)
            {
                foreach (int frame in h.Tap(Buttons.DPadDown)) yield return frame;
            }
            Assert.Equal(3, h.Game1.selectedMenu);
        }

        [Fact]
        public void UnreadableSaveGivesDefaultsAndKeepsTheSettingsInMemory()
        {
            string folder = GameHarness.NewFolder();
            // Puts unreadable text where the options file would be, in the container folder under
            // the save folder.
            string file = Path.Combine(folder, Global.containerName, Global.fileName_options);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, "not a save");
            GameHarness.Run(Unreadable, folder, false);
            // After the game exits, the file must hold XML with the default volumes.
            XElement save = XElement.Load(file);
            Assert.Equal("20", save.Element("soundVolume").Value);
            Assert.Equal("50", save.Element("musicVolume").Value);
        }

        IEnumerable<int> Unreadable(GameHarness h)
        {
            foreach (int frame in h.ToSettings()) yield return frame;
            // Inside the game, the highscore reads as -1 and the settings hold the defaults 20 and
            // 50.
            Assert.True(h.Game1.checkingForFile);
            Assert.Equal(-1, h.Field<int>(h.Game1, "highscore"));
            Assert.Equal(20, h.Game1.settings.sfxVolume);
            Assert.Equal(50, h.Game1.settings.musicVolume);
            foreach (int frame in h.Tap(Buttons.B)) yield return frame;
            Assert.False(h.Game1.showSettings);
        }

        [Fact]
        public void TrialOverYTriesTheMarketplace()
        {
            GameHarness.Run(TrialOverBuy);
        }

        IEnumerable<int> TrialOverBuy(GameHarness h)
        {
            foreach (int frame in h.ToMenu()) yield return frame;
            // Sets level 3 with the menu hidden, and forces the non-public trialIsEnded property
            // to true through reflection.
            h.Game1.level = 3;
            h.Game1.showMenu = false;
            typeof(Game1).GetProperty("trialIsEnded", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(h.Game1, true);
            // Y must record a purchase error, bring the menu back without help, and reset the
            // level to 1.
            foreach (int frame in h.Tap(Buttons.Y)) yield return frame;
            Assert.True(h.Field<bool>(h.Game1, "isPurchaseError"));
            Assert.True(h.Game1.showMenu);
            Assert.False(h.Game1.showHelp);
            Assert.Equal(1, h.Game1.level);
        }
    }
}
