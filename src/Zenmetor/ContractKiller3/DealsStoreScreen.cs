/*
 * A big-plate store screen that takes all of its behaviour from BigPlatesStoreScreen unchanged.
 */
namespace Zenmetor.ContractKiller3
{
    public class DealsStoreScreen : BigPlatesStoreScreen
    {
        
    }
}
