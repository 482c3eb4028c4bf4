using UnityEngine;
using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3
{
	/// <summary> Бомба </summary>
	public class Bomb : MonoBehaviour, Message.ISubscriber, MessageTouch.ISubscriber
	{
		/// <summary> Бомба активирована </summary>
		public bool Activated;

		/// <summary> Бомба может быть активирована по нажатию </summary>
		public bool CanBeActivated;

		/// <summary> Маска объекта бомбы </summary>
		private static int BOMB_MARK_MASK = 1 << UnityEngine.LayerMask.NameToLayer( "Bomb" );

		/// <summary> Информация о рейкасте </summary>
		private RaycastHit _hitInfo;

		/// <summary> Вызывается при рождении </summary>
		private void Awake()
		{
			// Subscribing happens before the object is deactivated, so clicks still reach OnTouch
			// while the bomb is hidden. The CanBeActivated check is what keeps them from acting.
			GameMessenger.Get<MessageTouch>().Subscribe( this );
			gameObject.SetActive( false );
		}

		/// <summary> Вызывается при смерти </summary>
		private void OnDestroy()
		{ 
			GameMessenger.Get<MessageTouch>().Unsubscribe( this );
		}

		/// <summary> Вызывается при касании </summary>
		/// <param name="inputType"> Тип ввода </param>
		/// <param name="screenPos"> Экранная позиция </param>
		public void OnTouch( MessageTouch.Type inputType, Vector2 screenPos )
		{
			if( inputType != MessageTouch.Type.Clicked )
			{
				return;
			} 
			// Only a click on a bomb that is allowed and not yet planted counts. This method never
			// sets Activated itself, so every matching click sends another
			// MessageBombPlantingStarted until something else sets it.
			if( !CanBeActivated || Activated )
			{
				return;
			}

			Ray touchRay = Camera.main.ScreenPointToRay ( new Vector3 ( screenPos.x, screenPos.y, 0 ) );
			// The mask limits the ray to the "Bomb" layer. The collider check then picks this bomb
			// only, because every bomb is subscribed and each one receives the same click.
			bool hitWithAnything = Physics.Raycast( touchRay, out _hitInfo, Mathf.Infinity, BOMB_MARK_MASK );
			if( hitWithAnything && _hitInfo.collider == collider )
			{
				GameMessenger.Get<MessageBombPlantingStarted>().Send();
			}
		}
	}
}
