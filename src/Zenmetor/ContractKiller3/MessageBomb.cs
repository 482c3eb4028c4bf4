/*
 * Five bomb-related messages, each with its own subscriber interface and subscriber set, so a
 * listener subscribes to each separately through GameMessenger. Only the planting progress message
 * carries data, a float; the others are parameterless notifications for animation finished,
 * planted, interrupted and started.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class MessageBombAnimationFinished : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnBombAnimationFinished();
		}

		public void Send()
		{
			SendAll((m) =>
			        {
				(m as ISubscriber).OnBombAnimationFinished();
			});
		}
	}

	public class MessageBombPlanted : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnBombPlanted();
		}

		public void Send()
		{
			SendAll((m) =>
			        {
				(m as ISubscriber).OnBombPlanted();
			});
		}
	}

	public class MessageBombPlantingInterrupted : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnBombPlantingInterrupted();
		}

		public void Send()
		{
			SendAll((m) => {
				(m as ISubscriber).OnBombPlantingInterrupted();
			});
		}
	}

	public class MessageBombPlantingProgress : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnBombPlantingProgress(float progress);
		}

		/// <summary>
		/// The float is not clamped or checked; subscribers receive it exactly as passed.
		/// </summary>
		public void Send(float progress)
		{
			SendAll((m) =>
			        {
				(m as ISubscriber).OnBombPlantingProgress(progress);
			});
		}
	}

	public class MessageBombPlantingStarted : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnBombPlantingStarted();
		}

		public void Send()
		{
			SendAll((m) =>
			        {
				(m as ISubscriber).OnBombPlantingStarted();
			});
		}
	}
}
