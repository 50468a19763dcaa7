/*
 * Runs the join screen, where each player's action tap toggles that slot. A 90-unit start timer
 * counts down only while at least one player is active and nobody has just tapped. When it reports
 * with players present, a lone player is joined by AI in every other slot and the screen moves on
 * to game selection. Each frame, the aliens of active slots are shown, as is the per-slot UI of
 * inactive slots.
 */
using GarroZa;

namespace BRARATIA
{
    public class PlayerScreenState : State<MainScreen>
    {
        protected const float GAME_START_TIME = 90.0f;
        protected const string PLAYER_JOIN_SOUND = "alien";

        protected Timer m_GameStartTimer;

        public override void Enter(MainScreen owner)
        {
            m_GameStartTimer = new Timer(GAME_START_TIME);
            m_GameStartTimer.Repeating = false;

            owner.PlayerLabelsUI.Visible = true;
            owner.JoinTickerUI.Visible = true;
        }


        public override void Update(MainScreen owner, float elapsedTime)
        {
            InputManager manager = Root.Instance.InputManager;

            if (manager != null)
            {
                // Indexes 0 to 3 are written, so MAX_PLAYERS must be at least four.
                bool[] pressedActions = new bool[MainScreen.MAX_PLAYERS];
                pressedActions[0] = manager.GetActionState(MainScreen.Action1Handle) == InputManager.ActionState.Tap;
                pressedActions[1] = manager.GetActionState(MainScreen.Action2Handle) == InputManager.ActionState.Tap;
                pressedActions[2] = manager.GetActionState(MainScreen.Action3Handle) == InputManager.ActionState.Tap;
                pressedActions[3] = manager.GetActionState(MainScreen.Action4Handle) == InputManager.ActionState.Tap;

                bool anyActivated = pressedActions[0] || pressedActions[1] || pressedActions[2] || pressedActions[3];

                for (int i = 0; i < pressedActions.Length; ++i)
                {
                    if (pressedActions[i])
                    {
                        // A tap toggles the slot, so a second tap leaves it again; the join sound
                        // plays only on joining.
                        owner.PlayerInfo[i].Active = !owner.PlayerInfo[i].Active;
                        if (owner.PlayerInfo[i].Active)
                        {
                            Root.Instance.SoundManager.PlaySound(PLAYER_JOIN_SOUND); 
                        }
                    }
                }

                // Any tap restarts the countdown, giving everyone the full wait after the last
                // change.
                if (anyActivated)
                {
                    m_GameStartTimer.ElapsedTime = 0.0f;
                }
            }

            // PlayerInfo, Aliens and PlayerScreenUI are indexed together, so each must hold at
            // least PlayerInfo.Length entries.
            int numPlayers = 0;

            for (int i = 0; i < owner.PlayerInfo.Length; ++i)
            {
                if (owner.PlayerInfo[i].Active)
                {
                    ++numPlayers; 
                }

                owner.Aliens[i].Visible = owner.PlayerInfo[i].Active;
                owner.PlayerScreenUI[i].Visible = !owner.PlayerInfo[i].Active;
            }

            if (m_GameStartTimer.Update(elapsedTime) && numPlayers > 0)
            {
                // Only a single human player gets AI opponents; with two or more, the empty slots
                // stay inactive.
                if (numPlayers == 1)
                {
                    //Fill in any inactive players with AIs
                    for (int i = 0; i < owner.PlayerInfo.Length; ++i)
                    {
                        if (!owner.PlayerInfo[i].Active)
                        {
                            owner.PlayerInfo[i].Active = true;
                            owner.PlayerInfo[i].AI = true;
                            owner.Aliens[i].Visible = true;
                            owner.PlayerScreenUI[i].Visible = !owner.PlayerInfo[i].Active;
                        }
                    }
                }

                owner.FSM.ChangeState(new GameSelectScreenState()); 
            }

            // With nobody active the timer is held at zero, so the caption stays at its full
            // value, 90 / 10 + 1 = 10.
            if (numPlayers == 0)
            {
                m_GameStartTimer.ElapsedTime = 0.0f;
            }

            owner.JoinTickerUI.UIElements[0].Caption = ((int)(m_GameStartTimer.TimerLength - m_GameStartTimer.ElapsedTime) / 10 + 1).ToString();
            
        }

        public override void Exit(MainScreen owner)
        {
            for (int i = 0; i < owner.PlayerInfo.Length; ++i)
            {
                owner.PlayerScreenUI[i].Visible = false; 
            }

            owner.PlayerLabelsUI.Visible = false;
            owner.JoinTickerUI.Visible = false;
        }

    }
}
