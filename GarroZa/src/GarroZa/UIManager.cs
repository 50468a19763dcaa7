/*
 * Keeps the registered UI elements and, each frame, passes pointer clicks and hovers to those
 * under the pointer, then lets every visible element process input and update itself. The
 * constructor binds the action handles it and the elements rely on to mouse buttons, arrow keys,
 * Enter and the first gamepad. Element positions are fractions of the backbuffer, which are
 * converted to pixels before the hit test. Elements are added and removed singly, or all at once
 * with ClearAll.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Common;

namespace GarroZa
{
    public class UIManager
    {
        protected List<UIElement> m_UIElements = new List<UIElement>();
        protected List<UIElement> m_UIElementsVisible = new List<UIElement>();

        /// <summary>
        /// These handle names must match the bindings made in the constructor for GetActionState to
        /// report clicks.
        /// </summary>
        protected Handle m_leftClick = Handle.GetHandle("LeftClick");
        protected Handle m_rightClick = Handle.GetHandle("RightClick");

        protected InputManager m_inputManager;

        protected Dictionary<Handle, UIFunc> m_functions = new Dictionary<Handle, UIFunc>();
        public Dictionary<Handle, UIFunc> Functions
        {
            get { return m_functions; }
            set { m_functions = value; }
        }

        /// <summary>
        /// Same parameter shape as a standard .NET event handler.
        /// </summary>
        public delegate void UIFunc(object o, EventArgs e);

        public UIManager(InputManager inputManager)
        {
            m_inputManager = inputManager;
            if (m_inputManager == null)
            {
                throw new InvalidOperationException("InputManager cannot be null.");
            }

            m_inputManager.BindAction(Handle.GetHandle("LeftClick"), InputManager.MouseButton.Left);
            m_inputManager.BindAction(Handle.GetHandle("RightClick"), InputManager.MouseButton.Right);
            m_inputManager.BindAction(Handle.GetHandle("Up"), Keys.Up);
            m_inputManager.BindAction(Handle.GetHandle("Down"), Keys.Down);
            m_inputManager.BindAction(Handle.GetHandle("Left"), Keys.Left);
            m_inputManager.BindAction(Handle.GetHandle("Right"), Keys.Right);
            m_inputManager.BindAction(Handle.GetHandle("Confirm"), Keys.Enter);

            // The same action handles are also bound to gamepad 0, so keyboard and left stick both
            // drive Up, Down, Left, Right and Confirm.
            m_inputManager.BindAction(Handle.GetHandle("Up"), InputManager.GamePadButton.LeftStickUp, 0);
            m_inputManager.BindAction(Handle.GetHandle("Down"), InputManager.GamePadButton.LeftStickDown, 0);
            m_inputManager.BindAction(Handle.GetHandle("Left"), InputManager.GamePadButton.LeftStickLeft, 0);
            m_inputManager.BindAction(Handle.GetHandle("Right"), InputManager.GamePadButton.LeftStickRight, 0);
            m_inputManager.BindAction(Handle.GetHandle("Confirm"), InputManager.GamePadButton.A, 0);
        }

        public void AddUIElement(UIElement element)
        {
            if (element == null)
            {
                throw new ArgumentException("UIElement parameter cannot be null.");
            }

            m_UIElements.Add(element);
        }

        public void RemoveUIElement(UIElement element)
        {
            if (element == null)
            {
                throw new ArgumentException("UIElement parameter cannot be null.");
            }

            m_UIElements.Remove(element);
        }

        public void Update(float elapsedTime)
        {
            if (m_inputManager == null)
            {
                throw new InvalidOperationException("InputManager cannot be null.");
            }

            // The visible list is rebuilt first, so an element shown or hidden during this pass
            // keeps its old status until the next Update.
            m_UIElementsVisible.Clear();
            foreach (UIElement element in m_UIElements)
            {
                if (element.Visible)
                {
                    m_UIElementsVisible.Add(element);
                }
            }

            for (int i = 0; i < m_UIElementsVisible.Count; i++)
            {
                UIElement element = m_UIElementsVisible[i];

                // Disabled elements skip the pointer test but still receive ProcessInput and
                // Update below.
                if (element.Enabled)
                {
                    Vector2 position = element.Position;
                    // Turns the element's fractional position into backbuffer pixels; for example,
                    // (0.5, 0.5) on 800x600 becomes (400, 300).
                    ToRTPosition(element.Position, ref position);

                    // Alignment moves the top-left corner by the element's pixel Size: a centred
                    // 200x50 element at (400, 300) spans (300, 275) to (500, 325).
                    if (element.AlignX == Align.Center)
                    {
                        position.X -= element.Size.X / 2.0f;
                    }
                    else if (element.AlignX == Align.Right)
                    {
                        position.X -= element.Size.X;
                    }
                    if (element.AlignY == Align.Center)
                    {
                        position.Y -= element.Size.Y / 2.0f;
                    }
                    else if (element.AlignY == Align.Bottom)
                    {
                        position.Y -= element.Size.Y;
                    }

                    Vector2 bottomRight = new Vector2(position.X + element.Size.X, position.Y + element.Size.Y);

                    Vector2 pointerPos = m_inputManager.PointerPosition;
                    // Both edges count as inside, so a pointer exactly on the border hits the
                    // element.
                    if (pointerPos.X >= position.X && pointerPos.X <= bottomRight.X
                        && pointerPos.Y >= position.Y && pointerPos.Y <= bottomRight.Y)
                    {
                        // A left tap wins over a right tap, and hover is only reported when
                        // neither button was tapped this frame.
                        if (m_inputManager.GetActionState(m_leftClick) == InputManager.ActionState.Tap)
                        {
                            element.OnClicked(EventArgs.Empty);
                        }
                        else if (m_inputManager.GetActionState(m_rightClick) == InputManager.ActionState.Tap)
                        {
                            element.OnRightClicked(EventArgs.Empty);
                        }
                        else
                        {
                            element.OnHover(EventArgs.Empty);
                        }
                    }
                }

                element.ProcessInput(m_inputManager);
                element.Update(elapsedTime);
            }
        }

        /// <summary>
        /// Only the registered list is cleared; the visible list is emptied at the next Update.
        /// </summary>
        public void ClearAll()
        {
            m_UIElements.Clear();
        }

        /// <summary>
        /// Returns the projected position
        /// </summary>
        public void ToProjectionPosition(Vector2 rtPos, ref Vector2 result)
        {
            // Inverse of ToRTPosition: divides pixel coordinates by the backbuffer size, so (400,
            // 300) on 800x600 becomes (0.5, 0.5).
            result.X = rtPos.X / Root.Instance.Renderer.BackbufferWidth;
            result.Y = rtPos.Y / Root.Instance.Renderer.BackbufferHeight;
        }

        /// <summary>
        /// Results are only as current as the renderer's backbuffer size at the moment of the call.
        /// </summary>
        public void ToRTPosition(Vector2 projPos, ref Vector2 result)
        {
            result.X = projPos.X * Root.Instance.Renderer.BackbufferWidth;
            result.Y = projPos.Y * Root.Instance.Renderer.BackbufferHeight;
        }
    }
}
