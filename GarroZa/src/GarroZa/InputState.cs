namespace GarroZa
{
    /// <summary>
    /// Action states as the menus and application states name them.
    /// </summary>
    public static class InputState
    {
        /// <summary>
        /// A one-time press.
        /// </summary>
        public const InputManager.ActionState Pressed = InputManager.ActionState.Tap;

        /// <summary>
        /// A one-time press (the pause toggle: a held key must not flip it every frame).
        /// </summary>
        public const InputManager.ActionState Down = InputManager.ActionState.Tap;
    }
}
