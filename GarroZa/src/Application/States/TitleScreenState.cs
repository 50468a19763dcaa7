namespace GarroZa
{
    /// <summary>
    /// Title screen state.  
    /// </summary>
    public class TitleScreenState : State<Application>
    {
        /// <summary>
        /// Moves straight to gameplay on its first update, without waiting for input.
        /// </summary>
        public override void Update(Application owner, float elapsedTime)
        {
            // Stub this to be nothing.  Instead just push us into the gameplay state.
            owner.FSM.ChangeState(owner.GetGameplayState());
        }
    }
}
