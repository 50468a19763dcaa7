/*
 * Implements a button that cycles through its child elements as choices and shows only the
 * selected one. Adding the first child selects index 0, and clearing resets the index to -1, which
 * turns off all cycling. Clicks, right clicks, optional linked next and previous buttons, and
 * Right/Left input taps all lead to NextChoice and PreviousChoice, which wrap around at both ends
 * and play the scroll sound. Each Update shows and enables the selected choice with the button's
 * effect, and hides and disables every other choice.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GarroZa
{
    public class ChangerButton : Button
    {
        public List<UIElement> Choices
        {
            get { return m_children; }
        }

        public int SelectedIndex
        {
            get { return m_selectedIndex; }
        }

        public UIElement SelectedChoice
        {
            get
            {
                if (m_selectedIndex >= 0 && m_selectedIndex < m_children.Count)
                {
                    return m_children[m_selectedIndex];
                }
                return null;
            }
        }

        /// <summary>
        /// Detaches NextButtonClicked from the old button before attaching it to the new one, so a
        /// replaced button no longer advances this changer and the handler is never attached twice.
        /// </summary>
        public Button NextButton
        {
            get
            {
                return m_nextBtn;
            }
            set
            {
                if (m_nextBtn != null)
                {
                    m_nextBtn.Click -= NextButtonClicked;
                }
                m_nextBtn = value;
                if (m_nextBtn != null)
                {
                    m_nextBtn.Click += NextButtonClicked;
                }
            }
        }

        /// <summary>
        /// Uses the same detach-then-attach pattern as NextButton, but wired to PreviousChoice.
        /// </summary>
        public Button PreviousButton
        {
            get
            {
                return m_prevBtn;
            }
            set
            {
                if (m_prevBtn != null)
                {
                    m_prevBtn.Click -= PrevButtonClicked;
                }
                m_prevBtn = value;
                if (m_prevBtn != null)
                {
                    m_prevBtn.Click += PrevButtonClicked;
                }
            }
        }

        /// <summary>
        /// -1 means there are no choices; any other value is an index into m_children.
        /// </summary>
        protected int m_selectedIndex = -1;
        protected Button m_nextBtn;
        protected Button m_prevBtn;

        protected Handle m_confirmHandle = Handle.GetHandle("Confirm");
        protected Handle m_leftHandle = Handle.GetHandle("Left");
        protected Handle m_rightHandle = Handle.GetHandle("Right");
        protected Handle m_upHandle = Handle.GetHandle("Up");
        protected Handle m_downHandle = Handle.GetHandle("Down");

        /// <summary>
        /// A left click advances and a right click steps back, so the button itself can cycle in
        /// both directions.
        /// </summary>
        public ChangerButton() : base()
        {
            Click += NextButtonClicked;
            RightClick += PrevButtonClicked;
        }

        void PrevButtonClicked(object o, EventArgs e)
        {
            PreviousChoice();
        }

        void NextButtonClicked(object o, EventArgs e)
        {
            NextChoice();
        }

        /// <summary>
        /// Only the first child added sets the selection; later children leave the current choice
        /// unchanged.
        /// </summary>
        public override void AddChild(UIElement child)
        {
            base.AddChild(child);
            if (m_selectedIndex == -1 && m_children.Count > 0)
            {
                m_selectedIndex = 0;
            }
        }

        public void AddChoice(Label choice)
        {
            AddChild(choice);
        }

        public override void ClearChildren()
        {
            base.ClearChildren();
            m_selectedIndex = -1;
        }

        public void ClearChoices()
        {
            ClearChildren();
        }

        /// <summary>
        /// Wraps past the end: with three choices, index 2 becomes (2 + 1) % 3 = 0. The scroll
        /// sound plays only when a selection exists.
        /// </summary>
        public void NextChoice()
        {
            if (m_selectedIndex != -1)
            {
                m_selectedIndex = (m_selectedIndex + 1) % m_children.Count;

                if (ScrollSound != null && ScrollSound != "")
                {
                    Root.Instance.SoundManager.PlaySound(ScrollSound);
                }
            }
        }

        public void PreviousChoice()
        {
            if (m_selectedIndex != -1)
            {
                // Wraps from the start to the last choice: with three choices, index 0 goes to -1
                // and is then reset to 2.
                m_selectedIndex--;
                if (m_selectedIndex < 0)
                {
                    m_selectedIndex = m_children.Count - 1;
                }
                if (ScrollSound != null && ScrollSound != "")
                {
                    Root.Instance.SoundManager.PlaySound(ScrollSound);
                }
            }
        }

        public void SetSelection(string name)
        {
            UIElement elem = GetChild(name);
            SetSelection(elem);
        }

        /// <summary>
        /// Compares by reference. If the element is not a child, the selection stays as it was; if
        /// it appears more than once, the last match wins.
        /// </summary>
        public void SetSelection(UIElement elem)
        {
            for (int i = 0; i < Children.Count; ++i)
            {
                if (Children[i] == elem)
                    m_selectedIndex = i;
            }
        }

        public override void ProcessInput(InputManager input)
        {
            // Right is checked first, so a frame with taps on both Right and Left only advances.
            if (Enabled && Visible)
            {
                if (input.GetActionState(m_rightHandle) == InputManager.ActionState.Tap)
                {
                    NextChoice();
                }
                else if (input.GetActionState(m_leftHandle) == InputManager.ActionState.Tap)
                {
                    PreviousChoice();
                }
            }
        }

        public override void Update(float elapsedTime)
        {
            foreach (var m in Choices)
            {
                if (m == SelectedChoice)
                {
                    m.Effect = Effect;
                    m.Visible = true;
                    m.Enabled = true;
                    // A disabled changer still shows its selected choice at full opacity.
                    if (!Enabled)
                    {
                        m.Alpha = 1.0f;
                    }
                }
                else
                {
                    m.Effect = null;
                    m.Visible = false;
                    m.Enabled = false;
                }
            }

            base.Update(elapsedTime);
        }

        public override RenderEntry Render(float elapsedTime)
        {
            return null;
        }
    }
}
