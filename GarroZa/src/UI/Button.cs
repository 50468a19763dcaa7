using System;
using System.Collections.Generic;

namespace GarroZa
{
    /// <summary>
    /// A UI element that can be selected in a Menu and clicked.
    /// </summary>
    public class Button : UIElement
    {
        /// <summary>
        /// No behaviour of its own; in a Menu, any type that is not a Label can be selected.
        /// </summary>
        public Button() : base()
        {
        }
    }
}
