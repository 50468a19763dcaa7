using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
namespace GarroZa
{

	/// <summary>
	/// This class takes caare of the input managerment in the game.
	/// It takes care of mouse, keyboard and Xbox gamepad input and action bindings as well.
	/// </summary>
	public class InputManager
	{
		/// <summary>
		/// Represents an action state. 
		/// </summary>
		public enum ActionState
		{
			/// <summary>
			/// The action's state has just changed from stopped to started.
			/// Usefull for actions that should only be performed once
			/// even if you hold the button down (e.g. shoot a missile)
			/// </summary>
			Tap,
			/// <summary>
			/// The action have been started and is currently running (e.g. moving the mouse)
			/// </summary>
			Hold,
			/// <summary>
			/// The action hasn't been bound or activated this frame.
			/// </summary>
			None
		}
		/// <summary>
		/// Represents a possible mouse button/action
		/// </summary>
		public enum MouseButton
		{
            Left, Middle, Right, Button1, Button2,
			/// <summary>
			/// Represents the mouse moving up
			/// </summary>
            MouseUp,
			/// <summary>
			/// Represents the mouse moving down
			/// </summary>
			MouseDown,
			/// <summary>
			/// Represents the mouse moving left
			/// </summary>
			MouseLeft,
			/// <summary>
			/// Represents the mouse moving right
			/// </summary>
			MouseRight
		}
		/// <summary>
		/// Represents a possible gamepad key/action
		/// </summary>
		public enum GamePadButton
		{
			/// <summary>
			/// The button press point upwards in the D-Pad.
			/// </summary>
			Up,
			/// <summary>
			/// The button press point downwards in the D-Pad.
			/// </summary>
			Down,
			/// <summary>
			/// The button press point leftwards in the D-Pad.
			/// </summary>
			Left,
			/// <summary>
			/// The button press point rightwards in the D-Pad.
			/// </summary>
			Right,
			/// <summary>
			/// The Back button.
			/// </summary>
			Back,
			/// <summary>
			/// The Start button.
			/// </summary>
			Start,
			/// <summary>
			/// The X button on the right-hand set of face buttons.
			/// </summary>
			X,
			/// <summary>
			/// The Y button on the right-hand set of face buttons.
			/// </summary>
			Y,
			/// <summary>
			/// The A button on the right-hand set of face buttons.
			/// </summary>
			A,
			/// <summary>
			/// The B button on the right-hand set of face buttons.
			/// </summary>
			B,
			/// <summary>
			/// The left shoulder button.
			/// </summary>
			LeftShoulder,
			/// <summary>
			/// The right shoulder button.
			/// </summary>
			RightShoulder,
			/// <summary>
			/// The left trigger button.
			/// </summary>
			LeftTrigger,
			/// <summary>
			/// The right trigger button.
			/// </summary>
			RightTrigger,
			/// <summary>
			/// The left stick button (pressing in on the left stick).
			/// </summary>
			LeftStick,
			/// <summary>
			/// The right stick button (pressing in on the right stick).
			/// </summary>
			RightStick,
			/// <summary>
			/// Represents the left thumb stick being up.
			/// </summary>
			LeftStickUp,
			/// <summary>
			/// Represents the left thumb stick being down.
			/// </summary>
			LeftStickDown,
			/// <summary>
			/// Represents the left thumb stick being left.
			/// </summary>
			LeftStickLeft,
			/// <summary>
			/// Represents the left thumb stick being right.
			/// </summary>
			LeftStickRight,
			/// <summary>
			/// Represents the right thumb stick being up.
			/// </summary>
			RightStickUp,
			/// <summary>
			/// Represents the right thumb stick being down.
			/// </summary>
			RightStickDown,
			/// <summary>
			/// Represents the right thumb stick being left.
			/// </summary>
			RightStickLeft,
			/// <summary>
			/// Represents the right thumb stick being right.
			/// </summary>
			RightStickRight,
			/// <summary>
			/// The Big Button.
			/// </summary>
			BigButton
		}
		/// <summary>
		/// Represents the current position of the pointer (first player's Xbox Gamepad's left
		/// stick position or the mouse pointer position).
		/// </summary>
		public Vector2 PointerPosition
		{
			get
			{
				return pointerPos;
			}
		}
		/// <summary>
		/// Represents the distance of travel from the pointer's last position to its current position
		/// (last and current position of first player's Xbox Gamepad's left stick position or the mouse pointer position).
		/// </summary>
		public Vector2 PointerDelta
		{
			get
			{
				return pointerDelta;
			}
		}
		/// <summary>
		/// The mouse and Xbox Gamepad sensitivity.
		/// </summary>
		public float Sensitivity
		{
			get
			{
				return sensitivity;
			}
			set
			{
				sensitivity = value;
			}
		}
		/// <summary>
		/// Whether or not the mouse automatically centers itself on the screen
		/// </summary>
		public bool CenterMouse
		{
			get
			{
				return centerMouse;
			}
			set
			{
				centerMouse = value;
			}
		}

