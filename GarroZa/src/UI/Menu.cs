/*
 * Implements a menu whose children are its items, with one selected item that is enabled and
 * carries the menu's effect. Label children act as entries that cannot be selected: AddChild
 * selects the first non-Label child, and NextItem and PreviousItem step past Labels and wrap
 * around. Up/Down taps move the selection, and a Confirm tap plays the confirm sound and fires
 * OnClicked on the selected item. Each Update enables only the selected item and clears the effect
 * from the rest.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GarroZa
{
    public class Menu : UIElement
    {
        public int SelectedIndex
        {
            get { return m_selectedIndex; }
        }

        public List<UIElement> MenuItems
        {
            get { return m_children; }
        }

        public UIElement SelectedItem
        {
            get {
                if (m_selectedIndex >= 0 && m_selectedIndex < m_children.Count)
                {
                    return m_children[m_selectedIndex];
                }
                return null;
            }
        }

        protected int m_selectedIndex = -1;

        protected Handle m_confirmHandle = Handle.GetHandle("Confirm");
        protected Handle m_leftHandle = Handle.GetHandle("Left");
        protected Handle m_rightHandle = Handle.GetHandle("Right");
        protected Handle m_upHandle = Handle.GetHandle("Up");
        protected Handle m_downHandle = Handle.GetHandle("Down");

        public Menu() : base()
        {
        }

        /// <summary>
        /// Selects the just-added child when nothing is selected yet and the child is not a Label.
        /// Adding a Label then a Button leaves -1 after the Label and sets index 1 after the
        /// Button.
        /// </summary>
        public override void AddChild(UIElement child)
        {
            base.AddChild(child);
            if (m_selectedIndex == -1 && m_children.Count > 0 && !(child is Label))
            {
                m_selectedIndex = m_children.Count -1;
            }
        }

        public void AddItem(UIElement item)
        {
            AddChild(item);
        }

        public override void ClearChildren()
        {
            base.ClearChildren();
            m_selectedIndex = -1;
        }

        public void ClearItems()
        {
            ClearChildren();
        }

        public void NextItem()
        {
            if (m_selectedIndex != -1)
            {
                // At most Count + 1 steps bound the search, so it ends even if every child is a
                // Label. With items [Label, A, Label, B] and index 1, the loop visits 2 (a Label)
                // and stops at 3.
                for (int i = 0; i <= MenuItems.Count; ++i)
                {
                    m_selectedIndex = (m_selectedIndex + 1) % m_children.Count;
                    if (!(SelectedItem is Label))
                    {
                        break;
                    }
                }

                if (ScrollSound != null && ScrollSound != "")
                {
                    Root.Instance.SoundManager.PlaySound(ScrollSound);
                }
            }
        }

        public void PreviousItem()
        {
            if (m_selectedIndex != -1)
            {
                // Mirrors NextItem in reverse: from index 1 in [Label, A, Label, B], it visits 0,
                // wraps to 3 and stops on B.
                for (int i = 0; i <= MenuItems.Count; ++i)
                {
                    m_selectedIndex--;
                    if (m_selectedIndex < 0)
                    {
                        m_selectedIndex = m_children.Count - 1;
                    }
                    if (!(SelectedItem is Label))
                    {
                        break;
                    }
                }

                // Plays whenever a selection exists, even if wrapping returns to the same item.
                if (ScrollSound != null && ScrollSound != "")
                {
                    Root.Instance.SoundManager.PlaySound(ScrollSound);
                }
            }
        }

        public void Confirm()
        {
            // The confirm sound plays even when no item is selected.
            if (ConfirmSound != null && ConfirmSound != "")
            {
                Root.Instance.SoundManager.PlaySound(ConfirmSound);
            }
            if (SelectedItem != null)
            {
                SelectedItem.OnClicked(null);
            }
        }

        public void SetSelection(string name)
        {
            UIElement elem = GetChild(name);
            SetSelection(elem);
        }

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
            if (Enabled && Visible)
            {
                // Confirm is checked separately from Up/Down, so a frame with both a move and a
                // confirm tap confirms the newly selected item.
                if (input.GetActionState(m_downHandle) == InputManager.ActionState.Tap)
                {
                    NextItem();
                }
                else if (input.GetActionState(m_upHandle) == InputManager.ActionState.Tap)
                {
                    PreviousItem();
                }
                if (input.GetActionState(m_confirmHandle) == InputManager.ActionState.Tap)
                {
                    Confirm();
                }
            }
        }

        public override void Update(float elapsedTime)
        {
            // Item visibility is left untouched here, unlike ChangerButton. Non-selected items get
            // their alpha reset to 1 and are disabled.
            foreach (var m in MenuItems)
            {
                if (m == SelectedItem)
                {
                    m.Effect = Effect;
                    m.Enabled = true;
                }
                else
                {
                    m.Effect = null;
                    m.Alpha = 1;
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
