/*
 * Binds to the first PlayerUnit named by a health message. It reports each PlayerUnit's hit
 * points, truncated to int, to analytics before the normal bar update.
 */
namespace Zenmetor.ContractKiller3.HUD
{
    public class PlayerHealthInfo : UnitHealthInfo
    {
        public override void OnUnitHealthChanged(Actor.DestructibleActor actor)
        {
            if (_actor == null && actor is PlayerUnit)
                Init(actor);

            if (actor is PlayerUnit)
                Analytics.Calculator.SetCurrentPlayerHealth((int)actor.destructible.hp);
            base.OnUnitHealthChanged(actor);
        }
    }
}
