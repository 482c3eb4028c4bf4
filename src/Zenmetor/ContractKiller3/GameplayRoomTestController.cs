/*
 * Reports an assertion failure as soon as its Start runs.
 */
namespace Zenmetor.ContractKiller3
{
    using UnityEngine;

    public class GameplayRoomTestController : MonoBehaviour
    {
        private void Start()
        {
            Assertion.Fail("GameplayRoomTestController in release build", new object[0]);
        }
    }
}
