/*
 * Walks the player through the PVP attack button. OnStart disables tutorial colliders, shows and
 * highlights the Attack element with focus and an arrow, and registers OnAttack as the matchup
 * screen's one-time attack handler. The step completes once that handler fires, and OnFinish sends
 * analytics and restores the collider state saved at start.
 */
namespace Zenmetor.ContractKiller3
{
    public class TutorialStep_PVP_WaitForAttack : TutorialStep
    {
        object _storedCollidersState;
        bool _attackPressed;

        protected override void OnStart()
        {
            // Saved here so OnFinish can put the colliders back.
            _storedCollidersState = TutorialColliders.Disable();

            _attackPressed = false;

            ShowAndUnlock(TutorialElements.ItemType.Attack);

            hud.Focus.FocusOn(TutorialElements.ItemType.Attack);
            hud.Arrow.PointAt(hud.Elements.GetFirst(TutorialElements.ItemType.Attack), UIWidget.Pivot.TopLeft);

            PVPMatchupScreen matchup = (PVPMatchupScreen)UnityEngine.Object.FindObjectOfType(typeof(PVPMatchupScreen));
            matchup.OneTimeAttackHandler += OnAttack;
        }

        protected override void OnFinish()
        {
            Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TUI_PVP_ATTACK);
            TutorialColliders.Restore(_storedCollidersState);
        }

        protected override bool IsComplete()
        {
            return _attackPressed;
        }

        void OnAttack()
        {
            _attackPressed = true;

            hud.Arrow.Hide();
            hud.Message.Hide();
        }
    }
}
