// Stand-in for the Unity engine (headless): Input (mouse, keys, touches) set by the host and tests; Down/Up edges are seen during the next Step.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public enum TouchType { Direct, Indirect, Stylus }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 rawPosition { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
		public TouchType type { get; set; }
	}

	public static class Input
	{
		static Vector3 mouse, frameMouse;
		static readonly bool[] mb = new bool[3], cur = new bool[3], prev = new bool[3];
		static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), curKeys = new HashSet<KeyCode>(), prevKeys = new HashSet<KeyCode>();

		public static void SetMousePosition(Vector3 position) { mouse = position; frameMouse = position; }
		public static void SetMouseButton(int button, bool down) => mb[button] = down;
		public static void SetKey(KeyCode key, bool down) { if (down) keys.Add(key); else keys.Remove(key); }

		internal static void NewFrame()
		{
			for (int i = 0; i < 3; i++) { prev[i] = cur[i]; cur[i] = mb[i]; }
			prevKeys.Clear(); prevKeys.UnionWith(curKeys); curKeys.Clear(); curKeys.UnionWith(keys);
			frameMouse = mouse;
		}
		internal static void Reset()
		{
			mouse = frameMouse = default;
			for (int i = 0; i < 3; i++) mb[i] = cur[i] = prev[i] = false;
			keys.Clear(); curKeys.Clear(); prevKeys.Clear();
			simulateMouseWithTouches = true; multiTouchEnabled = true;
		}

		public static Vector3 mousePosition => frameMouse;
		/// <summary>
		/// Always zero in this stub; Unity reports the wheel movement of the frame.
		/// </summary>
		public static Vector2 mouseScrollDelta => Vector2.zero;
		public static bool mousePresent => true;
		public static bool GetMouseButton(int button) => cur[button];
		public static bool GetMouseButtonDown(int button) => cur[button] && !prev[button];
		public static bool GetMouseButtonUp(int button) => !cur[button] && prev[button];
		/// <summary>
		/// Unity also reports the Mouse0 to Mouse6 key codes from the mouse buttons; in this stub
		/// they come only from SetKey.
		/// </summary>
		public static bool GetKey(KeyCode key) => curKeys.Contains(key);
		public static bool GetKeyDown(KeyCode key) => curKeys.Contains(key) && !prevKeys.Contains(key);
		public static bool GetKeyUp(KeyCode key) => !curKeys.Contains(key) && prevKeys.Contains(key);
		public static bool anyKey => curKeys.Count > 0 || cur[0] || cur[1] || cur[2];
		public static bool anyKeyDown
		{
			get { foreach (var k in curKeys) if (!prevKeys.Contains(k)) return true; for (int i = 0; i < 3; i++) if (cur[i] && !prev[i]) return true; return false; }
		}
		/// <summary>
		/// Unity reads buttons and axes from the Input Manager and throws for a name that is not
		/// set up; this stub ignores the name and always gives false or zero.
		/// </summary>
		public static bool GetButton(string buttonName) => false;
		public static bool GetButtonDown(string buttonName) => false;
		public static bool GetButtonUp(string buttonName) => false;
		public static float GetAxis(string axisName) => 0f;
		public static float GetAxisRaw(string axisName) => 0f;
		public static string inputString => "";
		public static Vector3 acceleration => Vector3.zero;
		/// <summary>
		/// Fixed at no touches in this stub; Unity reports the touches on the device.
		/// </summary>
		public static int touchCount => 0;
		public static Touch[] touches => new Touch[0];
		public static Touch GetTouch(int index) => default;
		public static bool touchSupported => false;
		public static bool multiTouchEnabled { get; set; } = true;
		public static bool simulateMouseWithTouches { get; set; } = true;
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
		Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Ampersand = 38, Quote = 39, LeftParen = 40, RightParen = 41,
		Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64,
		LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127,
		Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
		KeypadPeriod = 266, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
		Numlock = 300, CapsLock, ScrollLock, RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
		RightCommand = 309, RightApple = 309, LeftCommand = 310, LeftApple = 310, LeftWindows = 311, RightWindows = 312,
		AltGr = 313, Help = 315, Print = 316, SysReq = 317, Break = 318, Menu = 319,
		Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
		JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4, JoystickButton5, JoystickButton6,
		JoystickButton7, JoystickButton8, JoystickButton9, JoystickButton10, JoystickButton11, JoystickButton12, JoystickButton13,
		JoystickButton14, JoystickButton15, JoystickButton16, JoystickButton17, JoystickButton18, JoystickButton19
	}
}
