/*
 * Four tutorial message types, each declaring its own ISubscriber interface and a Send that passes
 * SendAll a callback forwarding its arguments. Each callback casts the subscriber to the nested
 * interface, so objects subscribed to a message must implement that message's ISubscriber, as
 * ContextualTutorial does for the HUD started and destroyed messages.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class TutorialHUDStartedMessage : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnTutorialHUDStarted(TutorialHUD thud);
		}

		public void Send(TutorialHUD thud)
		{
			SendAll(m => ((ISubscriber)m).OnTutorialHUDStarted(thud));
		}
	}

	public class TutorialHUDDestroyedMessage : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnTutorialHUDDestroyed();
		}

		public void Send()
		{
			SendAll(m => ((ISubscriber)m).OnTutorialHUDDestroyed());
		}
	}

	public class TutorialBarrelArrowVisibilityMessage : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void TutorialBarrelArrowVisibilityChanged(bool visible);
		}

		public void Send(bool visible)
		{
			SendAll(m => ((ISubscriber)m).TutorialBarrelArrowVisibilityChanged(visible));
		}
	}

	public class TutorialPlayPressedOnBriefingMessage : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void TutorialPlayPressedOnBriefing();
		}

		public void Send()
		{
			SendAll(m => ((ISubscriber)m).TutorialPlayPressedOnBriefing());
		}
	}
}
