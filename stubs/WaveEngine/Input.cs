// Compile-only stand-in for WaveEngine's input (WaveEngine.Common.Input): the states of mouse,
// keyboard and game pad as the engine's input service hands them out.
namespace WaveEngine.Common.Input
{
    /// <summary>Whether a button is down.</summary>
    public enum ButtonState
    {
        Release,
        Pressed
    }

    /// <summary>The keyboard keys.</summary>
    public enum Keys
    {
        A,
        B,
        Back,
        C,
        CapitalLock,
        Clear,
        D,
        Delete,
        Down,
        E,
        Enter,
        Escape,
        Execute,
        F,
        F1,
        F10,
        F11,
        F12,
        F2,
        F3,
        F4,
        F5,
        F6,
        F7,
        F8,
        F9,
        G,
        H,
        I,
        J,
        K,
        L,
        Left,
        LeftAlt,
        LeftControl,
        LeftShift,
        LeftWindows,
        M,
        N,
        NumberPad0,
        NumberPad1,
        NumberPad2,
        NumberPad3,
        NumberPad4,
        NumberPad5,
        NumberPad6,
        NumberPad7,
        NumberPad8,
        NumberPad9,
        O,
        P,
        Q,
        R,
        Right,
        RightAlt,
        RightControl,
        RightShift,
        RightWindows,
        S,
        Space,
        Subtract,
        T,
        Tab,
        U,
        Up,
        V,
        W,
        X,
        Y,
        Z
    }

    /// <summary>The state of the mouse.</summary>
    public struct MouseState
    {
        public bool IsConnected;
        public int X;
        public int Y;
        public int Wheel;
        public ButtonState LeftButton;
        public ButtonState MiddleButton;
        public ButtonState RightButton;
    }

    /// <summary>The state of the keyboard: one field per key.</summary>
    public struct KeyboardState
    {
        public bool IsConnected;
        public ButtonState A;
        public ButtonState B;
        public ButtonState Back;
        public ButtonState C;
        public ButtonState CapitalLock;
        public ButtonState Clear;
        public ButtonState D;
        public ButtonState Delete;
        public ButtonState Down;
        public ButtonState E;
        public ButtonState Enter;
        public ButtonState Escape;
        public ButtonState Execute;
        public ButtonState F;
        public ButtonState F1;
        public ButtonState F10;
        public ButtonState F11;
        public ButtonState F12;
        public ButtonState F2;
        public ButtonState F3;
        public ButtonState F4;
        public ButtonState F5;
        public ButtonState F6;
        public ButtonState F7;
        public ButtonState F8;
        public ButtonState F9;
        public ButtonState G;
        public ButtonState H;
        public ButtonState I;
        public ButtonState J;
        public ButtonState K;
        public ButtonState L;
        public ButtonState Left;
        public ButtonState LeftAlt;
        public ButtonState LeftControl;
        public ButtonState LeftShift;
        public ButtonState LeftWindows;
        public ButtonState M;
        public ButtonState N;
        public ButtonState NumberPad0;
        public ButtonState NumberPad1;
        public ButtonState NumberPad2;
        public ButtonState NumberPad3;
        public ButtonState NumberPad4;
        public ButtonState NumberPad5;
        public ButtonState NumberPad6;
        public ButtonState NumberPad7;
        public ButtonState NumberPad8;
        public ButtonState NumberPad9;
        public ButtonState O;
        public ButtonState P;
        public ButtonState Q;
        public ButtonState R;
        public ButtonState Right;
        public ButtonState RightAlt;
        public ButtonState RightControl;
        public ButtonState RightShift;
        public ButtonState RightWindows;
        public ButtonState S;
        public ButtonState Space;
        public ButtonState Subtract;
        public ButtonState T;
        public ButtonState Tab;
        public ButtonState U;
        public ButtonState Up;
        public ButtonState V;
        public ButtonState W;
        public ButtonState X;
        public ButtonState Y;
        public ButtonState Z;

