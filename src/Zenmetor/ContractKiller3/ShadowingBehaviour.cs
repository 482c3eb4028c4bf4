/*
 * On each unit activation, moves the game object of every renderer under the actor onto the layer
 * named Enemy; Init and Cleanup only forward to the base class.
 */
using Zenmetor.Actor;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class ShadowingBehaviour : Actor.Actor.Behaviour
	{
		public ShadowingBehaviour()
		{
		}

        public override void Init(Zenmetor.Actor.Actor actor)
        {
            base.Init(actor);
        }

        public override void Cleanup()
        {
            base.Cleanup();
        }

        public override void OnUnitActivate()
        {
            base.OnUnitActivate();

            int enemyLayer = LayerMask.NameToLayer("Enemy");
            // Called without arguments, GetComponentsInChildren leaves out renderers on inactive
            // objects.
            Renderer[] renderers = actor.gameObject.GetComponentsInChildren<Renderer>();
            for(int i=0; i<renderers.Length; i++)
            {
                renderers[i].gameObject.layer = enemyLayer;
            }
        }

    }
}
