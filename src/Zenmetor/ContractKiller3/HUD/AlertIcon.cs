namespace Zenmetor.ContractKiller3.HUD
{
    /// <summary>
    /// Alert icon above every enemy, who can see the player
    /// </summary>
    public class AlertIcon : UnitPlatePart
    {
    }
}