        /// <summary>Whether the key is down.</summary>
        public bool IsKeyPressed(Keys key)
        {
            switch (key)
            {
                case Keys.A: return A == ButtonState.Pressed;
                case Keys.B: return B == ButtonState.Pressed;
                case Keys.Back: return Back == ButtonState.Pressed;
                case Keys.C: return C == ButtonState.Pressed;
                case Keys.CapitalLock: return CapitalLock == ButtonState.Pressed;
                case Keys.Clear: return Clear == ButtonState.Pressed;
                case Keys.D: return D == ButtonState.Pressed;
                case Keys.Delete: return Delete == ButtonState.Pressed;
                case Keys.Down: return Down == ButtonState.Pressed;
                case Keys.E: return E == ButtonState.Pressed;
                case Keys.Enter: return Enter == ButtonState.Pressed;
                case Keys.Escape: return Escape == ButtonState.Pressed;
                case Keys.Execute: return Execute == ButtonState.Pressed;
                case Keys.F: return F == ButtonState.Pressed;
                case Keys.F1: return F1 == ButtonState.Pressed;
                case Keys.F10: return F10 == ButtonState.Pressed;
                case Keys.F11: return F11 == ButtonState.Pressed;
                case Keys.F12: return F12 == ButtonState.Pressed;
                case Keys.F2: return F2 == ButtonState.Pressed;
                case Keys.F3: return F3 == ButtonState.Pressed;
                case Keys.F4: return F4 == ButtonState.Pressed;
                case Keys.F5: return F5 == ButtonState.Pressed;
                case Keys.F6: return F6 == ButtonState.Pressed;
                case Keys.F7: return F7 == ButtonState.Pressed;
                case Keys.F8: return F8 == ButtonState.Pressed;
                case Keys.F9: return F9 == ButtonState.Pressed;
                case Keys.G: return G == ButtonState.Pressed;
                case Keys.H: return H == ButtonState.Pressed;
                case Keys.I: return I == ButtonState.Pressed;
                case Keys.J: return J == ButtonState.Pressed;
                case Keys.K: return K == ButtonState.Pressed;
                case Keys.L: return L == ButtonState.Pressed;
                case Keys.Left: return Left == ButtonState.Pressed;
                case Keys.LeftAlt: return LeftAlt == ButtonState.Pressed;
                case Keys.LeftControl: return LeftControl == ButtonState.Pressed;
                case Keys.LeftShift: return LeftShift == ButtonState.Pressed;
                case Keys.LeftWindows: return LeftWindows == ButtonState.Pressed;
                case Keys.M: return M == ButtonState.Pressed;
                case Keys.N: return N == ButtonState.Pressed;
                case Keys.NumberPad0: return NumberPad0 == ButtonState.Pressed;
                case Keys.NumberPad1: return NumberPad1 == ButtonState.Pressed;
                case Keys.NumberPad2: return NumberPad2 == ButtonState.Pressed;
                case Keys.NumberPad3: return NumberPad3 == ButtonState.Pressed;
                case Keys.NumberPad4: return NumberPad4 == ButtonState.Pressed;
                case Keys.NumberPad5: return NumberPad5 == ButtonState.Pressed;
                case Keys.NumberPad6: return NumberPad6 == ButtonState.Pressed;
                case Keys.NumberPad7: return NumberPad7 == ButtonState.Pressed;
                case Keys.NumberPad8: return NumberPad8 == ButtonState.Pressed;
                case Keys.NumberPad9: return NumberPad9 == ButtonState.Pressed;
                case Keys.O: return O == ButtonState.Pressed;
                case Keys.P: return P == ButtonState.Pressed;
                case Keys.Q: return Q == ButtonState.Pressed;
                case Keys.R: return R == ButtonState.Pressed;
                case Keys.Right: return Right == ButtonState.Pressed;
                case Keys.RightAlt: return RightAlt == ButtonState.Pressed;
                case Keys.RightControl: return RightControl == ButtonState.Pressed;
                case Keys.RightShift: return RightShift == ButtonState.Pressed;
                case Keys.RightWindows: return RightWindows == ButtonState.Pressed;
                case Keys.S: return S == ButtonState.Pressed;
                case Keys.Space: return Space == ButtonState.Pressed;
                case Keys.Subtract: return Subtract == ButtonState.Pressed;
                case Keys.T: return T == ButtonState.Pressed;
                case Keys.Tab: return Tab == ButtonState.Pressed;
                case Keys.U: return U == ButtonState.Pressed;
                case Keys.Up: return Up == ButtonState.Pressed;
                case Keys.V: return V == ButtonState.Pressed;
                case Keys.W: return W == ButtonState.Pressed;
                case Keys.X: return X == ButtonState.Pressed;
                case Keys.Y: return Y == ButtonState.Pressed;
                case Keys.Z: return Z == ButtonState.Pressed;
                default: return false;
            }
        }
    }

    /// <summary>The buttons of a game pad.</summary>
    public struct GamePadButtons
    {
        public ButtonState A, B, X, Y, Back, Start, LeftShoulder, RightShoulder, LeftStick, RightStick;
    }

    /// <summary>The direction pad of a game pad.</summary>
    public struct GamePadDPad
    {
        public ButtonState Up, Down, Left, Right;
    }

    /// <summary>The thumb sticks of a game pad.</summary>
    public struct GamePadThumbSticks
    {
        public Math.Vector2 Left, Right;
    }

    /// <summary>The triggers of a game pad.</summary>
    public struct GamePadTriggers
    {
        public float Left, Right;
    }

    /// <summary>The state of a game pad.</summary>
    public struct GamePadState
    {
        public bool IsConnected;
        public GamePadButtons Buttons;
        public GamePadDPad DPad;
        public GamePadThumbSticks ThumbSticks;
        public GamePadTriggers Triggers;
    }
}
