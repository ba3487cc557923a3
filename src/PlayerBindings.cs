/*
 * Actions are sets of keys, read live from Unity's Input on each property access, with no state
 * kept between frames. An action counts as pressed or released when any one of its keys is. The
 * default set binds arrows or WASD to move, Return or Space to confirm, Escape or Backspace to
 * cancel, and P to pause.
 */
using UnityEngine;

// Keyboard/controller actions read from the engine's keys (InControl-style: IsPressed, WasReleased).
public class PlayerBindings
{
	public class PlayerAction
	{
		KeyCode[] keys;

		public PlayerAction(params KeyCode[] keys)
		{
			this.keys = keys;
		}

		public bool IsPressed
		{
			get { foreach (KeyCode k in keys) if (Input.GetKey(k)) return true; return false; }
		}

		public bool WasReleased
		{
			get { foreach (KeyCode k in keys) if (Input.GetKeyUp(k)) return true; return false; }
		}
	}

	public class PlayerTwoAxisAction
	{
		public PlayerAction Up, Down, Left, Right;

		public bool IsPressed
		{
			get { return Up.IsPressed || Down.IsPressed || Left.IsPressed || Right.IsPressed; }
		}

		public Vector2 Vector
		{
			// Opposite keys cancel: Right, Left and Up give (0, 1). Right and Down give (1, -1),
			// which is not normalised, so its length is about 1.41.
			get { return new Vector2((Right.IsPressed ? 1f : 0f) - (Left.IsPressed ? 1f : 0f), (Up.IsPressed ? 1f : 0f) - (Down.IsPressed ? 1f : 0f)); }
		}
	}

	public PlayerTwoAxisAction Move;
	public PlayerAction MoveDown;
	public PlayerAction Confirm;
	public PlayerAction Cancel;
	public PlayerAction Pause;

	public static PlayerBindings CreateWithDefaultBindings()
	{
		PlayerBindings b = new PlayerBindings();
		b.Move = new PlayerTwoAxisAction
		{
			Up = new PlayerAction(KeyCode.UpArrow, KeyCode.W),
			Down = new PlayerAction(KeyCode.DownArrow, KeyCode.S),
			Left = new PlayerAction(KeyCode.LeftArrow, KeyCode.A),
			Right = new PlayerAction(KeyCode.RightArrow, KeyCode.D)
		};
		// The same object as Move.Down, so both read the same keys.
		b.MoveDown = b.Move.Down;
		b.Confirm = new PlayerAction(KeyCode.Return, KeyCode.Space);
		b.Cancel = new PlayerAction(KeyCode.Escape, KeyCode.Backspace);
		b.Pause = new PlayerAction(KeyCode.P);
		return b;
	}
}
