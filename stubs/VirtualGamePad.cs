// Stand-in Xbox 360 controller: a virtual game controller attached to the SDL2 that MonoGame
// loads, so GamePad.GetState reports it connected on this machine, which has no controller.
// The keyboard keys A, B, X and Y press its same-named buttons; a test presses and releases any
// button through Press and Release; the rumble strengths the game last set are kept.
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Stubs
{
    public unsafe class VirtualGamePad : GameComponent
    {
        const string SdlLibrary = "libSDL2-2.0.so.0";

        [StructLayout(LayoutKind.Sequential)]
        struct SDL_VirtualJoystickDesc
        {
            public ushort version, type, naxes, nbuttons, nhats, vendor_id, product_id, padding;
            public uint button_mask, axis_mask;
            public IntPtr name, userdata, Update, SetPlayerIndex, Rumble, RumbleTriggers, SetLED, SendEffect;
        }

        [DllImport(SdlLibrary)]
        static extern int SDL_JoystickAttachVirtualEx(ref SDL_VirtualJoystickDesc desc);

        [DllImport(SdlLibrary)]
        static extern IntPtr SDL_JoystickOpen(int deviceIndex);

        [DllImport(SdlLibrary)]
        static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);

        /// <summary>
        /// The controller's buttons in SDL's game controller order.
        /// </summary>
        static readonly Buttons[] sdlButtons = new Buttons[]
        {
            Buttons.A, Buttons.B, Buttons.X, Buttons.Y, Buttons.Back, Buttons.BigButton, Buttons.Start,
            Buttons.LeftStick, Buttons.RightStick, Buttons.LeftShoulder, Buttons.RightShoulder,
            Buttons.DPadUp, Buttons.DPadDown, Buttons.DPadLeft, Buttons.DPadRight
        };

        static readonly Keys[] keys = new Keys[] { Keys.A, Keys.B, Keys.X, Keys.Y };

        IntPtr joystick;
        bool[] held = new bool[sdlButtons.Length];
        // Low and high frequency strengths, written by SDL's rumble callback. Never freed: SDL may
        // still stop the rumble while it shuts down after the game.
        ushort* rumble = (ushort*)Marshal.AllocHGlobal(2 * sizeof(ushort));

        public ushort LowFrequencyRumble
        {
            get { return rumble[0]; }
        }

        public ushort HighFrequencyRumble
        {
            get { return rumble[1]; }
        }

        public VirtualGamePad(Microsoft.Xna.Framework.Game game)
            : base(game)
        {
            rumble[0] = rumble[1] = 0;
            SDL_VirtualJoystickDesc desc = new SDL_VirtualJoystickDesc();
            desc.version = 1;
            desc.type = 1; // SDL_JOYSTICK_TYPE_GAMECONTROLLER
            desc.naxes = 6;
            desc.nbuttons = (ushort)sdlButtons.Length;
            desc.name = Marshal.StringToHGlobalAnsi("Xbox 360 Controller (stand-in)");
            desc.userdata = (IntPtr)rumble;
            desc.Rumble = (IntPtr)(delegate* unmanaged[Cdecl]<IntPtr, ushort, ushort, int>)&OnRumble;
            int deviceIndex = SDL_JoystickAttachVirtualEx(ref desc);
            Marshal.FreeHGlobal(desc.name);
            if (deviceIndex < 0)
            {
                throw new InvalidOperationException("SDL could not attach the stand-in controller.");
            }
            joystick = SDL_JoystickOpen(deviceIndex);
        }

        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvCdecl) })]
        static int OnRumble(IntPtr userdata, ushort low, ushort high)
        {
            ((ushort*)userdata)[0] = low;
            ((ushort*)userdata)[1] = high;
            return 0;
        }

        public void Press(Buttons button)
        {
            held[Array.IndexOf(sdlButtons, button)] = true;
            Apply(Keyboard.GetState());
        }

        public void Release(Buttons button)
        {
            held[Array.IndexOf(sdlButtons, button)] = false;
            Apply(Keyboard.GetState());
        }

        public override void Update(GameTime gameTime)
        {
            Apply(Keyboard.GetState());
        }

        void Apply(KeyboardState keyState)
        {
            for (int i = 0; i < sdlButtons.Length; i++)
            {
                bool keyDown = i < keys.Length && keyState.IsKeyDown(keys[i]);
                SDL_JoystickSetVirtualButton(joystick, i, (byte)(held[i] || keyDown ? 1 : 0));
            }
        }
    }
}
