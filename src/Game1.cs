/*
 * Runs an XNA game in which a collector moves around a 1000 by 1000 arena, fills an unbanked round
 * bar from collisions, and banks that bar into level progress. Update and Draw walk the same
 * ladder of screens in the same priority: the trial-over screen, the title screen (gameOpen), the
 * menu with its background, settings and help sub-screens (showMenu), and then play. Play runs a
 * countdown while IsGameActive is false and live gameplay once it is true, and reset drops it back
 * to the countdown. Round and level scoring live in shared public properties that AddDotValue and
 * LockInCurrentBucket change. Music, settings and the high score persist through an EasyStorage
 * device set up in Initialize and read when the menu first opens.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

#endregion

namespace Game
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Eight fixed points on the arena's edges, two per side at the thirds; Initialize fills
        /// them in arena-local coordinates without the 50-pixel margin, so with the 1000-wide arena
        /// they sit at 333 and 666 along each edge.
        /// </summary>
        public List<Vector2> positions = new List<Vector2>();
       // Variables
       //------------------------ Saved Data ---------------

        SaveData saveData;
        /// <summary>
        /// Same SharedSaveDevice that setupSavedStorage publishes as Global.SaveDevice; the read
        /// and save paths go through Global.SaveDevice.
        /// </summary>
        EasyStorage.IAsyncSaveDevice saveDevice;
        /// <summary>
        /// -1 means no saved high score has been read; while it stays negative the menu calls
        /// readSavedData every frame, and the menu draws it as 0.
        /// </summary>
        int highscore = -1;

       // ------------------------- End Saved Data -----------


        public Random rnd;
        /// <summary>
        /// Starts at 1 and rises by one on each level-up; restartGame puts it back to 1.
        /// </summary>
        public int level;
        /// <summary>
        /// Fractional part added to level in GameLevelDifficulty; AddDotValue and restartLevel set
        /// it back to 0.
        /// </summary>
        public float levelDifficulty;

        Texture2D turret;

        /// <summary>
        /// Number drawn during the countdown, worked out as 5 minus the elapsed seconds.
        /// </summary>
        int cntDown = 0;
        int previousCntDown = 0;

        /// <summary>
        /// Level-one hint picked every frame by DrawScreenInfo from combined progress; when empty,
        /// nothing is drawn.
        /// </summary>
        string helpText = "";

        //---------------- Menu control variables -------------------
        public bool showMenu
        {
            get;
            set;
        }
        /// <summary>
        /// True from construction until the title screen is dismissed; while true, Update and Draw
        /// run only the title and player-select flow.
        /// </summary>
        public bool gameOpen
        {
            get;
            set;
        }

        /// <summary>
        /// Index into musics of the track loaded in MediaPlayer; playNextSong and playPrevSong wrap
        /// it around both ends.
        /// </summary>
        int currentSong = 0;
        /// <summary>
        /// Last media state recorded by the MediaPlayer event handlers or set by the song-switch
        /// methods; during play, Stopped here is the signal to advance to the next track.
        /// </summary>
        MediaState currentMediaState = MediaState.Paused;

        /// <summary>
        /// Set once a pad presses A on the title screen and becomes logical player one.
        /// </summary>
        public bool playerSelected
        {
            get;
            set;
        }
        /// <summary>
        /// Keeps the storage-device prompt from being raised again on later title frames.
        /// </summary>
        public bool saveDevicePrompted
        {
            get;
            set;
        }
        public Texture2D creditTex;
        public Texture2D titleTex;

        /// <summary>
        /// Menu sub-screen flags; Update and Draw check settings.isBGControl first, then
        /// showSettings, then showHelp, so only the first one set is handled.
        /// </summary>
        public bool showSettings = false;
        public Settings settings;

        public BackGroundControl BGControl;

        public bool showHelp = false;

        /// <summary>
        /// Set by readSavedData before it looks for the file and not cleared in this class, so the
        /// save file is looked up at most once per run.
        /// </summary>
        public bool checkingForFile
        {
            get;
            set;
        }

        Texture2D whiteTex;
        Texture2D blackTex;
        Texture2D spawnerTex;
        Texture2D menuTitle;

        /// <summary>
        /// Turns false as soon as play is live and back to true once all lives are gone.
        /// </summary>
        bool isStartGame = true; // if set to false means display resume game

        /// <summary>
        /// Ranges 1 to 3, or 1 to 4 in trial mode: 1 start or resume, 2 exit, 3 settings, 4 buy.
        /// </summary>
        public int selectedMenu { get; set; }  // there are two menu options 1) start / resume game 2) exit

        SpriteFont font;
        SpriteFont largeFont;

        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;

        // ------------------  Saved for game logic updates ---------------
        Dude dude;
        Texture2D heart;
        SpriteFont helpFont;

        /// <summary>
        /// Holds AllTimeScore as it stood at the start of the current Update; the level-up
        /// countdown draws it, and since nothing is banked during the countdown it matches the
        /// banked total there.
        /// </summary>
        int oldLevelScore = -1;
        //-------------------------

        DotManager dotManager;
        /// <summary>
        /// Current and previous frame input; Update copies the current states into the old ones at
        /// its very end, so every "up last frame, down now" test compares against the previous
        /// frame.
        /// </summary>
        KeyboardState keyState { get; set; }
        KeyboardState oldKeyState { get; set; }

        GamePadState padState { get; set; }
        GamePadState oldPadState { get; set; }

        /// <summary>
        /// Arena size in world pixels; backgroundRec places the arena at the margin offset.
        /// </summary>
        public int backgroundX { get; private set; }
        public int backgroundY { get; private set; }

        /// <summary>
        /// World offset of the arena's top-left corner, also used by reset to centre the collector.
        /// </summary>
        public int backgroundMarginX { get; private set; }
        public int backgroundMarginY { get; private set; }

        Rectangle backgroundRec;

        //---------------- Progress Bar Variables -----------------------
        public int CurrentBucket { get; set; }
        /// <summary>
        /// Full size of the round bar that the scoringBuckets percents are multiplied by; the
        /// constructor sets it equal to totalLevelBucket, 300.
        /// </summary>
        public int totalCurrentBucket { get; set; }
        /// <summary>
        /// Points of banked LevelBucket that fill the level bar; levelProgress is LevelBucket
        /// divided by this, times 100.
        /// </summary>
        public int totalLevelBucket { get; set; }

        /// <summary>
        /// Unbanked score of the current round; LockInCurrentBucket adds it to AllTimeScore and
        /// LevelScore and zeroes it.
        /// </summary>
        public int CurrentScore { get; set; }
        public int BonusScore { get; set; }
        /// <summary>
        /// Scale set each play frame as 1 + barProgress / 25, so it runs from 1 with an empty round
        /// bar to 5 with a full one.
        /// </summary>
        public float CurrentSize { get; set; }

        Texture2D currBar;

        /// <summary>
        /// Start time of the current timed screen; TimeSpan.Zero means not started, and the first
        /// Draw that needs it stores TotalGameTime here.
        /// </summary>
        TimeSpan startClock = TimeSpan.Zero;

        /// <summary>
        /// False during the countdown that follows a reset and true during live play; Draw sets it
        /// when the countdown ends.
        /// </summary>
        public bool IsGameActive;

        //---------------- Music -------------------
        public List<Song> musics;


        // ------------------ Problem State variables ---------------------
        bool isPurchaseError;
        
        // ------------------ Level Bar --------------
        public int LevelBucket { get; set; }
        public int LevelScore { get; set; }
        /// <summary>
        /// Level plus the fractional levelDifficulty; level 3 with levelDifficulty 0 gives 3.0.
        /// </summary>
        public float GameLevelDifficulty
        {
            get
            {
                return level + levelDifficulty;
            }
        }
        /// <summary>
        /// Chooses the level-up text on the countdown screen; cleared when the countdown ends.
        /// </summary>
        public bool IsLeveledUp { get; set; }

        /// <summary>
        /// Set when a life is lost so the countdown shows the depleted message; cleared by reset
        /// and when the countdown ends.
        /// </summary>
        public bool dudeLostLife { get; set; }  // wait till bar goes empty

        /// <summary>
        /// Unbanked part of the round in percent of totalCurrentBucket above the 30-point floor,
        /// clamped to 0 through 100.
        /// </summary>
        public float barProgress;
        /// <summary>
        /// Banked level progress in percent, drawn in dark blue beneath the cyan barProgress.
        /// </summary>
        public float levelProgress = 0;
        public int previousAllTimeScore;

        /// <summary>
        /// Set when a trial player levels up past level 1; while true, Update and Draw show only
        /// the trial-over screen.
        /// </summary>
        private bool trialIsEnded
        {
            get;
            set;
        }

        //---------- Bot Scoring -------------------

        List<scoringBucket> scoringBuckets;


        /// <summary>
        /// Banked score for the whole game; saveGameData compares it with highscore.
        /// </summary>
        public int AllTimeScore { get; set; }

        Help help;

        /// <summary>
        /// Tint of the level bar's background strip; set to Gray each play frame and to Red while
        /// flashing in the danger zone.
        /// </summary>
        Color levelBarColor;
        /// <summary>
        /// True while CurrentBucket is under 66 percent of the 30-point floor, that is below 19.8,
        /// so 19 or less in whole points.
        /// </summary>
        public bool inDangerZone { get; set; }

        /// <summary>
        /// Sets only plain state; graphics settings, textures and storage come later in Initialize
        /// and LoadContent, once the graphics device exists.
        /// </summary>
        public Game1()
            : base()
        {
            helpText = "";
            currentSong = 0;
            isStartGame = true;
            previousCntDown = 0;

            showSettings = false;
            showHelp = false;
            
            showMenu = false;
            gameOpen = true;
            playerSelected = false;
            selectedMenu = 1;

            startClock = TimeSpan.Zero;
            level = 1;


            this.backgroundX = 1000;
            this.backgroundY = 1000;

            this.backgroundMarginX = 50;
            this.backgroundMarginY = 50;

            // The GraphicsDeviceManager has to be created in the constructor so the base Game has
            // a device by the time Initialize runs.
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";


            // The collector starts with three lives, the same count restartGame restores.
            dude = new Dude();
            dude.Lives = 3;

            dotManager = new DotManager(this);

            // 300 is the full bar for both the round and the level, so the percents below convert
            // to 30, 90, 90 and 90 points.
            totalLevelBucket = 300;

            totalCurrentBucket = totalLevelBucket;  //initialized / default for ovelayUI
            LevelBucket = 0;

            IsLeveledUp = false;

            // Four bands of the round bar, low to high; AddDotValue walks them as running totals
            // 30, 120, 210 and 300 to pick the score multiplier, and the first band's amount is
            // also the floor every round starts from.
            scoringBuckets = new List<scoringBucket>();
            scoringBuckets.Add(new scoringBucket() { percent = .10f, scoreMultiplier = 0, barColor = Color.Red, size = 1.0f }); // player leaks lives if dumped
            scoringBuckets.Add(new scoringBucket() { percent = .30f, scoreMultiplier = 1, barColor = Color.Yellow, size = 1.20f });
            scoringBuckets.Add(new scoringBucket() { percent = .30f, scoreMultiplier = 2, barColor = Color.Blue, size = 1.50f });
            scoringBuckets.Add(new scoringBucket() { percent = .30f, scoreMultiplier = 3, barColor = Color.Green, size = 2.0f });

            // The round bar starts at the first band's 0.10 of 300, that is 30 points.
            this.CurrentBucket = (int)(scoringBuckets[0].percent * totalCurrentBucket);
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            // Lets the Buy Now item try the marketplace again on each new run.
            isPurchaseError = false;

            // Settings and BGControl are created here because base.Initialize at the end of this
            // method calls LoadContent, which loads their content.
            settings = new Settings();
            BGControl = new BackGroundControl();

            // 800 by 600 back buffer; the viewport-relative positions in Draw are worked out from
            // these sizes.
            graphics.PreferredBackBufferHeight = 600;
            graphics.PreferredBackBufferWidth = 800;
            graphics.ApplyChanges();

            // Arena rectangle: 1000 by 1000 at (50, 50) in world space, drawn through the camera
            // transform.
            backgroundRec = new Rectangle(backgroundMarginX, backgroundMarginY, backgroundX, backgroundY);

            // Integer division gives 1000 / 3 = 333 and 333 * 2 = 666, so the points are (333,0),
            // (666,0), (0,333), (0,666), (1000,333), (1000,666), (333,1000) and (666,1000).
            positions.Add(new Vector2(backgroundRec.Width / 3, 0));
            positions.Add(new Vector2(backgroundRec.Width / 3 * 2, 0));
            positions.Add(new Vector2(0, backgroundRec.Height / 3));
            positions.Add(new Vector2(0, backgroundRec.Height / 3 * 2));
            positions.Add(new Vector2(backgroundRec.Width, backgroundRec.Height / 3));
            positions.Add(new Vector2(backgroundRec.Width, backgroundRec.Height / 3 * 2));
            positions.Add(new Vector2(backgroundRec.Width / 3, backgroundRec.Height));
            positions.Add(new Vector2(backgroundRec.Width / 3 * 2, backgroundRec.Height));

            dotManager.Initialize(Content, graphics);
            dude.Initialize(GraphicsDevice, graphics, backgroundRec, this);

            levelProgress = 0;
            CurrentSize = 1.0f;
            levelBarColor = Color.White;

            help = new Help(graphics, Content);

            // Adds the save device and gamer-services components before base.Initialize, which
            // initializes every added component.
            setupSavedStorage();
            
            base.Initialize();
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            // settings was created in Initialize, which runs before this.
            settings.loadContent(Content);
            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(GraphicsDevice);

            dude.LoadContent(spriteBatch, Content, GraphicsDevice, graphics, this);

            dotManager.LoadContent(spriteBatch);

            // Asset names must match content items built under the Content root set in the
            // constructor.
            creditTex = Content.Load<Texture2D>("Credit");


            turret = Content.Load<Texture2D>("turrent");

            helpFont = Content.Load<SpriteFont>("SpriteFont3");
            whiteTex = Content.Load<Texture2D>("WhiteRec");
            font = Content.Load<SpriteFont>("SpriteFont1");
            largeFont = Content.Load<SpriteFont>("SpriteFont2");
            currBar = Content.Load<Texture2D>("bar");

           

            heart = Content.Load<Texture2D>("heart");
            spawnerTex = Content.Load<Texture2D>("spawner");
            blackTex = Content.Load<Texture2D>("BlackRec");

            titleTex = Content.Load<Texture2D>("Title");
            menuTitle = Content.Load<Texture2D>("MenuTitle");
            
            dudeLostLife = false;

            BGControl.loadContent(Content);

            // Loads the tracks and leaves the first one queued but paused; play frames resume it.
            musics = new List<Song>();
            loadMusic();

        }

        /// <summary>
        /// Loads three tracks, subscribes to the MediaPlayer state events and queues track 0
        /// paused; also creates rnd. IsRepeating is off, so a finished track reaches Stopped, which
        /// Update turns into a call to playNextSong.
        /// </summary>
        public void loadMusic()
        {
            rnd = new System.Random();
            musics.Add(Content.Load<Song>("music/HappySong"));
            musics.Add(Content.Load<Song>("music/Relacks"));
            musics.Add(Content.Load<Song>("music/TechnoRevolution"));

            MediaPlayer.ActiveSongChanged += new EventHandler<EventArgs>(MediaPlayer_ActiveSongChanged);
            MediaPlayer.MediaStateChanged += new EventHandler<EventArgs>(MediaPlayer_MediaStateChanged);


            MediaPlayer.IsRepeating = false;
            // Play followed at once by Pause loads the track without it being heard until a play
            // frame calls Resume.
            MediaPlayer.Play(musics[currentSong]);
            MediaPlayer.Pause();
        }
        void MediaPlayer_MediaStateChanged(object sender, EventArgs e)
        {
            // A song that ends raises this event, so its Stopped state is recorded here too.
            currentMediaState = MediaPlayer.State;
        }
        /// <summary>
        /// Moves currentSong forward with wraparound, for example from index 2, the last of three
        /// tracks, back to 0, and queues that track paused.
        /// </summary>
        private void playNextSong()
        {
            currentSong += 1;
            if (currentSong >= musics.Count)
            {
                currentSong = 0;
            }

            MediaPlayer.Play(musics[currentSong]);
            MediaPlayer.Pause();
            // The recorded state has to leave Stopped at once; otherwise, after Resume makes the
            // player report Playing, a leftover Stopped here would make Update skip to yet another
            // track unless a MediaPlayer event had already replaced it.
            currentMediaState = MediaState.Paused;//very importants
        }
        /// <summary>
        /// Steps back through the tracks, wrapping from index 0 to the last one, and queues the
        /// track paused the same way playNextSong does.
        /// </summary>
        private void playPrevSong()
        {
            currentSong -= 1;
            if (currentSong < 0)
            {
                currentSong = musics.Count - 1;
            } 

            MediaPlayer.Play(musics[currentSong]);
            MediaPlayer.Pause();
            currentMediaState = MediaState.Paused;//very importants
        }
        /// <summary>
        /// Records the state whenever the active song changes, keeping currentMediaState in step
        /// with the player.
        /// </summary>
        void MediaPlayer_ActiveSongChanged(object sender, EventArgs e)
        {
            currentMediaState = MediaPlayer.State;
        }
        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // Taken before any banking this frame, so on a level-up frame it still holds the total
            // from before the level-up.
            oldLevelScore = AllTimeScore;

            // Pad assigned to logical player one on the title screen.
            padState = GamePad.GetState(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One));
            keyState = Keyboard.GetState();

            // An open system guide or a disconnected pad forces the pause menu, but not while the
            // title screen is up.
            if (Guide.IsVisible || !padState.IsConnected) // controller is no connected
            {
                if (!gameOpen)
                {
                    showMenu = true;
                }
            }
            // Once play has started, the menu offers Resume Game instead of Start Game.
            if (this.IsGameActive)
            {
                isStartGame = false;
            }

            // Trial-over screen: A or Y restarts the whole game and requests the menu; the flag
            // itself is cleared only at the end of Update once A is released.
            if (trialIsEnded)
            {
                if (GamePad.GetState(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One)).Buttons.A == ButtonState.Pressed)
               {
                    restartGame();
                    showMenu = true;
               }
                else
                {
                    if (GamePad.GetState(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One)).Buttons.Y == ButtonState.Pressed)
                    {
                        restartGame();
                        showMenu = true;

                        // A marketplace failure is kept in isPurchaseError, which changes the
                        // menu's Buy Now text.
                        try
                        {
                            Guide.ShowMarketplace(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One));
                        }
                        catch
                        {
                            isPurchaseError = true;
                        }

                    }
                }
            }
            else if (gameOpen)
            {
                // Title screen: music stays paused and any of the four pads can claim player one
                // by pressing A.
                MediaPlayer.Pause();
                if (!playerSelected)
                {
                    // Scans all four pad slots; if several hold A in the same frame, the last one
                    // checked, the highest index, is the one kept.
                    for (int i = 0; i < 4; i++)
                    {
                        GamePadState state = GamePad.GetState((PlayerIndex)i);
                        if (state.Buttons.A == ButtonState.Pressed)
                        {
                            LogicalGamer.SetPlayerIndex(LogicalGamerIndex.One, (PlayerIndex)i);
                            padState = GamePad.GetState(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One));
                            playerSelected = true;
                        }
                    }
                }
                else
                {
                    // With a player chosen, a full game asks once for a storage device and the
                    // DeviceSelected or DeviceSelectorCanceled handler then requests the menu;
                    // trial mode skips storage and requests the menu at once.
                    if (!saveDevicePrompted)
                    {
                        if (!Guide.IsTrialMode)
                        {
                            // Set before subscribing, so the handlers and the prompt are
                            // registered only once.
                            saveDevicePrompted = true;

                        ((EasyStorage.SaveDevice)Global.SaveDevice).DeviceSelected += new EventHandler<EventArgs>(Game1_DeviceSelected);
                        ((EasyStorage.SaveDevice)Global.SaveDevice).DeviceSelectorCanceled += new EventHandler<EasyStorage.SaveDeviceEventArgs>(Game1_DeviceSelectorCanceled);
                        ((EasyStorage.SaveDevice)Global.SaveDevice).PromptForDevice();
                    }
                        else
                        {
                            showMenu = true;
                        }
                    }
                }
             }
            else if (showMenu)
            {
                // Menu: stops rumble, keeps music paused and applies the music volume, musicVolume
                // * .01, so 50 becomes 0.5.
                GamePad.SetVibration(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), 0, 0);
                MediaPlayer.Volume = settings.musicVolume * .01f;
                MediaPlayer.Pause();


                // The first menu frame tries to load the save; checkingForFile stops repeated
                // reads even while highscore stays -1.
                if (highscore < 0)
                {
                    readSavedData();
                }
                // The background editor sub-screen takes priority over settings and help.
                if (settings.isBGControl)
                {
                    BGControl.update(keyState, padState, oldKeyState, oldPadState, Content);

                    // Releasing B, Start or X steps back one level: out of RGB editing, then out
                    // of solid colour, then out of the editor; each step passes saveData through
                    // BGControl.saveBGData when a save was loaded, without writing to disk.
                    if (oldPadState.IsButtonDown(Buttons.B) && padState.IsButtonUp(Buttons.B) ||
                        oldPadState.IsButtonDown(Buttons.Start) && padState.IsButtonUp(Buttons.Start) ||
                        oldPadState.IsButtonDown(Buttons.X) && padState.IsButtonUp(Buttons.X))
                    {
                        if (BGControl.isRGB)
                        {
                            BGControl.isRGB = false;
                        }
                        else if (BGControl.isSolidColor)
                        {
                            BGControl.isSolidColor = false;
                        }
                        else
                        {
                            settings.isBGControl = false;
                        }
                        if (saveData != null)
                        {
                            saveData = BGControl.saveBGData(saveData);
                        }
                    }
                }
                else if (showSettings)
                {
                    // Settings screen: leaves while any listed exit key or button is held, not
                    // only on its press, and copies volumes and rumble into saveData before
                    // writing the save.
                    settings.update(keyState, padState, oldKeyState, oldPadState);

                    if (keyState.IsKeyDown(Keys.Space) ||
                        keyState.IsKeyDown(Keys.Escape) ||
                        padState.IsButtonDown(Buttons.B) ||
                        padState.IsButtonDown(Buttons.Start) ||
                        padState.IsButtonDown(Buttons.Back) ||
                        padState.IsButtonDown(Buttons.X))
                    {
                        showSettings = false;

                        if (saveData != null)
                        {
                            saveData.musicVolume = settings.musicVolume;
                            saveData.soundVolume = settings.sfxVolume;
                            saveData.rumbleOn = settings.RumbleOn;
                            saveGameData();
                        }
                    }
                }
                else if (showHelp)
                {
                    // The help screen closes on any listed key or button held this frame.
                    help.Update(helpFont);

                    if (keyState.IsKeyDown(Keys.Space) ||
                        keyState.IsKeyDown(Keys.Escape) ||
                        keyState.IsKeyDown(Keys.Up) ||
                        keyState.IsKeyDown(Keys.Down) ||
                        keyState.IsKeyDown(Keys.Left) ||
                        keyState.IsKeyDown(Keys.Right) ||
                        padState.IsButtonDown(Buttons.B) ||
                        padState.IsButtonDown(Buttons.X) ||
                        padState.IsButtonDown(Buttons.Back) ||
                        padState.IsButtonDown(Buttons.Start))
                    {
                        showHelp = false;
                    }
                }
                else
                {
                    // Main menu: the cursor moves on press edges, up last frame and down now, so
                    // holding a direction moves it one step.
                    if (oldKeyState.IsKeyUp(Keys.Down) && keyState.IsKeyDown(Keys.Down) ||
                        oldPadState.IsButtonUp(Buttons.LeftThumbstickDown) && padState.IsButtonDown(Buttons.LeftThumbstickDown) ||
                        oldPadState.IsButtonUp(Buttons.DPadDown) && padState.IsButtonDown(Buttons.DPadDown)
                        )
                    {
                        selectedMenu += 1;
                        // Trial mode adds the fourth Buy item, so the lower limit is 4 instead of
                        // 3.
                        if (Guide.IsTrialMode)
                        {
                            if (selectedMenu > 4)
                            {
                                selectedMenu = 4;
                            }
                        }
                        else
                        {
                            if (selectedMenu > 3)
                            {
                                selectedMenu = 3;
                            }
                        }
                    }
                    else if (oldKeyState.IsKeyUp(Keys.Up) && keyState.IsKeyDown(Keys.Up) ||
                         oldPadState.IsButtonUp(Buttons.LeftThumbstickUp) && padState.IsButtonDown(Buttons.LeftThumbstickUp) ||
                        oldPadState.IsButtonUp(Buttons.DPadUp) && padState.IsButtonDown(Buttons.DPadUp)
                       )
                    {

                        selectedMenu -= 1;
                        if (selectedMenu < 1)
                        {
                            selectedMenu = 1;
                        }
                    }
                    // Y opens help from the main menu.
                    if (oldPadState.IsButtonUp(Buttons.Y) && padState.IsButtonDown(Buttons.Y))
                    {
                        showHelp = true;
                    }
                    // Enter acts when pressed and A when released.
                    if (oldKeyState.IsKeyUp(Keys.Enter) && keyState.IsKeyDown(Keys.Enter) ||
                        oldPadState.IsButtonDown(Buttons.A) && padState.IsButtonUp(Buttons.A))
                    {
                        // Item 1 only drops the menu; the play branch then runs the countdown if
                        // IsGameActive is false, or carries on live play.
                        if (selectedMenu == 1)
                        {
                            showMenu = false;
                        }
                        else if (selectedMenu == 2)
                        {
                            this.Exit();
                        }
                        
                        if (selectedMenu == 3)
                        {
                            showSettings = true;
                        }

                        // Buy opens the marketplace and then moves the cursor to Settings; once an
                        // error has been recorded, the item does nothing.
                        if (Guide.IsTrialMode && selectedMenu == 4)
                        {
                            if (!isPurchaseError)
                            {
                                try
                                {
                                    Guide.ShowMarketplace(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One));
                                }
                                catch
                                {
                                    isPurchaseError = true;
                                }
                                selectedMenu = 3;
                            }
                        }
                    }
                }
            }
            else
            {
                // Play: the level bar's strip goes back to gray every frame and turns red only
                // during a danger-zone flash further down.
                this.levelBarColor = Color.Gray;
                MediaPlayer.Volume = settings.musicVolume * .01f;
                
                // Resumes the queued track; a track that has finished and been recorded as Stopped
                // moves on to the next.
                if (MediaPlayer.State == MediaState.Paused)
                {
                    MediaPlayer.Resume();
                }
                else
                {
                    if (currentMediaState == MediaState.Stopped)
                    {
                        playNextSong();
                    }
                }
                //else hard pause it only happens when showingMenu
                if(keyState.IsKeyDown(Keys.Escape) ||
                      padState.IsButtonDown(Buttons.Start) )
                    {
                        // Escape or Start pauses into the menu and writes the save.
                        showMenu = true;
                        saveGameData();
                    }

                // Game over: play logic stops, and Start or Space saves, restarts the whole game
                // and opens the menu.
                if (this.dude.Lives <= 0)
                {
                    this.isStartGame = true; //then show start game menu
                    GamePad.SetVibration(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), 0, 0);
                    if (padState.IsButtonDown(Buttons.Start) ||
                        keyState.IsKeyDown(Keys.Space))
                    {
                        saveGameData();
                        restartGame();
                        showMenu = true;
                    }
                }
                else if (this.IsGameActive)
                {
                    // A, Space or the A key banks the round, but only with the bar at or above the
                    // 30-point floor, so the LevelBucket gain in LockInCurrentBucket is never
                    // negative.
                    if (padState.IsButtonDown(Buttons.A) ||
                         keyState.IsKeyDown(Keys.Space) ||
                        keyState.IsKeyDown(Keys.A))
                    {
                        if (CurrentBucket >= (int)(scoringBuckets[0].percent * totalCurrentBucket))
                        {
                            LockInCurrentBucket();//save current score in the level and alltime etc.
                        }
                    }

                    // Collisions are scored first and the dot manager updates next, both against
                    // the collector's current rectangle; sfx volume goes in scaled by .01.
                    this.dotManager.ScoreCollisions(dude.DudeRec, this, settings.sfxVolume * .01f, gameTime);

                    this.dotManager.Update(gameTime, dude.DudeRec, this);

                    //-------Check level bar--------

                    barProgress = (this.CurrentBucket - scoringBuckets[0].percent * totalCurrentBucket) / totalCurrentBucket *100f;
                    // With CurrentBucket 120, (120 - 30) / 300 * 100 gives 30; the clamps keep the
                    // cyan segment inside the bar when CurrentBucket goes past 330 or under 30.
                    if(barProgress > 100)
                    {
                        barProgress = 100;
                    }
                    if(barProgress < 0)
                    {
                        barProgress = 0;
                    }
                    // With LevelBucket 150 of 300, levelProgress is 50.
                    levelProgress = (float)LevelBucket / totalLevelBucket * 100f;
                    // A level-up happens when banked plus unbanked progress reaches 100, for
                    // example 70 + 30; the round is banked first, then the level rises and the
                    // round restarts with a countdown.
                    if (this.levelProgress + barProgress >= 100)
                    {
                        // A trial player reaching this point past level 1 gets the trial-over
                        // screen and a full restart.
                        if (level > 1 && Guide.IsTrialMode)
                        {
                            this.trialIsEnded = true;
                            restartGame();
                        }
                        
                        LockInCurrentBucket();//save current score in the level and alltime etc.

                        // Shown full until the next frame, when restartLevel's zeroed LevelBucket
                        // brings levelProgress back to 0.
                        this.levelProgress = 100f;
                        this.barProgress = 0 ;
                       
                        level += 1;
                        restartLevel();//reset level to 0% and difficulty +1 with if index
                        reset();// dude move to original position, clear all dots,
                        IsLeveledUp = true;
                    }
                    if (this.levelProgress < 0)
                    {
                        this.levelProgress = 0;
                    }

                     // barProgress 50 gives 1 + 50 / 25 = 3.
                     this.CurrentSize = 1.0f + this.barProgress / (25f); 
                     this.inDangerZone = false;
                    // Below 66 percent of the 30-point floor the round is in the danger zone, and
                    // the bar flashes red during the later half of each 500 ms.
                    if (CurrentBucket < scoringBuckets[0].percent * totalCurrentBucket * .66)
                    {
                        inDangerZone = true;
                        if (gameTime.TotalGameTime.Milliseconds % 500 > 250)
                        {
                            levelBarColor = Color.Red;
                        }
                    }
                    // The collector updates last, after this frame's scoring and bar changes.
                    dude.Update(this, padState);

                }

                //Main Update function ends here!
            
                if (this.CurrentBucket < 0)
                {
                    // Falling below zero costs a life: the round goes back to the floor, and
                    // dudeLostLife, set after reset clears it, makes the countdown show the
                    // depleted message.
                    this.reset();
                    dude.Lives -= 1;
                    this.dudeLostLife = true;
                }

                // CurrentScore is kept at zero or above.
                if (this.CurrentScore < 0)
                {
                    this.CurrentScore = 0;
                }
            }

            // Leaves the title or trial-over screen only once the menu has been requested and A is
            // up, so the A press that got here is already released before the menu, whose A acts
            // on release, reads the pad.
            if (this.trialIsEnded || this.gameOpen)
            {
                if (showMenu)
                {
                    if (padState.IsButtonUp(Buttons.A))
                    {
                        this.gameOpen = false;
                        trialIsEnded = false;
                    }
                }
            }

            // Must come after every input check so that next frame's edge tests compare against
            // this frame.
            oldPadState = padState;
            oldKeyState = keyState;
            base.Update(gameTime);
        }

        /// <summary>
        /// Raises highscore to AllTimeScore when it is beaten, then writes saveData as XML in the
        /// background if the device is ready; without a ready device nothing is written and the
        /// high score lives only in memory.
        /// </summary>
        void saveGameData()
        {
                if (AllTimeScore > highscore)
                {
                    highscore = AllTimeScore;
                    if(saveData != null)
                    {
                        saveData.HighScore = highscore;
                    }
                }

                if (Global.SaveDevice != null && Global.SaveDevice.IsReady)
                {
                    
                    Global.SaveDevice.SaveAsync(
                        Global.containerName,
                        Global.fileName_options,
                        delegate(System.IO.Stream stream)
                        {
                            // Use regular .NET serialization to store the object graph
                            // into the file.
                            System.Xml.Serialization.XmlSerializer ser =
                                new System.Xml.Serialization.XmlSerializer(typeof(SaveData));
                            ser.Serialize(stream, saveData);
                        }
                    );
                }

        }
        /// <summary>
        /// Runs after the Force lambda added in setupSavedStorage on the same event, so Prompt is
        /// the response left on the arguments; the title closes and the menu opens.
        /// </summary>
        void Game1_DeviceSelectorCanceled(object sender, EasyStorage.SaveDeviceEventArgs e)
        {
            e.Response = EasyStorage.SaveDeviceEventResponse.Prompt;

            gameOpen = false;
            showMenu = true;
        }
        /// <summary>
        /// Selecting a device only requests the menu; gameOpen is cleared at the end of Update once
        /// A is up.
        /// </summary>
        void Game1_DeviceSelected(object sender, EventArgs e)
        {
            showMenu = true;

            
        }


        /// <summary>
        /// Subscribed in setupSavedStorage; takes no action.
        /// </summary>
        private void saveDevice_FileExistsCompleted(object sender, EasyStorage.FileExistsCompletedEventArgs args)
        {
        }
        /// <summary>
        /// Loads saveData once per run when the device is ready: from a file it deserializes the
        /// XML and applies the high score, background and volumes; with a file that fails to load,
        /// or no file, it starts a fresh SaveData.
        /// </summary>
        void readSavedData()
        {
            if (!checkingForFile && Global.SaveDevice.IsReady)
            {
                checkingForFile = true;
                
                if (Global.SaveDevice.FileExists(Global.containerName, Global.fileName_options))
                {
                    Global.SaveDevice.Load(
                    Global.containerName,
                    Global.fileName_options,
                    delegate(System.IO.Stream stream)
                    {
                        System.Xml.Serialization.XmlSerializer ser =
                                    new System.Xml.Serialization.XmlSerializer(typeof(SaveData));
                        try
                        {
                            saveData = (SaveData)ser.Deserialize(stream);
                            highscore = saveData.HighScore;
                            BGControl.loadBGData(saveData, Content);

                            settings.sfxVolume = saveData.soundVolume;
                            settings.musicVolume  = saveData.musicVolume;
                            settings.RumbleOn = saveData.rumbleOn;
                        }
                        catch
                        { 
                            saveData = new SaveData();  //create a new saveData
                        }
                     });
                }
                else
                {
                    saveData = new SaveData();
                }
              }
        }

        /// <summary>
        /// Banks the round: CurrentBucket 150 adds 150 - 30 = 120 to LevelBucket, 40 percent of the
        /// level, adds CurrentScore plus BonusScore to both totals, then drops the round back to
        /// the 30-point floor with zero score and size 1.
        /// </summary>
        void LockInCurrentBucket()
        {
            LevelBucket += CurrentBucket - (int)((scoringBuckets[0].percent) * totalCurrentBucket);
            AllTimeScore += CurrentScore + BonusScore;
            LevelScore += CurrentScore + BonusScore;
            this.CurrentBucket = (int)(scoringBuckets[0].percent * totalCurrentBucket);
            this.CurrentScore = 0;
            this.BonusScore = 0;
            this.CurrentSize = 1.0f;
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {

            // Draw follows the same screen order as Update, so each frame draws exactly one of
            // trial-over, title, menu or play.
            if (trialIsEnded)
            {
                spriteBatch.Begin();
                GraphicsDevice.Clear(Color.Black);
                

                float startX = graphics.GraphicsDevice.Viewport.Width / 2;
                String text = "Trial Is Over";

                spriteBatch.DrawString(largeFont, text, new Vector2(startX - largeFont.MeasureString(text).X / 2,
                   graphics.GraphicsDevice.Viewport.Height * .10f), selectedMenu == 1 ? Color.Blue : Color.White);
                text = "Y: Buy";
                spriteBatch.DrawString(largeFont, text, new Vector2(startX - largeFont.MeasureString(text).X / 2,
                  graphics.GraphicsDevice.Viewport.Height * .28f), selectedMenu == 1 ? Color.Blue : Color.White);
                text = "A: Continue";
                spriteBatch.DrawString(largeFont, text, new Vector2(startX - largeFont.MeasureString(text).X / 2,
                    graphics.GraphicsDevice.Viewport.Height * .46f), selectedMenu == 1 ? Color.Blue : Color.White);
                spriteBatch.End();
            }
            else if (gameOpen)
            {
                spriteBatch.Begin();
                GraphicsDevice.Clear(Color.Black);


                float startX = graphics.GraphicsDevice.Viewport.Width / 2;

                // The title timer starts on the first title frame; credits show for the first four
                // seconds, then the title art with its prompt.
                if (startClock == TimeSpan.Zero)
                {
                    startClock = gameTime.TotalGameTime;
                }
                int seconds = gameTime.TotalGameTime.Subtract(startClock).Seconds;


                if (seconds < 4)
                {
                    spriteBatch.Draw(creditTex, new Rectangle(0, 0, graphics.GraphicsDevice.Viewport.Width, graphics.GraphicsDevice.Viewport.Height), Color.White);
                }
                else
                {
                    spriteBatch.Draw(titleTex, new Rectangle(0, 0, graphics.GraphicsDevice.Viewport.Width, graphics.GraphicsDevice.Viewport.Height), Color.White);
                    String text = "Press A";
                    spriteBatch.DrawString(largeFont, text, new Vector2(startX - largeFont.MeasureString(text).X / 2,
                     graphics.GraphicsDevice.Viewport.Height * .60f), Color.DarkGreen);
                }


                

                spriteBatch.End();
            }
            else if (showMenu)
            {
            
                // Clearing the timer here makes the next countdown start from zero when play
                // resumes.
                startClock = TimeSpan.Zero;

                spriteBatch.Begin();

                if (settings.isBGControl)
                {
                    this.GraphicsDevice.Clear(Color.White);
                    BGControl.draw(spriteBatch, graphics, largeFont);
                }
                else if (showSettings)
                {
                    this.GraphicsDevice.Clear(Color.White);
                    settings.draw(spriteBatch, graphics, largeFont);
                }
                else if (showHelp)
                {
                    this.GraphicsDevice.Clear(Color.Yellow);
                     help.Draw(spriteBatch, whiteTex, helpFont);
                }
                else
                {
                    this.GraphicsDevice.Clear(Color.Black);

                    float startX = graphics.GraphicsDevice.Viewport.Width / 2;

                    // Title art drawn at half size and centred: its left edge is startX minus a
                    // quarter of the full width.
                    Rectangle titleRec = new Rectangle((int)(startX - menuTitle.Width / 4), (int)(graphics.GraphicsDevice.Viewport.Height * .07),
                            menuTitle.Width / 2, menuTitle.Height / 2);
                    spriteBatch.Draw(menuTitle, titleRec, Color.White);

                    String text;
                    if (isStartGame)
                    {
                        text = "Start Game";
                    }
                    else
                    {
                        text = "Resume Game";
                    }
                    spriteBatch.DrawString(largeFont, text, new Vector2(startX - largeFont.MeasureString(text).X / 2,
                        graphics.GraphicsDevice.Viewport.Height * .20f), selectedMenu == 1 ? Color.Blue : Color.White);

                    text = "Exit";
                    spriteBatch.DrawString(largeFont, text, new Vector2(startX - largeFont.MeasureString(text).X / 2,
                             graphics.GraphicsDevice.Viewport.Height * .38f), selectedMenu == 2 ? Color.Blue : Color.White);
                    text = "Settings";
                    spriteBatch.DrawString(largeFont, text, new Vector2(startX - largeFont.MeasureString(text).X / 2,
                             graphics.GraphicsDevice.Viewport.Height * .56f), selectedMenu == 3 ? Color.Blue : Color.White);

                    // Trial mode shows Buy Now as the fourth item; the full game shows the high
                    // score there instead when the save device is enabled.
                    if (Guide.IsTrialMode)
                    {
                        text = isPurchaseError ? "Purchase Error" : "Buy Now";
                        spriteBatch.DrawString(largeFont, text, new Vector2(startX - largeFont.MeasureString(text).X / 2,
                            graphics.GraphicsDevice.Viewport.Height * .74f), selectedMenu == 4 ? Color.Blue : Color.White);

                    }
                    else
                    {
                        if (((EasyStorage.SaveDevice)Global.SaveDevice).Enabled)
                        {
                            spriteBatch.DrawString(largeFont, "Highscore: " + (highscore < 0 ? "0" : highscore.ToString()), new Vector2(startX - largeFont.MeasureString("Highscore: " + highscore.ToString()).X / 2,
                                graphics.GraphicsDevice.Viewport.Height * .75f), Color.White);
                        }
                    }
                }
                spriteBatch.End();
            }
            else
            {
                // The camera keeps the collector, whose centre is DudePosition, centred.
                Matrix cameraTransform = Matrix.CreateTranslation(-this.dude.DudePosition.X + GraphicsDevice.Viewport.Width  / 2,
                   -this.dude.DudePosition.Y + GraphicsDevice.Viewport.Height / 2, 0);

                // Game-over screen: the arena background behind four centred lines of text.
                if (this.dude.Lives <= 0)
                {

                    spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, SamplerState.PointClamp,
                            DepthStencilState.Default, RasterizerState.CullNone, null, cameraTransform);

                    this.GraphicsDevice.Clear(Color.Red);
                    spriteBatch.End();

                    DrawBackground(cameraTransform);

                    spriteBatch.Begin();
                    spriteBatch.DrawString(largeFont, "All", new Vector2(graphics.GraphicsDevice.Viewport.Width / 2
                         - largeFont.MeasureString("All").X / 2, graphics.GraphicsDevice.Viewport.Height * .10f), BGControl.RGBOn ? BGControl.complement : Color.Black);
                    spriteBatch.DrawString(largeFont, "Collectors", new Vector2(graphics.GraphicsDevice.Viewport.Width / 2
                     - largeFont.MeasureString("Collectors").X / 2, graphics.GraphicsDevice.Viewport.Height * .25f), BGControl.RGBOn ? BGControl.complement : Color.Black);
                    spriteBatch.DrawString(largeFont, "Depleted", new Vector2(graphics.GraphicsDevice.Viewport.Width / 2
                      - largeFont.MeasureString("Depleted").X / 2, graphics.GraphicsDevice.Viewport.Height * .40f), BGControl.RGBOn ? BGControl.complement : Color.Black);
                    spriteBatch.DrawString(largeFont, "Press Start", new Vector2(graphics.GraphicsDevice.Viewport.Width / 2
                      - largeFont.MeasureString("Press Start").X / 2, graphics.GraphicsDevice.Viewport.Height * .55f), BGControl.RGBOn ? BGControl.complement : Color.Black);
                    
                    spriteBatch.End();
                }
                else
                {
                    DrawBackground(cameraTransform);

                    //----------- Start Game Logic ---------


                    if (IsGameActive)
                    {
                        // The world is drawn with the camera transform, so positions are given in
                        // arena coordinates.
                        spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, SamplerState.PointClamp,
                    DepthStencilState.Default, RasterizerState.CullNone, null, cameraTransform);
                        dude.Draw(spriteBatch);
                        dotManager.Draw(spriteBatch);
                        spriteBatch.End();
                    }
                    else
                    {
                        // The countdown timer starts on the first countdown frame.
                        if (startClock == TimeSpan.Zero)
                        {
                            startClock = gameTime.TotalGameTime;
                        }
                        int seconds = gameTime.TotalGameTime.Subtract(startClock).Seconds;
                      
                        
                        // Seconds is only the seconds part of the span. The countdown shows 5
                        // down to 0, and play starts once more than five seconds have passed.
                        if (seconds > 5)
                        {
                            // Countdown over: play goes live, the level-up and life-lost messages
                            // are cleared and the timer is reset for the next countdown.
                            IsGameActive = true;
                            startClock = TimeSpan.Zero;
                            IsLeveledUp = false;
                            dudeLostLife = false;
                        }
                        else
                        {
                            // Rumble is stopped during the countdown.
                            GamePad.SetVibration(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), 0, 0);
                             
                            
                            spriteBatch.Begin();
                            if (this.IsLeveledUp)
                            {
                                spriteBatch.DrawString(largeFont, "Level " + level, new Vector2(graphics.GraphicsDevice.Viewport.Width / 2
                                   - largeFont.MeasureString("Level " + level).X / 2, graphics.GraphicsDevice.Viewport.Height * .30f), BGControl.RGBOn ? BGControl.complement : Color.Black);
                                spriteBatch.DrawString(largeFont, "Score : " + oldLevelScore, new Vector2(graphics.GraphicsDevice.Viewport.Width / 2, graphics.GraphicsDevice.Viewport.Height * .75f) -
                                    largeFont.MeasureString("Score : " + oldLevelScore) / 2, BGControl.RGBOn ? BGControl.complement : Color.Black);
                            }
                            else if (this.dudeLostLife)
                            {
                                spriteBatch.DrawString(largeFont, "Collector", new Vector2(graphics.GraphicsDevice.Viewport.Width / 2
                                    - largeFont.MeasureString("Collector").X / 2, graphics.GraphicsDevice.Viewport.Height * .20f), BGControl.RGBOn ? BGControl.complement : Color.Black);
                                spriteBatch.DrawString(largeFont, "Depleted", new Vector2(graphics.GraphicsDevice.Viewport.Width / 2
                                  - largeFont.MeasureString("Depleted").X / 2, graphics.GraphicsDevice.Viewport.Height * .35f), BGControl.RGBOn ? BGControl.complement : Color.Black);


                            }
                            // Counts 5, 4 and so on down to 0 as whole seconds pass.
                            cntDown = 5 - seconds;
                            spriteBatch.DrawString(largeFont, cntDown.ToString(), new Vector2(GraphicsDevice.Viewport.Width / 2 - 20,
                                GraphicsDevice.Viewport.Height / 2 - 7), BGControl.RGBOn ? BGControl.complement : Color.Black);
                            previousCntDown = cntDown;
                            spriteBatch.End();

                            DrawScreenInfo(gameTime, cameraTransform);
                        }

                    }
                    //--------- End Game Logic ------------
                    DrawScreenInfo(gameTime, cameraTransform);
                }
            }

            base.Draw(gameTime);
        }
        /// <summary>
        /// Clears to black and draws the arena texture over backgroundRec in world space, tinted
        /// with the chosen RGB colour when that mode is on.
        /// </summary>
        public void DrawBackground(Matrix cameraTransform)
        {
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, SamplerState.PointClamp,
                           DepthStencilState.Default, RasterizerState.CullNone, null, cameraTransform);
            GraphicsDevice.Clear(Color.Black);
            spriteBatch.Draw(BGControl.backTex, this.backgroundRec, BGControl.RGBOn ? new Color(BGControl.R, BGControl.G, BGControl.B) : Color.White);
            spriteBatch.End();
            
        }

        /// <summary>
        /// First masks the area around the arena with four black bands in world space, then draws
        /// the screen-space HUD: level bar, lives, level-one hints, level and score.
        /// </summary>
        void DrawScreenInfo(GameTime gameTime, Matrix cameraTransform)
        {
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, SamplerState.PointClamp,
                           DepthStencilState.Default, RasterizerState.CullNone, null, cameraTransform);
            // Top band covers y -50 to 50, left x -52 to 50, right starts at x 1049 and bottom at
            // y 1050 (backgroundRec.X plus the height); each reaches past the arena's corners.
            spriteBatch.Draw(blackTex, new Rectangle(-50, -50, backgroundRec.Width + 105, 100), Color.White);
            spriteBatch.Draw(blackTex, new Rectangle(-52, -50, 102, backgroundRec.Height + 105), Color.White);
            spriteBatch.Draw(blackTex, new Rectangle(backgroundRec.X + backgroundRec.Width - 1, -50, 150, backgroundRec.Height + 105), Color.White);
            spriteBatch.Draw(blackTex, new Rectangle(-50, backgroundRec.X + backgroundRec.Height, backgroundRec.Width + 200, 105), Color.Yellow);

            spriteBatch.End();

            spriteBatch.Begin();
            
            // x works out to 25 and width to the viewport width minus 50, leaving 25-pixel gaps on
            // each side; at 800 by 600 the bar is 750 wide at y = 600 - 32 - 36 = 532.
            int x = graphics.GraphicsDevice.Viewport.Width - (graphics.GraphicsDevice.Viewport.Width - 25);
            int height = 32;
            int width = graphics.GraphicsDevice.Viewport.Width - 50;
            int y = (int)(graphics.GraphicsDevice.Viewport.Height - height - graphics.GraphicsDevice.Viewport.Height * .06);

           // Four layers from one texture: a strip in levelBarColor, banked levelProgress in dark
           // blue, unbanked barProgress in cyan starting where the blue ends, then the frame from
           // the texture's top 44 rows; with levelProgress 40 and barProgress 30 on a 750 bar,
           // blue spans 300 pixels and cyan 225 more.
           spriteBatch.Draw(currBar, new Rectangle(x, y, width, height),
                    new Rectangle(0, 45, currBar.Width, 44), levelBarColor);
            spriteBatch.Draw(currBar, new Rectangle(x, y, (int)(width * (levelProgress / 100)), height),
                   new Rectangle(0, 45, currBar.Width, 44), Color.DarkBlue);
            spriteBatch.Draw(currBar, new Rectangle(x + (int)(width * (levelProgress / 100)), y, (int)(width * (barProgress / 100)), height),
                  new Rectangle(0, 45, currBar.Width, 44), Color.Cyan);
            spriteBatch.Draw(currBar, new Rectangle(x, y, width, height),
                 new Rectangle(0, 0, currBar.Width, 44), Color.White);

            // One collector icon per remaining life, 37 pixels apart.
            for (int i = 0; i < dude.Lives; i++)
            {
                Rectangle rec = new Rectangle(35 + i * 37, (int)(graphics.GraphicsDevice.Viewport.Height * .82f), 32, 32);
                spriteBatch.Draw(dude.DudeTex, rec, Color.White);

            }

            // Level 1 only: a hint picked by combined progress, for example 25 gives the banking
            // tip, with the danger-zone warning ahead of all others.
            float progress = barProgress + levelProgress;
            helpText = "";
            if (level == 1)
            {

                if (this.inDangerZone)
                {
                    helpText = "Almost Depleted";
                }
                else if (progress < 15)
                {
                    helpText = "Collect Blue & Avoid Red";
                }
                else if (progress < 20)
                {
                    helpText = "";
                }
                else if (progress < 30)
                {
                    helpText = "Press A to Bank Points";
                }
                else if (progress < 45)
                {
                    helpText = "";
                }
                else if (progress < 55)
                {
                    helpText = "Larger Size = Higher Score";
                }
                else if (progress < 70)
                {
                    helpText = "";
                }
                else if (progress < 85)
                {
                    helpText = "Press Start To Pause";
                }
                else
                {
                    helpText = "";
                }

                if (!string.IsNullOrEmpty(helpText))
                {
                    
                        // The hint blinks: hidden for milliseconds 0 to 100 of each 500 and shown
                        // for the rest.
                        if (gameTime.TotalGameTime.Milliseconds % 500 > 100)
                    {
                        spriteBatch.DrawString(font, helpText, new Vector2(graphics.GraphicsDevice.Viewport.Width / 2
                            - font.MeasureString(helpText).X / 2 +60, graphics.GraphicsDevice.Viewport.Height * .80f), BGControl.RGBOn ? BGControl.complement : Color.DarkOrange);
                    }
                }
            }
            spriteBatch.DrawString(font, "Level: " + level, new Vector2(graphics.GraphicsDevice.Viewport.Width * .10f, graphics.GraphicsDevice.Viewport.Height * .08f), BGControl.RGBOn ? BGControl.complement : Color.DarkOrange);
            spriteBatch.DrawString(font, "Score: " + this.AllTimeScore, new Vector2(graphics.GraphicsDevice.Viewport.Width * .6f, graphics.GraphicsDevice.Viewport.Height * .08f), BGControl.RGBOn ? BGControl.complement : Color.Orange);
     
            spriteBatch.End();
        }
        /// <summary>
        /// Draws the round bar centred on screen: coloured segments in bucket proportions, a 75
        /// percent white cover over the part past barProgress, then the frame; for a 400-pixel
        /// texture the segments are 40, 120, 120 and 120 wide, and barProgress 25 leaves 300 pixels
        /// covered from the right.
        /// </summary>
        void DrawCurrentBucket()
        {
            int x = base.GraphicsDevice.Viewport.Width / 2 - currBar.Width / 2;
            int counterX = x;

            int width;
            int height = 32;

            int y = (int)(graphics.GraphicsDevice.Viewport.Height * .83f);


            foreach (scoringBucket scoreBucket in scoringBuckets)
            {
                width = (int)(currBar.Width * (scoreBucket.percent));
                spriteBatch.Draw(currBar, new Rectangle(counterX, y, width, height),
                    new Rectangle(0, 45, currBar.Width, 44), scoreBucket.barColor);
                counterX += width;

            }
            {
                width = (int)(currBar.Width - currBar.Width * (barProgress / 100d));

                spriteBatch.Draw(currBar, new Rectangle(x + currBar.Width - width, y, width, height),
               new Rectangle(0, 45, currBar.Width, 44), Color.White * .75f);

                spriteBatch.Draw(currBar, new Rectangle(x, y, currBar.Width, height),
                    new Rectangle(0, 0, currBar.Width, 44), Color.White);
            }
        }

        /// <summary>
        /// Full restart: clears the round and the level, then sets level 1, zero scores and three
        /// lives; the countdown comes next because reset clears IsGameActive.
        /// </summary>
        public void restartGame()
        {

            reset();
            restartLevel();

            this.level = 1;

            AllTimeScore = 0;
            CurrentScore = 0;
            this.dude.Lives = 3;

        }
        /// <summary>
        /// Clears banked level progress, the level score and the difficulty fraction; the level
        /// number and the all-time score stay as they are.
        /// </summary>
        public void restartLevel()
        {

            this.LevelBucket = 0;
            LevelScore = 0;

            // reset difficulty
            this.levelDifficulty = 0;
        }
        /// <summary>
        /// Restarts the round: the bar goes back to the 30-point floor, the collector is centred,
        /// all dots are removed and play is set inactive so Draw runs the countdown again.
        /// </summary>
        public void reset()
        {
            this.dudeLostLife = false;
            inDangerZone = false;
            CurrentBucket = (int)(scoringBuckets[0].percent * totalCurrentBucket);
            // The collector's centre starts in the middle of the arena: 1000 / 2 + 50 = 550 across.
            dude.DudePosition = new Vector2(backgroundX / 2 + backgroundMarginX, backgroundY / 2
                + backgroundMarginY);
            dotManager.Dots.Clear();
            IsGameActive = false;
        }

        /// <summary>
        /// Adds value p to the round bar, scored with the multiplier of the band the bar was in
        /// before the add; with running totals 30, 120, 210 and 300, CurrentBucket 100 and p 10
        /// pick the second band, multiplier 1, so CurrentScore gains 10 and the bar goes to 110.
        /// Under 30 the multiplier is 0, and at 300 or above no band matches, so nothing is scored
        /// either way. It also zeroes levelDifficulty and BonusScore.
        /// </summary>
        internal void AddDotValue(int p)
        {
            int startBucket = 0;
            foreach (scoringBucket scoreBucket in scoringBuckets)
            {
                startBucket += (int)(totalCurrentBucket * (scoreBucket.percent));
                if (CurrentBucket < startBucket)
                {
                    CurrentScore += (p * scoreBucket.scoreMultiplier);
                    break;
                }
            }
            CurrentBucket += p;
            levelDifficulty = 0;

            this.BonusScore = 0;
        }
        /// <summary>
        /// One band of the round bar: its share of totalCurrentBucket, a score multiplier, the
        /// colour DrawCurrentBucket uses and a size value.
        /// </summary>
        private struct scoringBucket
        {
            public float percent;
            public float size;
            public int scoreMultiplier;
            public Color barColor;
        }

        // ------- For Save ------------------

        public void setupSavedStorage()
        {

            // Creates the shared save device as a game component, answers its cancel and
            // disconnect events with Force, hooks its save and file-exists events and publishes it
            // as Global.SaveDevice.
            EasyStorage.SharedSaveDevice saveDevice = new EasyStorage.SharedSaveDevice();
            Components.Add(saveDevice);

            saveDevice.DeviceSelectorCanceled += (s, e) =>
            {
                e.Response = EasyStorage.SaveDeviceEventResponse.Force;
            };
            saveDevice.DeviceDisconnected += (s, e) =>
            {
                e.Response = EasyStorage.SaveDeviceEventResponse.Force;
            };
            
            this.saveDevice = saveDevice;

            saveDevice.SaveCompleted += new EasyStorage.SaveCompletedEventHandler(saveDevice_SaveCompleted);

            saveDevice.FileExistsCompleted += new EasyStorage.FileExistsCompletedEventHandler(saveDevice_FileExistsCompleted);

            Global.SaveDevice = saveDevice;

                 // Gamer services have to be running for the Guide calls made in Update.
                 Components.Add(new Microsoft.Xna.Framework.GamerServices.GamerServicesComponent(this));
 
        }

        private void saveDevice_SaveCompleted(object sender, EasyStorage.FileActionCompletedEventArgs args)
        {
        }


    }
}
