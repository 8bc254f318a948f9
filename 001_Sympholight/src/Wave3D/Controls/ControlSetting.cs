/*
 * Turns keyboard, mouse, gamepad and special bindings into an optional float, where null means the
 * binding is not active. All instances share one static input snapshot. ExecOnTime refreshes it
 * once per distinct timestamp and then applies key presses and releases that SetInput and
 * UnsetInput queued onto the keyboard part of it. ValidateInput over a list returns the first
 * non-null value. For each setting, the device values are merged by ValidateSpecialKey, then
 * shaped by Not, Invert and Factor, and finally gated by the And chain.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Torverex.Contracts.Internal;
using Torverex.Devices.Contracts.Internal;
using WaveEngine.Common.Attributes;
using WaveEngine.Common.Input;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Services;
using MouseState = WaveEngine.Common.Input.MouseState;

namespace Sympholight.Wave3D.Controls
{
    /// <summary>
    /// One binding. The public fields are meant to be set directly, and any combination of the four
    /// key fields may be null.
    /// </summary>
    [Serializable]
    public class ControlSetting
    {
        /// <summary>
        /// Queues settings to be pressed. They take effect only at the next ExecOnTime with a new
        /// timestamp, not immediately. The lock keeps queueing from another thread from racing with
        /// the drain. A null list throws on settings.Count.
        /// </summary>
        public static void SetInput(IList<ControlSetting> settings)
        {
            lock (m_inputtingLock)
            {
                for (int i = 0; i < settings.Count; i++)
                {
                    m_InputtingQueue.Enqueue(settings[i]);
                }
            }
        }

        /// <summary>
        /// Queues settings to be released. Releases are drained after presses in the same refresh,
        /// so a setting that was both set and unset before a refresh ends up released.
        /// </summary>
        public static void UnsetInput(IList<ControlSetting> settings)
        {
            lock (m_inputtingLock)
            {
                for (int i = 0; i < settings.Count; i++)
                {
                    m_UninputtingQueue.Enqueue(settings[i]);
                }
            }
        }

        /// <summary>
        /// Refreshes the shared state for now, then tests settings in list order and returns the
        /// first non-null value. Order therefore decides priority: in [AxisX mouse, Space], an
        /// unmoved mouse returns 0, not null, so Space is never reached. ExecOnTime takes the same
        /// lock again, which works because C# lock is reentrant.
        /// </summary>
        public static float? ValidateInput(List<ControlSetting> settings, DateTime now)
        {
            if (settings == null)
                return null;

            lock (m_inputtingLock)
            {
                ExecOnTime(now);

                for (int i = 0; i < settings.Count; ++i)
                {
                    // A result of 0 still counts as a hit, so ValueZero or an idle stick ends the
                    // search.
                    float? setting = ValidateInput(settings[i]);
                    if (setting != null)
                    {
                        return setting;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// The four binding sources. ValidateSpecialKey chooses which of the device results is
        /// used.
        /// </summary>
        public System.Nullable<WaveEngine.Common.Input.Keys> KeyboardKey;
        public System.Nullable<MouseKeys> MouseKey;
        public System.Nullable<GamePadKeys> GamePadKey;
        public System.Nullable<SpecialKeys> SpecialKey;
        /// <summary>
        /// Extra condition: the chained setting must evaluate to non-null. Its own value is
        /// discarded.
        /// </summary>
        public ControlSetting And;
        /// <summary>
        /// Negates the result after Not has been applied.
        /// </summary>
        public bool Invert;
        /// <summary>
        /// Flips activity: null becomes -1 and any value becomes null. ToggleKeyboardKey also skips
        /// the key of a Not setting.
        /// </summary>
        public bool Not;
        /// <summary>
        /// Multiplier applied last, before the And gate. Init sets it to 1.
        /// </summary>
        public float Factor;

        /// <summary>
        /// A setting with no bindings evaluates to null unless fields are set afterwards.
        /// </summary>
        public ControlSetting()
        {
            this.Init();
        }
        public ControlSetting(Keys? keyboardKey)
        {
            this.Init(keyboardKey);
        }
        public ControlSetting(MouseKeys? mouseKey)
        {
            this.Init(null, mouseKey);
        }
        public ControlSetting(GamePadKeys? gamePadKey)
        {
            this.Init(null, null, gamePadKey);
        }
        public ControlSetting(SpecialKeys? specialKey)
        {
            this.Init(null, null, null, specialKey);
        }
        public ControlSetting(
            Keys? keyboardKey = null,
            MouseKeys? mouseKey = null,
            GamePadKeys? gamePadKey = null,
            SpecialKeys? specialKey = null)
        {
            this.Init(keyboardKey, mouseKey, gamePadKey, specialKey);
        }

        /// <summary>
        /// Shared by every constructor. It resets And, Not and Factor. Invert is not touched here,
        /// so it keeps the field default false.
        /// </summary>
        private void Init(
            Keys? keyboardKey = null,
            MouseKeys? mouseKey = null,
            GamePadKeys? gamePadKey = null,
            SpecialKeys? specialKey = null)
        {
            this.KeyboardKey = keyboardKey;
            this.MouseKey = mouseKey;
            this.GamePadKey = gamePadKey;
            this.SpecialKey = specialKey;

            this.And = null;
            this.Not = false;
            this.Factor = 1.0f;
        }

        /// <summary>
        /// Guards both queues. Being static, it is shared by all settings and all threads.
        /// </summary>
        private static readonly object m_inputtingLock = new object();
        private static readonly Queue<ControlSetting> m_InputtingQueue = new Queue<ControlSetting>();
        private static readonly Queue<ControlSetting> m_UninputtingQueue = new Queue<ControlSetting>();

        /// <summary>
        /// Applies a queued press or release. The And chain is handled first, so chained keys
        /// toggle even when this setting is Not. Only KeyboardKey is affected; mouse, gamepad and
        /// special bindings are ignored.
        /// </summary>
        private static void ToggleKeyboardKey(ControlSetting setting, bool input)
        {
            if (setting.And != null)
            {
                ToggleKeyboardKey(setting.And, input);
            }

            if (setting.Not)
            {
                return;
            }

            if (setting.KeyboardKey.HasValue)
                ToggleKeyboardKey(setting.KeyboardKey.Value, input);
        }

        /// <summary>
        /// Snapshots copied from WaveServices.Input at each refresh. m_prevMouseState holds the
        /// mouse from the previous refresh so AxisX and AxisY can report deltas.
        /// </summary>
        private static MouseState m_mouseState;
        private static MouseState m_prevMouseState;
        private static KeyboardState m_keyboardState;
        private static GamePadState m_gamePadState;

        /// <summary>
        /// Wheel baseline for WheelUp and WheelDown, plus the baseline before the last move.
        /// </summary>
        private static int m_prevWheel = 0;
        private static int m_prev2Wheel = 0;
        /// <summary>
        /// m_prevTime is the timestamp of the last refresh. m_prev2Time is the refresh in which the
        /// wheel baseline last moved.
        /// </summary>
        private static DateTime m_prevTime = new DateTime();
        private static DateTime m_prev2Time = new DateTime();

        /// <summary>
        /// Writes one field of the keyboard snapshot. Keys without a case here are silently
        /// ignored. Because the snapshot is reassigned from WaveServices.Input at the next refresh,
        /// a synthetic press lasts until that refresh unless it is queued again.
        /// </summary>
        private static void ToggleKeyboardKey(Keys key, bool input)
        {
            ButtonState buttonState = input ? ButtonState.Pressed : ButtonState.Release;

            switch (key)
            {
                case Keys.X:
                    m_keyboardState.X = buttonState;
                    break;

                case Keys.Back:
                    m_keyboardState.Back = buttonState;
                    break;

                case Keys.Tab:
                    m_keyboardState.Tab = buttonState;
                    break;

                case Keys.Enter:
                    m_keyboardState.Enter = buttonState;
                    break;

                case Keys.CapitalLock:
                    m_keyboardState.CapitalLock = buttonState;
                    break;

                case Keys.Escape:
                    m_keyboardState.Escape = buttonState;
                    break;

                case Keys.Space:
                    m_keyboardState.Space = buttonState;
                    break;

                case Keys.Clear:
                    m_keyboardState.Clear = buttonState;
                    break;

                case Keys.RightControl:
                    m_keyboardState.RightControl = buttonState;
                    break;

                case Keys.LeftControl:
                    m_keyboardState.LeftControl = buttonState;
                    break;

                case Keys.RightAlt:
                    m_keyboardState.RightAlt = buttonState;
                    break;

                case Keys.LeftAlt:
                    m_keyboardState.LeftAlt = buttonState;
                    break;

                case Keys.RightShift:
                    m_keyboardState.RightShift = buttonState;
                    break;

                case Keys.LeftShift:
                    m_keyboardState.LeftShift = buttonState;
                    break;

                case Keys.Subtract:
                    m_keyboardState.Subtract = buttonState;
                    break;

                case Keys.RightWindows:
                    m_keyboardState.RightWindows = buttonState;
                    break;

                case Keys.LeftWindows:
                    m_keyboardState.LeftWindows = buttonState;
                    break;

                case Keys.Execute:
                    m_keyboardState.Execute = buttonState;
                    break;

                case Keys.Left:
                    m_keyboardState.Left = buttonState;
                    break;

                case Keys.Right:
                    m_keyboardState.Right = buttonState;
                    break;

                case Keys.Up:
                    m_keyboardState.Up = buttonState;
                    break;

                case Keys.Down:
                    m_keyboardState.Down = buttonState;
                    break;

                case Keys.Delete:
                    m_keyboardState.Delete = buttonState;
                    break;

                case Keys.A:
                    m_keyboardState.A = buttonState;
                    break;

                case Keys.B:
                    m_keyboardState.B = buttonState;
                    break;

                case Keys.C:
                    m_keyboardState.C = buttonState;
                    break;

                case Keys.D:
                    m_keyboardState.D = buttonState;
                    break;

                case Keys.E:
                    m_keyboardState.E = buttonState;
                    break;

                case Keys.F:
                    m_keyboardState.F = buttonState;
                    break;

                case Keys.F1:
                    m_keyboardState.F1 = buttonState;
                    break;

                case Keys.F2:
                    m_keyboardState.F2 = buttonState;
                    break;

                case Keys.F3:
                    m_keyboardState.F3 = buttonState;
                    break;

                case Keys.F4:
                    m_keyboardState.F4 = buttonState;
                    break;

                case Keys.F5:
                    m_keyboardState.F5 = buttonState;
                    break;

                case Keys.F6:
                    m_keyboardState.F6 = buttonState;
                    break;

                case Keys.F7:
                    m_keyboardState.F7 = buttonState;
                    break;

                case Keys.F8:
                    m_keyboardState.F8 = buttonState;
                    break;

                case Keys.F9:
                    m_keyboardState.F9 = buttonState;
                    break;

                case Keys.F10:
                    m_keyboardState.F10 = buttonState;
                    break;

                case Keys.F11:
                    m_keyboardState.F11 = buttonState;
                    break;

                case Keys.F12:
                    m_keyboardState.F12 = buttonState;
                    break;

                case Keys.G:
                    m_keyboardState.G = buttonState;
                    break;

                case Keys.H:
                    m_keyboardState.H = buttonState;
                    break;

                case Keys.I:
                    m_keyboardState.I = buttonState;
                    break;

                case Keys.J:
                    m_keyboardState.J = buttonState;
                    break;

                case Keys.K:
                    m_keyboardState.K = buttonState;
                    break;

                case Keys.L:
                    m_keyboardState.L = buttonState;
                    break;

                case Keys.M:
                    m_keyboardState.M = buttonState;
                    break;

                case Keys.N:
                    m_keyboardState.N = buttonState;
                    break;

                case Keys.O:
                    m_keyboardState.O = buttonState;
                    break;

                case Keys.P:
                    m_keyboardState.P = buttonState;
                    break;

                case Keys.Q:
                    m_keyboardState.Q = buttonState;
                    break;

                case Keys.R:
                    m_keyboardState.R = buttonState;
                    break;

                case Keys.S:
                    m_keyboardState.S = buttonState;
                    break;

                case Keys.T:
                    m_keyboardState.T = buttonState;
                    break;

                case Keys.U:
                    m_keyboardState.U = buttonState;
                    break;

                case Keys.V:
                    m_keyboardState.V = buttonState;
                    break;

                case Keys.W:
                    m_keyboardState.W = buttonState;
                    break;

                case Keys.Y:
                    m_keyboardState.Y = buttonState;
                    break;

                case Keys.Z:
                    m_keyboardState.Z = buttonState;
                    break;

                case Keys.NumberPad0:
                    m_keyboardState.NumberPad0 = buttonState;
                    break;

                case Keys.NumberPad1:
                    m_keyboardState.NumberPad1 = buttonState;
                    break;

                case Keys.NumberPad2:
                    m_keyboardState.NumberPad2 = buttonState;
                    break;

                case Keys.NumberPad3:
                    m_keyboardState.NumberPad3 = buttonState;
                    break;

                case Keys.NumberPad4:
                    m_keyboardState.NumberPad4 = buttonState;
                    break;

                case Keys.NumberPad5:
                    m_keyboardState.NumberPad5 = buttonState;
                    break;

                case Keys.NumberPad6:
                    m_keyboardState.NumberPad6 = buttonState;
                    break;

                case Keys.NumberPad7:
                    m_keyboardState.NumberPad7 = buttonState;
                    break;

                case Keys.NumberPad8:
                    m_keyboardState.NumberPad8 = buttonState;
                    break;

                case Keys.NumberPad9:
                    m_keyboardState.NumberPad9 = buttonState;
                    break;
            }
        }

        /// <summary>
        /// Runs only when now differs from the last timestamp. Repeated ValidateInput calls with
        /// the same now therefore see one consistent state and do not drain the queues again.
        /// </summary>
        private static void ExecOnTime(DateTime now)
        {
            if (!m_prevTime.Equals(now))
            {
                m_prevTime = now;

                // If there is no input service, the old snapshots are kept, but the queues below
                // are still drained.
                if (WaveServices.Input != null)
                {
                    m_gamePadState = WaveServices.Input.GamePadState;
                    // Saved before the overwrite so mouse deltas span exactly one refresh.
                    m_prevMouseState = m_mouseState;
                    m_mouseState = WaveServices.Input.MouseState;
                    m_keyboardState = WaveServices.Input.KeyboardState;
                }

                // Queued toggles are applied after the snapshot is taken, so they override the
                // real key state for this refresh.
                lock (m_inputtingLock)
                {
                    while (m_InputtingQueue.Count > 0)
                    {
                        var inputtingItem = m_InputtingQueue.Dequeue();

                        ToggleKeyboardKey(inputtingItem, true);
                    }
                    while (m_UninputtingQueue.Count > 0)
                    {
                        var uninputtingItem = m_UninputtingQueue.Dequeue();

                        ToggleKeyboardKey(uninputtingItem, false);
                    }
                }
            }
        }

        /// <summary>
        /// All three device readers run even when the special key uses only some of them. This
        /// matters because ValidateMouseKey moves the wheel baseline as a side effect.
        /// </summary>
        private static float? ValidateInput(ControlSetting setting)
        {
            float? inputtingKeyboardVal = ValidateKeyboardKey(setting);
            float? inputtingMouseVal = ValidateMouseKey(setting);
            float? inputtingGamePadVal = ValidateGamePadKey(setting);

            float? result = ValidateSpecialKey(
                setting, inputtingKeyboardVal, inputtingMouseVal, inputtingGamePadVal);

            // Example: an unpressed key gives null, which becomes -1. A pressed key gives 1, which
            // becomes null.
            if (setting.Not)
            {
                result = (result != null) ? default(float?) : -1;
            }

            // Lifted arithmetic keeps null as null. -1 from Not becomes 1.
            if (setting.Invert)
            {
                result = result * -1;
            }

            // Example: a wheel delta of 120 with Factor 0.5 gives 60. Null stays null.
            result *= setting.Factor;

            // Not, Invert and Factor above apply only to this setting, never to the chain. The
            // chain is evaluated recursively, with its own Not and further And links.
            if (setting.And != null)
            {
                float? or = ValidateInput(setting.And);
                if (or == null)
                {
                    result = null;
                }
            }

            return result;
        }

        private static float? ValidateKeyboardKey(ControlSetting setting)
        {
            // The Alt keys are read directly from the snapshot fields, not through IsKeyPressed.
            // && binds tighter than ||, and a null KeyboardKey compares false with both Alt
            // values.
            if (setting.KeyboardKey == Keys.LeftAlt && m_keyboardState.LeftAlt == ButtonState.Pressed
                || setting.KeyboardKey == Keys.RightAlt && m_keyboardState.RightAlt == ButtonState.Pressed)
            {
                return 1;
            }
            else if (setting.KeyboardKey != null && m_keyboardState.IsKeyPressed(setting.KeyboardKey.Value))
            {
                return 1;
            }
            return null;
        }

        /// <summary>
        /// Needs a connected mouse. Buttons give 1 or null. The wheel gives a positive delta or
        /// null. The axes always give a number, even 0.
        /// </summary>
        private static float? ValidateMouseKey(ControlSetting setting)
        {
            if (m_mouseState.IsConnected && setting.MouseKey != null)
            {
                switch (setting.MouseKey)
                {
                    case MouseKeys.Left:
                        if (m_mouseState.LeftButton == ButtonState.Pressed)
                        {
                            return 1;
                        }
                        break;

                    case MouseKeys.Middle:
                        if (m_mouseState.MiddleButton == ButtonState.Pressed)
                        {
                            return 1;
                        }
                        break;

                    case MouseKeys.Right:
                        if (m_mouseState.RightButton == ButtonState.Pressed)
                        {
                            return 1;
                        }
                        break;

                    // If the baseline already moved during this refresh, the earlier baseline is
                    // reused so every evaluation in one refresh sees the same delta. Example:
                    // baseline 120, wheel 360 at t1 gives 240, stores prev2 = 120 and prev = 360.
                    // A second check at t1 uses 120 and gives 240 again. At t2 with the wheel
                    // still at 360, the baseline is 360 and the result is null.
                    case MouseKeys.WheelUp:
                        {
                            float prevWheel = m_prevWheel;

                            if (m_prevTime.Equals(m_prev2Time))
                            {
                                prevWheel = m_prev2Wheel;
                            }

                            float? result = null;

                            if (m_mouseState.Wheel > prevWheel)
                            {
                                result = m_mouseState.Wheel - prevWheel;

                                // The baseline is held as int because the wheel value is an int.
                                m_prev2Wheel = (int)prevWheel;
                                m_prevWheel = m_mouseState.Wheel;

                                m_prev2Time = m_prevTime;
                            }

                            return result;
                        }

                    // Mirrors WheelUp and shares the same baseline fields, so a move in either
                    // direction resets the baseline for both. The result is a positive magnitude;
                    // use Invert for a sign.
                    case MouseKeys.WheelDown:
                        {
                            float prevWheel = m_prevWheel;

                            if (m_prevTime.Equals(m_prev2Time))
                            {
                                prevWheel = m_prev2Wheel;
                            }

                            float? result = null;

                            if (m_mouseState.Wheel < prevWheel)
                            {
                                result = prevWheel - m_mouseState.Wheel;

                                m_prev2Wheel = (int)prevWheel;
                                m_prevWheel = m_mouseState.Wheel;

                                m_prev2Time = m_prevTime;
                            }

                            return result;
                        }

                    // Pixel change since the previous refresh. It is non-null even when the mouse
                    // is still.
                    case MouseKeys.AxisX:
                        return (float)(m_mouseState.X - m_prevMouseState.X);

                    case MouseKeys.AxisY:
                        return (float)(m_mouseState.Y - m_prevMouseState.Y);
                }
            }

            return null;
        }

        /// <summary>
        /// Needs a connected pad. Buttons give 1 or null. Sticks and triggers return the raw
        /// reading, which is non-null even at rest. GamePadKeys values without a case give null.
        /// </summary>
        private static float? ValidateGamePadKey(ControlSetting setting)
        {
            if (m_gamePadState.IsConnected &&
                setting.GamePadKey != null)
            {
                switch (setting.GamePadKey)
                {
                    case GamePadKeys.A:
                        if (m_gamePadState.Buttons.A == ButtonState.Pressed)
                        {
                            return 1;
                        }
                        break;

                    case GamePadKeys.B:
                        if (m_gamePadState.Buttons.B == ButtonState.Pressed)
                        {
                            return 1;
                        }
                        break;

                    case GamePadKeys.X:
                        if (m_gamePadState.Buttons.X == ButtonState.Pressed)
                        {
                            return 1;
                        }
                        break;

                    case GamePadKeys.Y:
                        if (m_gamePadState.Buttons.Y == ButtonState.Pressed)
                        {
                            return 1;
                        }
                        break;

                    case GamePadKeys.Back:
                        if (m_gamePadState.Buttons.Back == ButtonState.Pressed)
                        {
                            return 1;
                        }
                        break;

                    case GamePadKeys.DPadUp:
                        if (m_gamePadState.DPad.Up == ButtonState.Pressed)
                        {
                            return 1;
                        }
                        break;

                    case GamePadKeys.DPadDown:
                        if (m_gamePadState.DPad.Down == ButtonState.Pressed)
                        {
                            return 1;
                        }
                        break;

                    case GamePadKeys.DPadLeft:
                        if (m_gamePadState.DPad.Left == ButtonState.Pressed)
                        {
                            return 1;
                        }
                        break;

                    case GamePadKeys.DPadRight:
                        if (m_gamePadState.DPad.Right == ButtonState.Pressed)
                        {
                            return 1;
                        }
                        break;

                    case GamePadKeys.RightButton:
                        if (m_gamePadState.Buttons.RightShoulder == ButtonState.Pressed)
                        {
                            return 1;
                        }
                        break;

                    case GamePadKeys.RightStick:
                        if (m_gamePadState.Buttons.RightStick == ButtonState.Pressed)
                        {
                            return 1;
                        }
                        break;

                    case GamePadKeys.RightStickAxisX:
                        return m_gamePadState.ThumbSticks.Right.X;

                    case GamePadKeys.RightStickAxisY:
                        return m_gamePadState.ThumbSticks.Right.Y;

                    case GamePadKeys.RightTrigger:
                        return m_gamePadState.Triggers.Right;

                    case GamePadKeys.LeftButton:
                        if (m_gamePadState.Buttons.LeftShoulder == ButtonState.Pressed)
                        {
                            return 1;
                        }
                        break;

                    case GamePadKeys.LeftStick:
                        if (m_gamePadState.Buttons.LeftStick == ButtonState.Pressed)
                        {
                            return 1;
                        }
                        break;

                    case GamePadKeys.LeftStickAxisX:
                        return m_gamePadState.ThumbSticks.Left.X;

                    case GamePadKeys.LeftStickAxisY:
                        return m_gamePadState.ThumbSticks.Left.Y;

                    case GamePadKeys.LeftTrigger:
                        return m_gamePadState.Triggers.Left;

                    case GamePadKeys.Start:
                        if (m_gamePadState.Buttons.Start == ButtonState.Pressed)
                        {
                            return 1;
                        }
                        break;
                }
            }
            return null;
        }

        /// <summary>
        /// Merges the device results. A SpecialKey replaces the normal priority. Without one, the
        /// order is keyboard, then mouse, then gamepad.
        /// </summary>
        private static float? ValidateSpecialKey(
            ControlSetting setting, float? keyboard, float? mouse, float? gamePad)
        {
            if (setting.SpecialKey != null)
            {
                switch (setting.SpecialKey)
                {
                    // SpecialKey には KeyValue に依存しないものを想定
                    case SpecialKeys.ValueZero:
                        // The constants ignore every device. Even 0 counts as active for the list
                        // search and for And.
                        return 0;

                    case SpecialKeys.ValueOne:
                        return 1;

                    // SpecialKey には KeyValue に依存するものを想定
                    case SpecialKeys.MouseOnKeyboard:
                        // Gives the mouse value only while the keyboard binding is active, for
                        // example the drag delta while LeftAlt is held. Otherwise it gives null.
                        if (keyboard != null)
                            return mouse;
                        break;

                    case SpecialKeys.MouseOnNotKeyboard:
                        // The opposite gate: the mouse value only while the keyboard binding is
                        // inactive.
                        if (keyboard == null)
                            return mouse;
                        break;
                }
            }
            else
            {
                // The first non-null source wins. A pressed key therefore hides mouse and gamepad
                // values bound in the same setting.
                if (keyboard != null)
                {
                    return keyboard;
                }
                else if (mouse != null)
                {
                    return mouse;
                }
                else if (gamePad != null)
                {
                    return gamePad;
                }
            }
            return null;
        }
    }
}