		/// <summary>
		/// The value of all X movement possibilities (A, D, left stick in or  X scroll)
		/// </summary>
		public float MoveX
		{
			get
			{
				return moveX;
			}
		}
		/// <summary>
		/// The value of all Y movement possibilities (W, S, left stick forward or backwards)
		/// </summary>
		public float MoveY
		{
			get
			{
				return moveY;
			}
		}
		/// <summary>
		/// The value of all zoom possibilities (Q, E, Left trigger button, right trigger button
		/// or Y scroll)
		/// </summary>
		public float Zoom
		{
			get
			{
				return zoom;
			}
		}
		/// <summary>
		/// Set or get whether or not the first player's Xbox Gamepad can be used or not.
		/// </summary>
		public bool UseGamepad
		{
			get
			{
				return useGamepad;
			}
			set
			{
				useGamepad = value;
			}
		}
		/// <summary>
		/// Whether or not the actual windows mouse cursor can be visible or not.
		/// </summary>
		public bool UseWindowsCursor
		{
			get
			{
				return useWindowsCursor;
			}
			set
			{
				useWindowsCursor = value;
				// Also changes the application's cursor visibility immediately.
				Root.Instance.Application.IsMouseVisible = value;
			}
		}
		/// <summary>
		/// Whether or not the first player's Xbox Gamepad is connected or not
		/// </summary>
		public bool GamePad1Connected
		{
			get
			{
				// These flags read the snapshot copied at the end of Update (or taken in the
				// constructor), not a fresh poll.
				return gamePadOld[0].IsConnected;
			}
		}
		/// <summary>
		/// Whether or not the second player's Xbox Gamepad is connected or not
		/// </summary>
		public bool GamePad2Connected
		{
			get
			{
				return gamePadOld[1].IsConnected;
			}
		}
		/// <summary>
		/// Whether or not the third player's Xbox Gamepad is connected or not
		/// </summary>
		public bool GamePad3Connected
		{
			get
			{
				return gamePadOld[2].IsConnected;
			}
		}
		/// <summary>
		/// Whether or not the fourth player's Xbox Gamepad is connected or not
		/// </summary>
		public bool GamePad4Connected
		{
			get
			{
				return gamePadOld[3].IsConnected;
			}
		}

		// our actions and states during current frame
		protected Dictionary<Handle, ActionState> m_actionStates = new Dictionary<Handle, ActionState>();

		// binding actions to inputs
		protected Dictionary<Handle, Keys> m_actionKeyMap = new Dictionary<Handle, Keys>();
		protected Dictionary<Handle, MouseButton> m_actionMouseMap = new Dictionary<Handle, MouseButton>();
		/// <summary>
		/// One binding map per gamepad, indexed 0–3 to match PlayerIndex One to Four; each map is
		/// created in the constructor.
		/// </summary>
		protected Dictionary<Handle, GamePadButton>[] m_actionGamePadMap = new Dictionary<Handle, GamePadButton>[4];
		protected List<Handle> m_boundActions = new List<Handle>();

