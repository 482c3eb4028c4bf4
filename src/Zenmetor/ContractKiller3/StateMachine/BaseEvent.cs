namespace Zenmetor.ContractKiller3.StateMachine
{
	//
	// To use a event type as a message, just create:
	//
	// class ButtonPressedEvent : BaseEvent<ButtonPressedEvent> { ... }
	//
	// and pass an instance to a state.
	//
	public class BaseEvent<T> where T : class, new()
	{
		/// <summary>
		/// One shared instance per event type, created on first access.
		/// </summary>
		static T _instance;

		public static T Instance 
		{ 
			get
			{ 
				if ( _instance == null ) 
				{ 
					_instance = new T(); 
				}
				return _instance; 
			}
		}
	}
}
