/*
 * Plays Game1 feature by feature through GameHarness: each [Fact] hands an iterator to
 * GameHarness.Run, or to Play when the game is expected to quit, and the iterator yields frame
 * counts between its checks. Helpers such as ToMenu, ToRound, Tap, Hold, Until and Capture are
 * themselves frame sequences, and every frame they yield is passed on with foreach, so they run
 * inside the same sequence. Screen checks follow a Capture and use Pixel, or Count on a colour
 * inside a rectangle. The iterators also write game state directly, such as clearing h.Dots.Dots
 * before h.Ball so that one known ball decides the frame, and they read private fields by name
 * through h.Field. Tests that save or record sound give Run a folder from NewFolder and inspect it
 * after the run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// One test for each feature of the game, played through Game1 with the stand-in controller.
    /// </summary>
    public class FeatureTests
    {
        /// <summary>
        /// The 200 by 200 box from (300,200) to (500,400) around the screen's middle, where Round
        /// counts the countdown's black pixels.
        /// </summary>
        static readonly Rectangle Centre = new Rectangle(300, 200, 200, 200);

        [Fact]
        public void StartShowsCreditsThenTitle()
        {
            GameHarness.Run(Start);
        }

        IEnumerable<int> Start(GameHarness h)
        {
            // The first capture falls one second in and the second one five seconds in, so credits
            // shown for under one second or for over five would fail one of the two colour checks.
            yield return GameHarness.Second;
            foreach (int frame in h.Capture()) yield return frame;
            Assert.Equal(new Color(32, 48, 96), h.Pixel(400, 300));
            yield return 4 * GameHarness.Second;
            foreach (int frame in h.Capture()) yield return frame;
            Assert.Equal(new Color(96, 160, 224), h.Pixel(10, 10));
            Assert.True(h.Count(Color.DarkGreen) > 100, "Press A is drawn");
            Assert.True(h.Game1.gameOpen);
        }

        [Fact]
        public void TitleAMakesThePadPlayerOneAndOpensTheTrialMenu()
        {
            GameHarness.Run(Title);
        }

        IEnumerable<int> Title(GameHarness h)
        {
            // Ten frames on the title with no input must leave playerSelected and showMenu false;
            // ToMenu is what turns both true.
            yield return 10;
            Assert.False(h.Game1.playerSelected);
            Assert.False(h.Game1.showMenu);
            foreach (int frame in h.ToMenu()) yield return frame;
            Assert.True(h.Game1.playerSelected);
            // The pad the harness drives must become logical gamer one's controller, expected here
            // as PlayerIndex.One.
            Assert.Equal(PlayerIndex.One, LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One));
            // With Guide.IsTrialMode true, reaching the menu must not prompt for a save device;
            // SaveGame, run with false as Run's third argument, expects the prompt to be done by
            // the time settings open.
            Assert.False(h.Game1.saveDevicePrompted);
            foreach (int frame in h.Capture()) yield return frame;
            // Buy Now sits in the bottom band from y 430 to 490, and Start Game is highlighted in
            // blue near the top; LoadGame finds the high score in the same bottom band.
            Assert.True(h.Count(Color.White, new Rectangle(300, 430, 200, 60)) > 100, "Buy Now is drawn");
            Assert.True(h.Count(Color.Blue, new Rectangle(300, 110, 200, 60)) > 100, "Start Game is highlighted");
        }

        [Fact]
        public void MenuMovesWithinItsItemsAndPicksSettings()
        {
            GameHarness.Run(Menu);
        }

        IEnumerable<int> Menu(GameHarness h)
        {
            foreach (int frame in h.ToMenu()) yield return frame;
            // Items are numbered 1 to 4: after Up the selection must be 1, the top item, with no
            // wrap to the bottom.
            foreach (int frame in h.Tap(Buttons.DPadUp)) yield return frame;
            Assert.Equal(1, h.Game1.selectedMenu);
            // Holding Down for 20 frames must move one item only, from 1 to 2, so a held direction
            // does not repeat within that time.
            foreach (int frame in h.Hold(Buttons.DPadDown, 20)) yield return frame;
            Assert.Equal(2, h.Game1.selectedMenu);
            // Three taps from 2 give 3, then 4, then stay at 4, which shows the bottom limit; Up
            // then gives 3, the item that opens the settings.
            for (int i = 0; i < 3; i++)
            {
                foreach (int frame in h.Tap(Buttons.DPadDown)) yield return frame;
            }
            Assert.Equal(4, h.Game1.selectedMenu);
            foreach (int frame in h.Tap(Buttons.DPadUp)) yield return frame;
            Assert.Equal(3, h.Game1.selectedMenu);
            foreach (int frame in h.Tap(Buttons.A)) yield return frame;
            Assert.True(h.Game1.showSettings);
        }

        [Fact]
        public void MenuExitQuitsTheGame()
        {
            // Play's result must be false once the menu's second item has been chosen; the
            // trailing second in Exit gives the game time to act on it.
            Assert.False(GameHarness.Play(Exit));
        }

        IEnumerable<int> Exit(GameHarness h)
        {
            foreach (int frame in h.ToMenu()) yield return frame;
            foreach (int frame in h.Tap(Buttons.DPadDown)) yield return frame;
            foreach (int frame in h.Tap(Buttons.A)) yield return frame;
            yield return GameHarness.Second;
        }

        [Fact]
        public void RoundCountsDownThenCollectsBanksAndMoves()
        {
            GameHarness.Run(Round);
        }

        IEnumerable<int> Round(GameHarness h)
        {
            foreach (int frame in h.ToMenu()) yield return frame;
            // A on the opened menu hides the menu at once, but the round stays inactive through a
            // countdown: three seconds in, it must still be inactive, with black countdown pixels
            // in Centre.
            foreach (int frame in h.Tap(Buttons.A)) yield return frame;
            Assert.False(h.Game1.showMenu);
            yield return 3 * GameHarness.Second;
            Assert.False(h.Game1.IsGameActive);
            foreach (int frame in h.Capture()) yield return frame;
            Assert.True(h.Count(Color.Black, Centre) > 50, "the countdown is drawn");
            // Until waits for the countdown to end, and 30 more frames let balls appear so that
            // First has one to track.
            foreach (int frame in h.Until(() => h.Game1.IsGameActive)) yield return frame;
            yield return 30;

            Dot flying = h.Dots.Dots.First();
            float distance = Vector2.Distance(flying.DotPosition, h.Dude.DudePosition);
            // Ten frames after the first measurement, the first ball must be nearer the collector
            // than before.
            yield return 10;
            Assert.True(Vector2.Distance(flying.DotPosition, h.Dude.DudePosition) < distance, "balls fly at the collector");

            // Clearing the spawned balls leaves only the test's ball to be collected in the next
            // frame, so the bucket and score changes come from it alone.
            h.Dots.Dots.Clear();
            // A ball from h.Ball(5) must be collected within one frame and add 5 to both
            // CurrentBucket and CurrentScore: from the bucket's starting 30 that gives 35, with a
            // score of 5.
            Dot blue = h.Ball(5);
            yield return 1;
            Assert.DoesNotContain(blue, h.Dots.Dots);
            Assert.Equal(35, h.Game1.CurrentBucket);
            Assert.Equal(5, h.Game1.CurrentScore);
            // CurrentSize is checked one frame after the bucket, which allows the growth to trail
            // the bar by a frame.
            yield return 1;
            Assert.True(h.Game1.CurrentSize > 1.0f, "the collector grows with the bar");

            h.Dots.Dots.Clear();
            // A negative ball subtracts: 35 - 4 = 31 for the bucket and 5 - 4 = 1 for the score.
            h.Ball(-4);
            yield return 1;
            Assert.Equal(31, h.Game1.CurrentBucket);
            Assert.Equal(1, h.Game1.CurrentScore);

            h.Dots.Dots.Clear();
            h.Ball(9);
            yield return 1;
            // The 9-ball lifts the score to 10; A then banks it into both LevelBucket and
            // AllTimeScore and resets CurrentBucket to 30, though the bucket had reached 40.
            foreach (int frame in h.Tap(Buttons.A)) yield return frame;
            Assert.Equal(10, h.Game1.LevelBucket);
            Assert.Equal(10, h.Game1.AllTimeScore);
            Assert.Equal(30, h.Game1.CurrentBucket);

            float x = h.Dude.DudePosition.X;
            // Ten frames of Right must move the collector more than 25 pixels, on average over 2.5
            // a frame.
            foreach (int frame in h.Hold(Buttons.DPadRight, 10)) yield return frame;
            Assert.True(h.Dude.DudePosition.X > x + 25, "the collector moves");
            foreach (int frame in h.Capture()) yield return frame;
            Assert.True(h.Count(Color.Cyan) + h.Count(Color.DarkBlue) > 100, "the level bar is drawn");
        }

        [Fact]
        public void LevelUpShowsTheLevelAndAllowsMoreBalls()
        {
            GameHarness.Run(LevelUp);
        }

        IEnumerable<int> LevelUp(GameHarness h)
        {
            foreach (int frame in h.ToMenu()) yield return frame;
            foreach (int frame in h.ToRound()) yield return frame;
            yield return GameHarness.Second;
            // On level 1, one second of play must hold between 1 and 15 balls; level 2 later
            // allows 16 to 20.
            Assert.InRange(h.Dots.Dots.Count, 1, 15);
            // 295 in the level bar plus the 9-ball must cross the level-up point with no A press:
            // the level turns 2, the bar restarts at 0, and the 9 still reaches AllTimeScore.
            h.Game1.LevelBucket = 295;
            h.Dots.Dots.Clear();
            h.Ball(9);
            yield return 1;
            Assert.Equal(2, h.Game1.level);
            Assert.True(h.Game1.IsLeveledUp);
            Assert.False(h.Game1.IsGameActive);
            Assert.Equal(0, h.Game1.LevelBucket);
            Assert.Equal(9, h.Game1.AllTimeScore);
            foreach (int frame in h.Capture()) yield return frame;
            Assert.True(h.Count(Color.Black, new Rectangle(250, 170, 300, 60)) > 100, "Level 2 is drawn");
            // Until waits out the Level 2 screen, and then one second of play must bring the ball
            // count into 16 to 20.
            foreach (int frame in h.Until(() => h.Game1.IsGameActive)) yield return frame;
            yield return GameHarness.Second;
            Assert.InRange(h.Dots.Dots.Count, 16, 20);
        }

        [Fact]
        public void LosingEveryCollectorEndsTheGameAndStartReturnsToANewGame()
        {
            GameHarness.Run(Lives);
        }

        IEnumerable<int> Deplete(GameHarness h)
        {
            // Four -9 balls in one frame take 36 from the bucket, more than the 30 it starts with
            // in Round, and so cost a life.
            h.Dots.Dots.Clear();
            for (int i = 0; i < 4; i++)
            {
                h.Ball(-9);
            }
            yield return 1;
        }

        IEnumerable<int> Lives(GameHarness h)
        {
            foreach (int frame in h.ToMenu()) yield return frame;
            foreach (int frame in h.ToRound()) yield return frame;
            // AllTimeScore is set to 40 so that its reset to 0 after the game over is a real
            // change.
            h.Game1.AllTimeScore = 40;
            foreach (int frame in Deplete(h)) yield return frame;
            // Losing a life takes Lives from 3 to 2 and stops the round, with Collector Depleted
            // drawn in the band from y 110 to 240.
            Assert.Equal(2, h.Dude.Lives);
            Assert.True(h.Game1.dudeLostLife);
            Assert.False(h.Game1.IsGameActive);
            foreach (int frame in h.Capture()) yield return frame;
            Assert.True(h.Count(Color.Black, new Rectangle(250, 110, 300, 130)) > 100, "Collector Depleted is drawn");

            // Setting Lives to 1 makes the next depletion the last one, so the following Deplete
            // takes Lives to 0 and ends the game.
            h.Dude.Lives = 1;
            foreach (int frame in h.Until(() => h.Game1.IsGameActive)) yield return frame;
            foreach (int frame in Deplete(h)) yield return frame;
            Assert.Equal(0, h.Dude.Lives);
            yield return GameHarness.Second;
            // A second after the last life, the game-over text is up and the menu is still hidden;
            // Start is what leaves this screen.
            Assert.False(h.Game1.showMenu);
            foreach (int frame in h.Capture()) yield return frame;
            Assert.True(h.Count(Color.Black, new Rectangle(200, 50, 400, 300)) > 500, "All Collectors Depleted is drawn");

            // Start after the game over must open the start menu, with isStartGame true, and reset
            // the level to 1, AllTimeScore from 40 to 0 and Lives to 3.
            foreach (int frame in h.Tap(Buttons.Start)) yield return frame;
            Assert.True(h.Game1.showMenu);
            Assert.True(h.Field<bool>(h.Game1, "isStartGame"));
            Assert.Equal(1, h.Game1.level);
            Assert.Equal(0, h.Game1.AllTimeScore);
            Assert.Equal(3, h.Dude.Lives);
        }

        [Fact]
        public void StartPausesToTheMenuAndResumeContinues()
        {
            GameHarness.Run(Pause);
        }

        IEnumerable<int> Pause(GameHarness h)
        {
            foreach (int frame in h.ToMenu()) yield return frame;
            foreach (int frame in h.ToRound()) yield return frame;
            // 12 is set before pausing so that the resume can prove the score survived.
            h.Game1.AllTimeScore = 12;
            foreach (int frame in h.Tap(Buttons.Start)) yield return frame;
            Assert.True(h.Game1.showMenu);
            // isStartGame false marks this as the pause menu rather than the one shown after the
            // title or a game over, and its item 1, selected on opening, resumes the round.
            Assert.False(h.Field<bool>(h.Game1, "isStartGame"));
            Assert.Equal(1, h.Game1.selectedMenu);
            foreach (int frame in h.Tap(Buttons.A)) yield return frame;
            Assert.False(h.Game1.showMenu);
            Assert.True(h.Game1.IsGameActive);
            Assert.Equal(12, h.Game1.AllTimeScore);
        }

        [Fact]
        public void MusicPlaysInRoundsAtItsVolumeAndMovesToTheNextSong()
        {
            GameHarness.Run(Music);
        }

        IEnumerable<int> Music(GameHarness h)
        {
            foreach (int frame in h.ToMenu()) yield return frame;
            // On the menu the first song is loaded into MediaPlayer but paused, and it plays once
            // A starts a round.
            yield return 5;
            Assert.Equal(MediaState.Paused, MediaPlayer.State);
            Assert.Same(h.Game1.musics[0], MediaPlayer.Queue.ActiveSong);
            foreach (int frame in h.Tap(Buttons.A)) yield return frame;
            foreach (int frame in h.Until(() => MediaPlayer.State == MediaState.Playing)) yield return frame;
            // MediaPlayer.Volume follows the music setting out of 100: 0.5 here, and 1.0 at the
            // end of SettingsScreen after musicVolume is set to 100.
            Assert.Equal(0.5f, MediaPlayer.Volume, 3);
            // Waiting for musics[1] to be active and playing shows that the queue moves on to the
            // next song by itself.
            foreach (int frame in h.Until(() => MediaPlayer.Queue.ActiveSong == h.Game1.musics[1] && MediaPlayer.State == MediaState.Playing)) yield return frame;
            // Pausing with Start must pause the music too.
            foreach (int frame in h.Tap(Buttons.Start)) yield return frame;
            Assert.Equal(MediaState.Paused, MediaPlayer.State);
        }

        [Fact]
        public void SettingsChangeTheVolumesAndRumble()
        {
            GameHarness.Run(SettingsScreen);
        }

        IEnumerable<int> SettingsScreen(GameHarness h)
        {
            foreach (int frame in h.ToSettings()) yield return frame;
            Settings settings = h.Game1.settings;
            foreach (int frame in h.Hold(Buttons.DPadRight, 10)) yield return frame;
            Assert.InRange(settings.sfxVolume, 25, 32);
            // A on a volume line jumps the value: from about 30 to 100, from 100 to 0, and for
            // music below from about 40 to 100; Right at 100 and Left at 0 then leave the value
            // where it is.
            foreach (int frame in h.Tap(Buttons.A)) yield return frame;
            Assert.Equal(100, settings.sfxVolume);
            foreach (int frame in h.Hold(Buttons.DPadRight, 5)) yield return frame;
            Assert.Equal(100, settings.sfxVolume);
            foreach (int frame in h.Tap(Buttons.A)) yield return frame;
            Assert.Equal(0, settings.sfxVolume);
            foreach (int frame in h.Hold(Buttons.DPadLeft, 5)) yield return frame;
            Assert.Equal(0, settings.sfxVolume);

            foreach (int frame in h.Tap(Buttons.DPadDown)) yield return frame;
            foreach (int frame in h.Hold(Buttons.DPadLeft, 10)) yield return frame;
            Assert.InRange(settings.musicVolume, 38, 45);
            foreach (int frame in h.Tap(Buttons.A)) yield return frame;
            Assert.Equal(100, settings.musicVolume);

            // Three Downs from the music line, item 2, reach item 4, the rumble line; item 3 is
            // the background menu used by Backgrounds.
            foreach (int frame in h.Tap(Buttons.DPadDown)) yield return frame;
            foreach (int frame in h.Tap(Buttons.DPadDown)) yield return frame;
            foreach (int frame in h.Tap(Buttons.DPadDown)) yield return frame;
            Assert.Equal(4, settings.selectedMenu);
            foreach (int frame in h.Tap(Buttons.A)) yield return frame;
            Assert.False(settings.RumbleOn);
            foreach (int frame in h.Capture()) yield return frame;
            Assert.True(h.Count(Color.Blue, new Rectangle(250, 320, 300, 60)) > 100, "Rumble : Off is highlighted");

            // B leaves settings, and by then MediaPlayer.Volume must carry the musicVolume of 100
            // as 1.0.
            foreach (int frame in h.Tap(Buttons.B)) yield return frame;
            Assert.False(h.Game1.showSettings);
            Assert.Equal(1.0f, MediaPlayer.Volume, 3);
        }

        [Fact]
        public void SoundVolumeSetsHowLoudThePopPlays()
        {
            string folder = GameHarness.NewFolder();
            string heard = Path.Combine(folder, "heard.wav");
            // OpenAL Soft reads the file named by ALSOFT_CONF; its [wave] section makes the wave
            // driver, chosen through ALSOFT_DRIVERS, write everything played to heard.wav in the
            // test's folder.
            File.WriteAllText(Path.Combine(folder, "alsoft.conf"), "[wave]\nfile=" + heard + "\n");
            Environment.SetEnvironmentVariable("ALSOFT_CONF", Path.Combine(folder, "alsoft.conf"));
            Environment.SetEnvironmentVariable("ALSOFT_DRIVERS", "wave");
            try
            {
                GameHarness.Run(Pop, folder);
            }
            finally
            {
                // The finally block sets the driver back to null whatever happens inside Run, so
                // later tests play no sound and write no file.
                Environment.SetEnvironmentVariable("ALSOFT_CONF", null);
                Environment.SetEnvironmentVariable("ALSOFT_DRIVERS", "null");
            }
            // OpenAL writes 32-bit float samples; Pop.wav peaks at 0.705 and the songs at 0.3.
            byte[] wave = File.ReadAllBytes(heard);
            float peak = 0;
            // The search for "data" runs on an ASCII string of the bytes, one character per byte,
            // so the index found is a byte offset; adding 8 steps over the tag and the chunk's
            // 4-byte length to the first sample.
            for (int i = System.Text.Encoding.ASCII.GetString(wave).IndexOf("data") + 8; i + 4 <= wave.Length; i += 4)
            {
                peak = Math.Max(peak, Math.Abs(BitConverter.ToSingle(wave, i)));
            }
            // At sfxVolume 80 the pop should peak at 0.8 × 0.705 = 0.564, so the accepted range
            // runs from 0.524 to 0.604.
            Assert.InRange(peak, 0.8f * 0.705f - 0.04f, 0.8f * 0.705f + 0.04f);
        }

        IEnumerable<int> Pop(GameHarness h)
        {
            foreach (int frame in h.ToMenu()) yield return frame;
            // Music at 0 keeps the songs out of the recording, and sound at 80 gives the 0.8 gain
            // that the peak check expects.
            h.Game1.settings.musicVolume = 0;
            h.Game1.settings.sfxVolume = 80;
            foreach (int frame in h.ToRound()) yield return frame;
            h.Dots.Dots.Clear();
            h.Ball(5);
            // The 30 frames give the pop time to be written to the file, and the action handed to
            // Hold clears balls that spawn meanwhile, so they add no pops of their own.
            foreach (int frame in h.Hold(Buttons.X, 30, () => h.Dots.Dots.Clear())) yield return frame;
        }

        [Fact]
        public void RedBallRumblesThePadFor200Milliseconds()
        {
            GameHarness.Run(Rumble);
        }

        IEnumerable<int> Rumble(GameHarness h)
        {
            foreach (int frame in h.ToMenu()) yield return frame;
            foreach (int frame in h.ToRound()) yield return frame;
            // LowFrequencyRumble and HighFrequencyRumble read the strengths that SDL last passed
            // to VirtualGamePad's rumble callback.
            Assert.Equal(0, h.Pad.LowFrequencyRumble);
            h.Dots.Dots.Clear();
            h.Ball(-2);
            yield return 1;
            // A -2 ball, the red ball of the test's name, sets both motors to full strength,
            // 65535, within one frame.
            Assert.Equal(65535, h.Pad.LowFrequencyRumble);
            Assert.Equal(65535, h.Pad.HighFrequencyRumble);
            // Ten frames after the hit the motor still runs, and sixteen frames after it has
            // stopped; at XNA's default 60 updates a second those checks bracket 200 ms, about 12
            // frames.
            yield return 9;
            Assert.Equal(65535, h.Pad.LowFrequencyRumble);
            yield return 6;
            Assert.Equal(0, h.Pad.LowFrequencyRumble);

            // With RumbleOn false, the same ball must leave the motors at 0.
            h.Game1.settings.RumbleOn = false;
            h.Dots.Dots.Clear();
            h.Ball(-2);
            yield return 1;
            Assert.Equal(0, h.Pad.LowFrequencyRumble);
        }

        [Fact]
        public void BackgroundsArePickedLayerByLayerAndDrawnBehindTheRound()
        {
            GameHarness.Run(Backgrounds);
        }

        IEnumerable<int> Backgrounds(GameHarness h)
        {
            BackGroundControl background = h.Game1.BGControl;
            foreach (int frame in h.ToSettings()) yield return frame;
            // selectedMenu is set directly to 3, the background line, instead of by taps, before A
            // opens the background menu.
            h.Game1.settings.selectedMenu = 3;
            foreach (int frame in h.Tap(Buttons.A)) yield return frame;
            Assert.True(h.Game1.settings.isBGControl);

            // In the background menu, Down then A loads background 2, the fractle texture;
            // ContentManager returns the same cached Texture2D for the same asset name, which lets
            // Assert.Same compare them.
            foreach (int frame in h.Tap(Buttons.DPadDown)) yield return frame;
            foreach (int frame in h.Tap(Buttons.A)) yield return frame;
            Assert.Equal(2, background.loadedBack);
            Assert.Same(h.Game1.Content.Load<Texture2D>("BackGrounds/fractle"), background.backTex);

            // Two more Downs and A open the solid colour list, and A there picks loadedBack 5, the
            // Green texture.
            foreach (int frame in h.Tap(Buttons.DPadDown)) yield return frame;
            foreach (int frame in h.Tap(Buttons.DPadDown)) yield return frame;
            foreach (int frame in h.Tap(Buttons.A)) yield return frame;
            Assert.True(background.isSolidColor);
            foreach (int frame in h.Tap(Buttons.A)) yield return frame;
            Assert.Equal(5, background.loadedBack);
            Assert.Same(h.Game1.Content.Load<Texture2D>("BackGrounds/solid/Green"), background.backTex);

            // Item 5 of the solid colour list is set directly; A on it turns RGB mode on with the
            // cursor on the R line, 1.
            background.selectedMenu = 5;
            foreach (int frame in h.Tap(Buttons.A)) yield return frame;
            Assert.True(background.isRGB);
            Assert.True(background.RGBOn);
            Assert.Equal(1, background.selectedMenu);
            // Three frames of Left must leave R at 1, and sixty of Right raise it into 50 to 70,
            // so each held frame moves it by about one.
            foreach (int frame in h.Hold(Buttons.DPadLeft, 3)) yield return frame;
            Assert.Equal(1, background.R);
            foreach (int frame in h.Hold(Buttons.DPadRight, 60)) yield return frame;
            Assert.InRange(background.R, 50, 70);
            foreach (int frame in h.Tap(Buttons.DPadDown)) yield return frame;
            // G is set to 250 so that ten frames of Right would pass 255; it must stop at 255.
            background.G = 250;
            foreach (int frame in h.Hold(Buttons.DPadRight, 10)) yield return frame;
            Assert.Equal(255, background.G);

            // Each B backs out one layer: from RGB to the solid list, then to the background menu,
            // then to settings, then to the main menu.
            foreach (int frame in h.Tap(Buttons.B)) yield return frame;
            Assert.False(background.isRGB);
            Assert.True(background.isSolidColor);
            foreach (int frame in h.Tap(Buttons.B)) yield return frame;
            Assert.False(background.isSolidColor);
            Assert.True(h.Game1.settings.isBGControl);
            foreach (int frame in h.Tap(Buttons.B)) yield return frame;
            Assert.False(h.Game1.settings.isBGControl);
            Assert.True(h.Game1.showSettings);
            foreach (int frame in h.Tap(Buttons.B)) yield return frame;

            foreach (int frame in h.ToRound()) yield return frame;
            foreach (int frame in h.Capture()) yield return frame;
            // In the round, the backdrop at (100,300) must show the chosen colour: R as held, G at
            // 255, and blue at 1, though the test never touched it.
            Assert.Equal(new Color(background.R, 255, 1), h.Pixel(100, 300));
        }

        [Fact]
        public void FullVersionSavesSettingsAndHighScoreForTheNextGame()
        {
            string folder = GameHarness.NewFolder();
            // SaveGame and LoadGame get the same folder, so the second game reads back the file
            // the first one wrote; the file sits at folder, container, file name, the layout that
            // SaveDevice.GetPath builds.
            GameHarness.Run(SaveGame, folder, false);
            XElement save = XElement.Load(Path.Combine(folder, Global.containerName, Global.fileName_options));
            // Each setting is stored as element text: the banked 9, both volumes at 100, rumble
            // off as false and background 2.
            Assert.Equal("9", save.Element("HighScore").Value);
            Assert.Equal("100", save.Element("soundVolume").Value);
            Assert.Equal("100", save.Element("musicVolume").Value);
            Assert.Equal("false", save.Element("rumbleOn").Value);
            Assert.Equal("2", save.Element("loadedBack").Value);
            GameHarness.Run(LoadGame, folder, false);
        }

        IEnumerable<int> SaveGame(GameHarness h)
        {
            foreach (int frame in h.ToSettings()) yield return frame;
            // By the time settings open in this run the save device has been prompted for, and
            // SaveDevice.PromptForDevice marks it ready at once.
            Assert.True(h.Game1.saveDevicePrompted);
            Assert.True(Global.SaveDevice.IsReady);
            Settings settings = h.Game1.settings;
            // The taps walk through settings: A on sound and on music, each jumping to 100 as in
            // SettingsScreen, then A on the background line, Down and A for background 2, B back,
            // Down to rumble and A to turn it off, and B to leave.
            foreach (int frame in h.Tap(Buttons.A)) yield return frame;
            foreach (int frame in h.Tap(Buttons.DPadDown)) yield return frame;
            foreach (int frame in h.Tap(Buttons.A)) yield return frame;
            foreach (int frame in h.Tap(Buttons.DPadDown)) yield return frame;
            foreach (int frame in h.Tap(Buttons.A)) yield return frame;
            foreach (int frame in h.Tap(Buttons.DPadDown)) yield return frame;
            foreach (int frame in h.Tap(Buttons.A)) yield return frame;
            Assert.Equal(2, h.Game1.BGControl.loadedBack);
            foreach (int frame in h.Tap(Buttons.B)) yield return frame;
            foreach (int frame in h.Tap(Buttons.DPadDown)) yield return frame;
            foreach (int frame in h.Tap(Buttons.A)) yield return frame;
            Assert.False(settings.RumbleOn);
            foreach (int frame in h.Tap(Buttons.B)) yield return frame;

            foreach (int frame in h.ToRound()) yield return frame;
            h.Dots.Dots.Clear();
            // Banking one 9-ball with A makes 9 the high score, and Start returns to the menu; the
            // XML checked after Run holds that 9.
            h.Ball(9);
            yield return 1;
            foreach (int frame in h.Tap(Buttons.A)) yield return frame;
            foreach (int frame in h.Tap(Buttons.Start)) yield return frame;
            Assert.True(h.Game1.showMenu);
        }

        IEnumerable<int> LoadGame(GameHarness h)
        {
            foreach (int frame in h.ToMenu()) yield return frame;
            // Two frames on the menu are allowed for the saved values to be loaded before they are
            // checked.
            yield return 2;
            Assert.Equal(9, h.Field<int>(h.Game1, "highscore"));
            Assert.Equal(100, h.Game1.settings.sfxVolume);
            Assert.Equal(100, h.Game1.settings.musicVolume);
            Assert.False(h.Game1.settings.RumbleOn);
            Assert.Same(h.Game1.Content.Load<Texture2D>("BackGrounds/fractle"), h.Game1.BGControl.backTex);
            foreach (int frame in h.Capture()) yield return frame;
            // The bottom band that shows Buy Now in trial mode shows Highscore: 9 here.
            Assert.True(h.Count(Color.White, new Rectangle(250, 430, 300, 60)) > 100, "Highscore: 9 is drawn");
        }

        [Fact]
        public void TrialBuyNowShowsPurchaseError()
        {
            GameHarness.Run(BuyNow);
        }

        IEnumerable<int> BuyNow(GameHarness h)
        {
            foreach (int frame in h.ToMenu()) yield return frame;
            foreach (int frame in h.Capture()) yield return frame;
            // The white pixel count of Buy Now is taken first, so the error text can be recognised
            // by being wider.
            int buyNow = h.Count(Color.White, new Rectangle(250, 430, 300, 60));
            // With item 4, Buy Now, selected, A in trial mode must set the private isPurchaseError
            // and move the selection to 3.
            h.Game1.selectedMenu = 4;
            foreach (int frame in h.Tap(Buttons.A)) yield return frame;
            Assert.True(h.Field<bool>(h.Game1, "isPurchaseError"));
            Assert.Equal(3, h.Game1.selectedMenu);
            foreach (int frame in h.Capture()) yield return frame;
            Assert.True(h.Count(Color.White, new Rectangle(250, 430, 300, 60)) > buyNow, "Purchase Error, wider than Buy Now, is drawn");
        }

        [Fact]
        public void TrialEndsAfterTheSecondLevelAndSavesNothing()
        {
            string folder = GameHarness.NewFolder();
            // The trial run gets a folder of its own, which must still be empty afterwards: a
            // trial game saves nothing.
            GameHarness.Run(TrialOver, folder);
            Assert.Empty(Directory.GetFileSystemEntries(folder));
        }

        IEnumerable<int> TrialOver(GameHarness h)
        {
            foreach (int frame in h.ToMenu()) yield return frame;
            foreach (int frame in h.ToRound()) yield return frame;
            // Level 2 with 295 in the bar, plus a 9-ball, crosses the level-up point on the second
            // level, which must end the trial.
            h.Game1.level = 2;
            h.Game1.LevelBucket = 295;
            h.Dots.Dots.Clear();
            h.Ball(9);
            yield return 1;
            Assert.True(h.Field<bool>(h.Game1, "<trialIsEnded>k__BackingField"));
            foreach (int frame in h.Capture()) yield return frame;
            Assert.True(h.Count(Color.Blue, new Rectangle(200, 40, 400, 60)) > 100, "Trial Is Over is drawn");
            // A on the Trial Is Over screen goes to the menu and resets the level to 1,
            // AllTimeScore to 0 and the trial-ended flag to false.
            foreach (int frame in h.Tap(Buttons.A)) yield return frame;
            Assert.True(h.Game1.showMenu);
            Assert.Equal(1, h.Game1.level);
            Assert.Equal(0, h.Game1.AllTimeScore);
            Assert.False(h.Field<bool>(h.Game1, "<trialIsEnded>k__BackingField"));
            // A new game and a Start back to the menu repeat the end of SaveGame, so the
            // empty-folder check also covers that path.
            foreach (int frame in h.Tap(Buttons.A)) yield return frame;
            foreach (int frame in h.Tap(Buttons.Start)) yield return frame;
        }

        [Fact]
        public void YOnTheMenuShowsWrappedHelpAndBClosesIt()
        {
            GameHarness.Run(HelpScreen);
        }

        IEnumerable<int> HelpScreen(GameHarness h)
        {
            foreach (int frame in h.ToMenu()) yield return frame;
            // Y opens help, and one frame is given for the text to be laid out before it is read.
            foreach (int frame in h.Tap(Buttons.Y)) yield return frame;
            Assert.True(h.Game1.showHelp);
            yield return 1;
            Help help = h.Field<Help>(h.Game1, "help");
            SpriteFont font = h.Field<SpriteFont>(h.Game1, "helpFont");
            // The shown text is baseText followed by line. Split at its newlines, it must give
            // more than 8 lines, each no wider than 720 pixels in helpFont once trailing spaces
            // are trimmed, which is the width of the help box from x 40 to 760.
            string[] lines = (h.Field<string>(help, "baseText") + h.Field<string>(help, "line")).Split('\n');
            Assert.True(lines.Length > 8, "the text is wrapped");
            Assert.All(lines, line => Assert.True(font.MeasureString(line.TrimEnd()).X <= 720, line));
            foreach (int frame in h.Capture()) yield return frame;
            // The corner pixel outside the box is yellow, and over 500 red text pixels lie inside
            // the box.
            Assert.Equal(Color.Yellow, h.Pixel(5, 5));
            Assert.True(h.Count(Color.Red, new Rectangle(40, 30, 720, 540)) > 500, "the help text is drawn in its box");
            // B closes help and returns to the menu.
            foreach (int frame in h.Tap(Buttons.B)) yield return frame;
            Assert.False(h.Game1.showHelp);
            Assert.True(h.Game1.showMenu);
        }
    }
}