		// our mouse and gamepad coords and deltas
		protected Vector2 pointerPos = Vector2.Zero;
		protected Vector2 pointerDelta = Vector2.Zero;
		/// <summary>
		/// Scales raw pixel or stick deltas into PointerDelta: a 10-pixel move gives 0.7.
		/// </summary>
		protected float sensitivity = 0.07f;
		protected float moveX;
		protected float moveY;
		protected float zoom;
		protected bool centerMouse = false;
		protected bool useGamepad = false;
		protected bool useWindowsCursor = false;
		// mouse and gamepad copies from old frame last tick
		private MouseState mouseOld;
		private KeyboardState keyboardOld;
		private GamePadState[] gamePadOld = new GamePadState[4];
		// mouse and gamepad during current frame
		private GamePadState[] gamePad = new GamePadState[4];
		/// <summary>
		/// The contructor. Initializes variables.
		/// </summary>
		public InputManager()
		{
			// PointerPosition is still (0,0) here, so this moves the cursor to the top-left
			// corner.
			Mouse.SetPosition((int)PointerPosition.X, (int)PointerPosition.Y);

			// Baseline snapshots, so the first Update does not report edges against default
			// states.
			mouseOld = Mouse.GetState();
			keyboardOld = Keyboard.GetState();

			gamePadOld[(int)PlayerIndex.One] = GamePad.GetState(PlayerIndex.One);
			gamePadOld[(int)PlayerIndex.Two] = GamePad.GetState(PlayerIndex.Two);
			gamePadOld[(int)PlayerIndex.Three] = GamePad.GetState(PlayerIndex.Three);
			gamePadOld[(int)PlayerIndex.Four] = GamePad.GetState(PlayerIndex.Four);

			for (int i = 0; i < 4; ++i)
			    m_actionGamePadMap[i] = new Dictionary<Handle, GamePadButton>();
		}

		/// <summary>
		/// Binds an action with a keyboard keys.
		/// </summary>
		/// <param name="action">The handle of the action/name to be binded with the key</param>
		/// <param name="key">The Key</param>
		public void BindAction(Handle action, Keys key)
		{
			// An action holds at most one key, one mouse button and one button per gamepad;
			// rebinding replaces the previous one. m_boundActions keeps each action once, in order
			// of first binding.
			m_actionKeyMap[action] = key;

			if (!m_boundActions.Contains(action))
			    m_boundActions.Add(action);
		}
		/// <summary>
		/// Binds an action with the mouse button.
		/// </summary>
		/// <param name="action">The handle of the action/name to be binded with the mouse button</param>
		/// <param name="mouseBtn">Which mouse button</param>
		public void BindAction(Handle action, MouseButton mouseBtn)
		{
			m_actionMouseMap[action] = mouseBtn;

			if (!m_boundActions.Contains(action))
			    m_boundActions.Add(action);
		}
		/// <summary>
		/// Binds an action with an Xbox gamepad key.
		/// </summary>
		/// <param name="action">The handle of the action/name to be binded with the Xbox gamepad key</param>
		/// <param name="gamePadBtn">Which Xbox gamepad button</param>
		/// <param name="index">Which gamepad to bind to.</param>
		public void BindAction(Handle action, GamePadButton gamePadBtn, int index)
		{
			// Only indices 0 to 3 are valid, one for each gamepad slot.
			if (index < 0 || index > 3)
			    throw new ArgumentException("GamePad index must be between 0 and 3, inclusively");

			m_actionGamePadMap[index][action] = gamePadBtn;

			if (!m_boundActions.Contains(action))
			    m_boundActions.Add(action);
		}

