using System;
using System.Collections.Generic;

namespace GarroZa
{
    /// <summary>
    /// A UI element that only shows its texture and caption. A Menu never selects a Label.
    /// </summary>
    public class Label : UIElement
    {
        /// <summary>
        /// Menu.AddChild and item stepping skip Labels; SetSelection still accepts one.
        /// </summary>
        public Label() : base()
        {
        }
    }
}
