/*
 * Lists the idle actions a node offers: one empty action, then simple actions numbered 1 to 4, in
 * that order.
 */
using Zenmetor.ContractKiller3.AI.Humanoid;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class DefaultIdleNodeProcessingInstructions : IIdleNodeProcessingInstructions
    {
        public IIdleActionDesc[] GetAvailableActions()
        {
            // A new array is built on each call, so callers may change it without affecting other
            // callers.
            return new IIdleActionDesc[]
               {
                   new EmptyIdleActionDesc(),
                   new SimpleIdleActionDesc(1),
                   new SimpleIdleActionDesc(2),
                   new SimpleIdleActionDesc(3),
                   new SimpleIdleActionDesc(4)
               };
        }
    }
}