		/// <summary>
		/// Unbinds an action. The action won't be tracked anymore
		/// but will be matter of concern to GetActionState function otherwise.
		/// </summary>
		/// <param name="action"></param>
		public void UnbindAction(Handle action)
		{
			// Removing an absent key does nothing, so unbinding an unknown action is harmless. Its
			// stored state is dropped too, so GetActionState returns None afterwards.
			m_actionKeyMap.Remove(action);
			m_actionMouseMap.Remove(action);
			for (int i = 0; i < 4; ++i)
				m_actionGamePadMap[i].Remove(action);
			m_boundActions.Remove(action);
			m_actionStates.Remove(action);
		}
		/// <summary>
		/// Gets the binded/bound action state.
		/// </summary>
		/// <param name="action">The action's handle/name to get the state of</param>
		/// <returns>Action state of the action being in the 3 possible</returns>
		public ActionState GetActionState(Handle action)
		{
			// Unbound actions, and actions before the first Update, report None.
			ActionState state = ActionState.None;
			if (m_actionStates.ContainsKey(action))
			   state = m_actionStates[action];

			return state;
		}
		/// <summary>
		/// Updates the various variables.
		/// </summary>
		/// <param name="elapsedTime">Elapsed time in milliseconds</param>
		public void Update(float elapsedTime)
		{
			// read the current mouse state
			MouseState msCurr = Mouse.GetState();
			// Integer division on the display mode size: 1280×720 gives (640,360).
			Vector2 screenCenter = new Vector2(Root.Instance.Renderer.Options.DisplayMode.Width / 2,
			Root.Instance.Renderer.Options.DisplayMode.Height / 2);
			// Recentring happens after msCurr was read, so this frame's offset from the centre is
			// still measured.
			if (CenterMouse)
			    Mouse.SetPosition((int)screenCenter.X, (int)screenCenter.Y);

			// copy gamepad states
			gamePad[(int)PlayerIndex.One] = GamePad.GetState(PlayerIndex.One);
			gamePad[(int)PlayerIndex.Two] = GamePad.GetState(PlayerIndex.Two);
			gamePad[(int)PlayerIndex.Three] = GamePad.GetState(PlayerIndex.Three);
			gamePad[(int)PlayerIndex.Four] = GamePad.GetState(PlayerIndex.Four);

			// copy keyboards
			KeyboardState keyState = Keyboard.GetState();
			// if the first player's Xbox gamepad is connected, and we've enabled it,
			// do the following
			if (gamePad[(int)PlayerIndex.One].IsConnected && UseGamepad)
			{
				// update the pointer's position from right gamepad's right stick
				pointerPos.X += gamePad[(int)PlayerIndex.One].ThumbSticks.Right.X * 20f * elapsedTime;
				// The stick moves the pointer by value × 20 × elapsedTime: stick X 0.5 with
				// elapsedTime 16 moves it 160. Y is subtracted because stick up is positive while
				// screen Y grows downward. The position is not clamped.
				pointerPos.Y -= gamePad[(int)PlayerIndex.One].ThumbSticks.Right.Y * 20f * elapsedTime;
				// update pointer's delta from right gamepad's right stick
				pointerDelta = (gamePad[(int)PlayerIndex.One].ThumbSticks.Right * Sensitivity);
			}
			// otherwise, use the mouse
			else
			{
				// update the pointer's position from the mouse's position
				pointerPos = new Vector2(msCurr.X, msCurr.Y);
				// update the pointer's delta from the old frame's mouse position and current frame's
				// mouse position. This is the mouse's movement.
				if (CenterMouse)
				pointerDelta = new Vector2(screenCenter.X - msCurr.X, screenCenter.Y - msCurr.Y) * Sensitivity;
				else
				    pointerDelta = new Vector2(mouseOld.X - msCurr.X, mouseOld.Y - msCurr.Y) * Sensitivity;
				// The delta is old minus new, so after flipping X, positive X means moved right
				// and positive Y means moved up: a move from (100,100) to (110,90) gives
				// (0.7,0.7). The gamepad branch follows the same sign convention.
				pointerDelta.X *= -1f;
			}
			// reset moveX and moveY
			moveX = 0f;
			// The gamepad sets each axis to -1, 0 or 1 by sign alone, with no dead zone here. The
			// keys are checked afterwards and override the stick on each axis; W wins over S and A
			// wins over D.
			moveY = 0f;
			// if one wants to use the Xbox gamepad, i.e., if the first player's gamepad is connected...
			if (UseGamepad)
			{
				// if the first player's gamepad is connected, and left stick's X is negative, then move to the left
				if (gamePad[(int)PlayerIndex.One].IsConnected && (gamePad[(int)PlayerIndex.One].ThumbSticks.Left.X < 0f))
					moveX = -1f;
					// else-if the first player's gamepad is connected, and left stick's X is positive, then move to the right
				else if (gamePad[(int)PlayerIndex.One].IsConnected && (gamePad[(int)PlayerIndex.One].ThumbSticks.Left.X > 0f))
					moveX = 1f;
				if (gamePad[(int)PlayerIndex.One].IsConnected && (gamePad[(int)PlayerIndex.One].ThumbSticks.Left.Y < 0f))
					moveY = -1f;
				else if (gamePad[(int)PlayerIndex.One].IsConnected && (gamePad[(int)PlayerIndex.One].ThumbSticks.Left.Y > 0f))
					moveY = 1f;
			}
			// regardless, if gamepad or mouse/keyboard is used for movement,
			// check if W, A, S, D are pressed... and set movement accordingly
			if (keyState.IsKeyDown(Keys.W))
				moveY = 1f;
			else if (keyState.IsKeyDown(Keys.S))
				moveY = -1f;
			if (keyState.IsKeyDown(Keys.A))
				moveX = -1f;
			else if (keyState.IsKeyDown(Keys.D))
				moveX = 1f;
			// reset zoom variable
			zoom = 0f;
			// zoom in with the gamepad's right trigger or by scrolling the wheel up
			if ((UseGamepad && gamePad[(int)PlayerIndex.One].IsConnected && gamePad[(int)PlayerIndex.One].Triggers.Right > 0f) || msCurr.ScrollWheelValue > mouseOld.ScrollWheelValue)
				zoom = 1f;
				// zoom out with the gamepad's left trigger or by scrolling the wheel down
			else if ((UseGamepad && gamePad[(int)PlayerIndex.One].IsConnected && gamePad[(int)PlayerIndex.One].Triggers.Left > 0f) || msCurr.ScrollWheelValue < mouseOld.ScrollWheelValue)
				zoom = -1f;
			// scrolling the wheel triples the zoom
			if (msCurr.ScrollWheelValue != mouseOld.ScrollWheelValue)
				zoom = zoom * 3f;
			// checking pressed action keys
			foreach (Handle action in m_boundActions)
			{
				// Sources are checked in order: keyboard, mouse, then gamepads 0–3. An active
				// source overwrites earlier results, while an idle one leaves them, so a gamepad
				// Tap replaces a keyboard Hold. Tap is reported on the update where an input is
				// released after being down on the previous one.
				ActionState actionState = ActionState.None;

				if (m_actionKeyMap.ContainsKey(action))
				{
					Keys key = m_actionKeyMap[action];

					if (keyState.IsKeyDown(key))
					    actionState = ActionState.Hold;
					else if (keyState.IsKeyUp(key) && keyboardOld.IsKeyDown(key))
					    actionState = ActionState.Tap;
				}
				if (m_actionMouseMap.ContainsKey(action))
				{
					MouseButton mouseBtn = m_actionMouseMap[action];

					ButtonState btnState = GetMouseButtonState(msCurr, mouseBtn);
					// For the motion pseudo-buttons both calls read the same current pointerDelta,
					// so they yield Hold or None, never Tap.
					ButtonState oldState = GetMouseButtonState(mouseOld, mouseBtn);

					if (btnState == ButtonState.Pressed)
					    actionState = ActionState.Hold;
					else if (btnState == ButtonState.Released && oldState == ButtonState.Pressed)
					    actionState = ActionState.Tap;
				}

				for (int i = 0; i < 4; ++i)
				{
					// Gamepad bindings count only while UseGamepad is set and that pad is
					// connected.
					if (UseGamepad && gamePad[i].IsConnected && m_actionGamePadMap[i].ContainsKey(action))
					{
						GamePadButton gamePadBtn = m_actionGamePadMap[i][action];

						ButtonState btnState = GetGamePadButtonState(gamePad[i], gamePadBtn);
						ButtonState oldState = GetGamePadButtonState(gamePadOld[i], gamePadBtn);

						if (btnState == ButtonState.Pressed)
							actionState = ActionState.Hold;
						else if (btnState == ButtonState.Released && oldState == ButtonState.Pressed)
							actionState = ActionState.Tap;
					}
				}

				m_actionStates[action] = actionState;
			}
			// Must follow the action loop; copying earlier would make the old and new states equal
			// and erase every Tap.
			for (int i = 0; i < 4; ++i) 
				gamePadOld[i] = gamePad[i];
			mouseOld = msCurr;
			keyboardOld = keyState;
		}
		/// <summary>
		/// Sets the mouse position.
		/// </summary>
		/// <param name="x">The x position on screen</param>
		/// <param name="y">The y position on screen</param>
		public void SetMousePosition(int x, int y)// set mouse position on screen arguments: x, y
		{
			Mouse.SetPosition(x, y);
		}
		/// <summary>
		///  A internal function. Gets the button state of a mouse button.
		/// </summary>
		/// <param name="mouse">The Mouse state report on mouse</param>
		/// <param name="button">Which button</param>
		/// <returns>ButtonState</returns>
		protected ButtonState GetMouseButtonState(MouseState mouse, MouseButton button)
		{
			// Stays Released for any value not matched below.
			ButtonState state = ButtonState.Released;

			switch (button)
			{
				case MouseButton.Left:
					state = mouse.LeftButton;
					break;
				case MouseButton.Middle:
					state = mouse.MiddleButton;
					break;
				case MouseButton.Right:
					state = mouse.RightButton;
					break;
				case MouseButton.Button1:
					state = mouse.XButton1;
					break;
				case MouseButton.Button2:
					state = mouse.XButton2;
					break;
				case MouseButton.MouseUp:
					// Motion pseudo-buttons follow the sign of this frame's pointerDelta, using
					// the convention set in Update, where positive Y means upward movement.
					state = (pointerDelta.Y > 0f) ? ButtonState.Pressed : ButtonState.Released;
					break;
				case MouseButton.MouseDown:
					state = (pointerDelta.Y < 0f) ? ButtonState.Pressed : ButtonState.Released;
					break;
				case MouseButton.MouseLeft:
					state = (pointerDelta.X < 0f) ? ButtonState.Pressed : ButtonState.Released;
					break;
				case MouseButton.MouseRight:
					state = (pointerDelta.X > 0f) ? ButtonState.Pressed : ButtonState.Released;
					break;
			}
			return state;
		}
		/// <summary>
		/// An internal function. Gets the button state of a Xbox gamepad key.
		/// </summary>
		/// <param name="gamePad">the gamepad to check for</param>
		/// <param name="button">Xbox gamepad button</param>
		/// <returns>ButtonState</returns>
		protected ButtonState GetGamePadButtonState(GamePadState gamePad, GamePadButton button)
		{
			ButtonState state = ButtonState.Released;

			switch (button)
			{
				case GamePadButton.Up:
					state = gamePad.DPad.Up;
					break;
				case GamePadButton.Down:
					state = gamePad.DPad.Down;
					break;
				case GamePadButton.Left:
					state = gamePad.DPad.Left;
					break;
				case GamePadButton.Right:
					state = gamePad.DPad.Right;
					break;
				case GamePadButton.Back:
					state = gamePad.Buttons.Back;
					break;
				case GamePadButton.Start:
					state = gamePad.Buttons.Start;
					break;
				case GamePadButton.X:
					state = gamePad.Buttons.X;
					break;
				case GamePadButton.Y:
					state = gamePad.Buttons.Y;
					break;
				case GamePadButton.A:
					state = gamePad.Buttons.A;
					break;
				case GamePadButton.B:
					state = gamePad.Buttons.B;
					break;
				case GamePadButton.LeftShoulder:
					state = gamePad.Buttons.LeftShoulder;
					break;
				case GamePadButton.RightShoulder:
					state = gamePad.Buttons.RightShoulder;
					break;
				case GamePadButton.LeftStick:
					state = gamePad.Buttons.LeftStick;
					break;
				case GamePadButton.RightStick:
					state = gamePad.Buttons.RightStick;
					break;
				case GamePadButton.BigButton:
					state = gamePad.Buttons.BigButton;
					break;
				case GamePadButton.LeftTrigger:
					// Triggers and stick directions count as pressed at any non-zero value; this
					// method applies no threshold.
					state = gamePad.Triggers.Left > 0f ? ButtonState.Pressed : ButtonState.Released;
					break;
				case GamePadButton.RightTrigger:
					state = gamePad.Triggers.Right > 0f ? ButtonState.Pressed : ButtonState.Released;
					break;
				case GamePadButton.LeftStickUp:
					state = gamePad.ThumbSticks.Left.Y > 0f ? ButtonState.Pressed : ButtonState.Released;
					break;
				case GamePadButton.LeftStickDown:
					state = gamePad.ThumbSticks.Left.Y < 0f ? ButtonState.Pressed : ButtonState.Released;
					break;
				case GamePadButton.LeftStickLeft:
					state = gamePad.ThumbSticks.Left.X < 0f ? ButtonState.Pressed : ButtonState.Released;
					break;
				case GamePadButton.LeftStickRight:
					state = gamePad.ThumbSticks.Left.X > 0f ? ButtonState.Pressed : ButtonState.Released;
					break;
				case GamePadButton.RightStickUp:
					state = gamePad.ThumbSticks.Right.Y > 0f ? ButtonState.Pressed : ButtonState.Released;
					break;
				case GamePadButton.RightStickDown:
					state = gamePad.ThumbSticks.Right.Y < 0f ? ButtonState.Pressed : ButtonState.Released;
					break;
				case GamePadButton.RightStickLeft:
					state = gamePad.ThumbSticks.Right.X < 0f ? ButtonState.Pressed : ButtonState.Released;
					break;
				case GamePadButton.RightStickRight:
					state = gamePad.ThumbSticks.Right.X > 0f ? ButtonState.Pressed : ButtonState.Released;
					break;
			}
			return state;
		}
	}
}
