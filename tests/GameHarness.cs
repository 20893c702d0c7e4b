using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Stubs;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Runs a Game1 the way Program.Main joins it (with the stand-in controller) and steps a test
    /// script through its Update loop: each value the script yields is a number of frames to wait,
    /// 60 frames a second of game time.
    /// </summary>
    public class GameHarness : DrawableGameComponent
    {
        public const int Second = 60;

        public Game1 Game1 { get; private set; }
        public VirtualGamePad Pad { get; private set; }
        public bool Finished { get; private set; }
        Color[] screen;
        bool capture;
        int wait, frames;
        IEnumerator<int> steps;
        Exception failure;

        GameHarness(Game1 game, VirtualGamePad pad)
            : base(game)
        {
            Game1 = game;
            Pad = pad;
        }

        /// <summary>
        /// Plays the script in a new game with its save folder in saveFolder, in a process of its
        /// own, since MonoGame runs one game a process; returns whether the script ran to its end
        /// before the game exited.
        /// </summary>
        public static bool Play(Func<GameHarness, IEnumerable<int>> script, string saveFolder = null, bool trial = true)
        {
            ProcessStartInfo start = new ProcessStartInfo("dotnet");
            start.ArgumentList.Add(typeof(GameHarness).Assembly.Location);
            start.ArgumentList.Add(script.Method.DeclaringType.FullName);
            start.ArgumentList.Add(script.Method.Name);
            start.ArgumentList.Add(trial ? "trial" : "full");
            start.Environment["XDG_DATA_HOME"] = saveFolder ?? NewFolder();
            start.RedirectStandardOutput = true;
            start.RedirectStandardError = true;
            using (Process game = Process.Start(start))
            {
                Task<string> errors = game.StandardError.ReadToEndAsync();
                string output = game.StandardOutput.ReadToEnd();
                game.WaitForExit();
                Assert.True(game.ExitCode == 0 || game.ExitCode == 2, "the game failed:\n" + output + errors.Result);
                return game.ExitCode == 0;
            }
        }

        public static void Run(Func<GameHarness, IEnumerable<int>> script, string saveFolder = null, bool trial = true)
        {
            Assert.True(Play(script, saveFolder, trial), "the game exited before the script ended");
        }

        /// <summary>
        /// The game's process: joins the game as Program.Main does and plays the named script.
        /// </summary>
        public static int Main(string[] args)
        {
            object owner = Activator.CreateInstance(Type.GetType(args[0]));
            MethodInfo script = owner.GetType().GetMethod(args[1], BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            Guide.IsTrialMode = args[2] == "trial";
            using (Game1 game = new Game1())
            {
                VirtualGamePad pad = new VirtualGamePad(game);
                game.Components.Add(pad);
                GameHarness harness = new GameHarness(game, pad);
                harness.steps = ((IEnumerable<int>)script.Invoke(owner, new object[] { harness })).GetEnumerator();
                game.Components.Add(harness);
                game.Run();
                if (harness.failure != null)
                {
                    Console.Error.WriteLine(harness.failure);
                    return 1;
                }
                return harness.Finished ? 0 : 2;
            }
        }

        public static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        public override void Update(GameTime gameTime)
        {
            frames++;
            if (wait > 0)
            {
                wait--;
                return;
            }
            try
            {
                Assert.True(frames < 120 * Second, "the script took too long");
                if (steps.MoveNext())
                {
                    wait = steps.Current - 1;
                }
                else
                {
                    Finished = true;
                    Game.Exit();
                }
            }
            catch (Exception e)
            {
                failure = e;
                Game.Exit();
            }
        }

        public override void Draw(GameTime gameTime)
        {
            if (capture)
            {
                screen = new Color[GraphicsDevice.PresentationParameters.BackBufferWidth * GraphicsDevice.PresentationParameters.BackBufferHeight];
                GraphicsDevice.GetBackBufferData(screen);
                capture = false;
            }
        }

        /// <summary>
        /// Asks for the next drawn frame; Screen holds it once the script has waited for it.
        /// </summary>
        public IEnumerable<int> Capture()
        {
            screen = null;
            capture = true;
            while (screen == null)
            {
                yield return 1;
            }
        }

        public Color Pixel(int x, int y)
        {
            return screen[y * GraphicsDevice.PresentationParameters.BackBufferWidth + x];
        }

        /// <summary>
        /// How many pixels of the captured frame, or of an area of it, have this colour.
        /// </summary>
        public int Count(Color color)
        {
            return Count(color, new Rectangle(0, 0, 800, 600));
        }

        public int Count(Color color, Rectangle area)
        {
            int count = 0;
            for (int y = area.Top; y < area.Bottom; y++)
            {
                for (int x = area.Left; x < area.Right; x++)
                {
                    count += Pixel(x, y) == color ? 1 : 0;
                }
            }
            return count;
        }

        internal Dude Dude
        {
            get { return Field<Dude>(Game1, "dude"); }
        }

        internal DotManager Dots
        {
            get { return Field<DotManager>(Game1, "dotManager"); }
        }

        /// <summary>
        /// Puts a ball of this value on the collector; the next frame scores it.
        /// </summary>
        internal Dot Ball(int value)
        {
            List<Texture2D> textures = new List<Texture2D>();
            foreach (string name in new[] { "1", "2", "3", "4" })
            {
                textures.Add(Game1.Content.Load<Texture2D>(name));
            }
            Dot dot = new Dot(Dude.DudeRec.Center.ToVector2() - new Vector2(16), value, Game1.Content, textures);
            dot.Update(new GameTime());
            Dots.Dots.Add(dot);
            return dot;
        }

        /// <summary>
        /// Presses the button and lets it go once the game has read it down for that many frames
        /// (frames that run late share one reading of the controller); eachFrame runs after every
        /// frame.
        /// </summary>
        public IEnumerable<int> Hold(Buttons button, int frames, Action eachFrame = null)
        {
            Pad.Press(button);
            for (int seen = 0; seen < frames; seen += IsDown(button) ? 1 : 0)
            {
                yield return 1;
                eachFrame?.Invoke();
            }
            Pad.Release(button);
            while (IsDown(button))
            {
                yield return 1;
            }
        }

        public IEnumerable<int> Tap(Buttons button)
        {
            return Hold(button, 1);
        }

        /// <summary>
        /// Whether the game's Update read the button down in this frame.
        /// </summary>
        bool IsDown(Buttons button)
        {
            GamePadState padState = (GamePadState)typeof(Game1).GetProperty("padState", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Game1);
            return padState.IsButtonDown(button);
        }

        public IEnumerable<int> Until(Func<bool> condition)
        {
            while (!condition())
            {
                yield return 1;
            }
        }

        /// <summary>
        /// From the start: A on the title, then the main menu.
        /// </summary>
        public IEnumerable<int> ToMenu()
        {
            foreach (int frame in Tap(Buttons.A)) yield return frame;
            foreach (int frame in Until(() => Game1.showMenu && !Game1.gameOpen)) yield return frame;
        }

        /// <summary>
        /// From the start: the title, then Settings from the menu.
        /// </summary>
        public IEnumerable<int> ToSettings()
        {
            foreach (int frame in ToMenu()) yield return frame;
            Game1.selectedMenu = 3;
            foreach (int frame in Tap(Buttons.A)) yield return frame;
            Assert.True(Game1.showSettings);
        }

        /// <summary>
        /// From the menu: Start Game, then the countdown until play starts.
        /// </summary>
        public IEnumerable<int> ToRound()
        {
            Game1.selectedMenu = 1;
            foreach (int frame in Tap(Buttons.A)) yield return frame;
            foreach (int frame in Until(() => Game1.IsGameActive)) yield return frame;
        }

        public T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);
        }
    }
}
