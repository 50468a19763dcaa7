/*
 * Registers a mini game with a level file but no gameplay: AddPlayer adds nobody, and on its first
 * update the initial state asks the application to finish the mini game. It then sets the state
 * machine's state to null.
 */
using GarroZa;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BRARATIA
{
    public class InterceptMiniGame : MiniGame
    {
        public override string LevelFile
        {
            get { return "Content/Levels/intercept_minigame.xml"; }
        }

        public override State<MiniGame> GetInitialState()
        {
            return new InterceptMiniGameBegin();
        }

        public override State<MiniGame> GetGlobalState()
        {
            return null;
        }

        /// <summary>
        /// Ignores every argument, so this mini game's Aliens list is never filled.
        /// </summary>
        public override void AddPlayer(int playerNumber, Handle actionHandle, bool AI)
        {
        }
    }

    public class InterceptMiniGameBegin : State<MiniGame>
    {
        public override void Update(MiniGame owner, float elapsedTime)
        {
            ((BRARATIAApplication)Root.Instance.Application).FinishMiniGame();
            owner.FSM.ChangeState(null);
        }
    }
}
