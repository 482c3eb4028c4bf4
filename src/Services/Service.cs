/*
 * Base for app services: StartUp and ShutDown set srvState, so overrides that skip base leave it
 * unchanged; the other hooks do nothing by default.
 */
namespace Services
{
	public abstract class Service
	{
		public SrvState srvState;

		virtual public void StartUp()
		{
			srvState = SrvState.Running;
		}
		virtual public void ShutDown()
		{
			srvState = SrvState.Stoped;
		}

		virtual public void Update()
		{
		}

		virtual public void DrawUnityGUI()
		{
		}
		
		virtual public void OnApplicationPause(bool pause)
		{
		}

		public enum SrvState
		{
			Undefined,
			Running,
			Stoped
		}
	}
}
