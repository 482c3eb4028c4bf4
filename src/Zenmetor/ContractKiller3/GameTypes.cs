/*
 * Game-level enums and small contracts shared across gameplay. They cover music mood, error dialog
 * button sets, HUD modes, achievement storage and reporting, ammo supply, armor, camera data, node
 * placement and loading screens. Several of the interfaces only expose a single behaviour object
 * of a unit.
 */
using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public enum EmotionMusicState
	{
		None = 0,
		Peace = 1,
		War = 2,
	}

	/// <summary>
	/// Each value names the set of buttons an error dialog offers. RetryOrClose is 0, so it is also
	/// the default.
	/// </summary>
	public enum ErrorDialogType
	{
		RetryOrClose = 0,
		Retry = 1,
		Restart = 2,
		Update = 3,
		Close = 4,
		NoButtons = 5,
		InvalidPrices = 6,
	}

	public enum HUDState
	{
		Normal = 0,
		Zoomed = 1,
		FragGrenadeThrowing = 2,
		EMPGrenadeThrowing = 3,
		StickyGrenadeThrowing = 4,
		KnifeThrowing = 5,
		LawRocketShooting = 6,
		FinalSequence = 7,
		PlantingBomb = 8,
		PreFinalSecuenceDefault = 9,
		PreFinalSecuenceScope = 10,
	}

	public interface IAchievementsModel
	{
		/// <summary>
		/// Achievement data is stored as a string for each achievement type, and GetProgress reads
		/// it back per type.
		/// </summary>
		void Store(Zenmetor.ContractKiller3.Model.AchievementRef.Type type, string data);
		Zenmetor.ContractKiller3.Game.Server.AchievementProgress GetProgress(Zenmetor.ContractKiller3.Model.AchievementRef.Type type);
		void Reset();
	}

	public interface IAchievementsSender
	{
		void Authenticate(Action onSuccess, Action onFail);
		bool IsAuthenticated { get; }
		void ReportProgress(Zenmetor.ContractKiller3.Model.AchievementRef achievementRef, float percentage);
		void Reset();
		void Show();
	}

	public interface IActorInRoom
	{
		RoomBehaviour roomBehaviour { get; }
	}

	public interface IActorPlaceable
	{
		INodePlacingBehaviour placingBehaviour { get; }
	}

	public interface IActorTraveler
	{
		ITravelingBehaviour travelingBehaviour { get; }
	}

	public interface IActorWithName
	{
		string NameLid { get; }
	}

	public interface IAmmoProvider
	{
		/// <summary>
		/// lowAmmoEvent signals listeners, while AnyAmmoLeft and the two counters report the
		/// remaining supply against capacity.
		/// </summary>
		event Action lowAmmoEvent;
		void DecreaseAmmo(int count);
		void Reload();
		bool AnyAmmoLeft();
		int ammoCurrent { get; }
		int ammoCapacity { get; }
	}

	public interface IArmor
	{
		/// <summary>
		/// Returns a damage description rather than taking a ref, so the caller must use the
		/// returned value.
		/// </summary>
		Zenmetor.Destructible.DamageDescription ModifyDamage(Zenmetor.Destructible.DamageDescription damage);
	}

	public interface ICameraDataProvider
	{
		Vector3 Position { get; }
		Vector3 Look { get; }
		Vector3 Scale { get; }
	}

	public interface ICharacterCovering
	{
		CoveringBehaviour coveringBehaviour { get; }
	}

	public interface ICharacterShooting : Zenmetor.Actor.IActorShooting
	{
		new CharacterShootingBehaviour shootingBehaviour { get; }
	}

	public interface IIdleNodeProcessingInstructions
	{
		Zenmetor.ContractKiller3.AI.Humanoid.IIdleActionDesc[] GetAvailableActions();
	}

	public interface ILevelRef
	{
		int level { get; set; }
	}

	public interface ILoadingScreenStrategy
	{
		void Show(Action onStartLoading);
	}

	public interface INodePlacingBehaviour
	{
		UnitNode CurrentNode { get; }
		UnitNode TargetNode { get; }
		void PlaceOnNode(UnitNode node);
	}
}
