using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;

public class MenuTests
{
	[Fact]
	public void ADialogClosesOnItsButtonAndIsGone()
	{
		Game.NewPlayer();
		Game.Start();
		// Counted before the bank's dialog opens, so the check after closing compares with the
		// dialogs already open and not with zero.
		int shown = Object.FindObjectsOfType<ModalDialog>().Length; // a new player is told of the VIP event running now
		Game.Tap("TopBoard/Bank");
		StandardDialog dialog = Object.FindObjectOfType<StandardDialog>();
		// The dialog's content sits one level under its parent, and that parent is placed under
		// GUI/ModalDialogs.
		Assert.Same(GameObject.Find("GUI/ModalDialogs").transform, dialog.Parent.transform.parent);
		Assert.True(Singleton.Instance.AreAnyDialogs());

		Game.Tap("ButtonOk");
		Assert.Null(Object.FindObjectOfType<StandardDialog>());
		Assert.Equal(shown, Object.FindObjectsOfType<ModalDialog>().Length);
		// AreAnyDialogs stays true after the bank's dialog closes only while a dialog counted
		// before it is still open.
		Assert.Equal(shown > 0, Singleton.Instance.AreAnyDialogs());
		Game.StopServices();
	}

	[Fact]
	public void BackLeavesTheWeaponsStoreForTheStoreCategories()
	{
		Game.NewPlayer();
		Game.Start();
		Game.Tap("1. ButtonStore");
		Game.Tap("AssaultRifles");
		Game.Screen<StoreScreen>();
		Game.Tap("TopBoard/Back");
		Game.Screen<StoreCategoriesScreen>();
		// GameObject.Find sees only active objects, so the categories screen must hide the back
		// button.
		Assert.False(GameObject.Find("TopBoard/Back"));
		Game.StopServices();
	}

	// Once the player owns the parts of the tutorial's drone, the drone tutorial leads through the bottom board's base tab,
	// the drones plate, the craft and the equip buttons.
	[Fact]
	public void DroneTutorialLeadsFromTheBaseTabToTheCraftedDrone()
	{
		Game.NewPlayer();
		Game.Start();
		Game.Tap("ViewEvent"); // a new player is first told of the VIP event running now
		Env.play.rules.gameState.Inventory.AddCountableItem("drone_part_minigun", 5);
		// Gives the game time to notice the owned parts and start the tutorial.
		Engine.RunFrames(300);
		Assert.True(Env.droneTutorial.Executing);
		// Each tap must hit the object the tutorial shows at that step, so this order has to
		// follow the tutorial's steps.
		foreach (string name in new[] { "3. ButtonBaseManagment", "DronesPlate", "StoryDialog(Clone)/Continue", "ContentDrone/Craft", "ContentDrone/Equip", "StoryDialog(Clone)/Continue" })
		{
			Game.Tap(name);
		}
		Assert.True(Env.play.rules.gameState.DroneTutorialCompleted);
		Assert.False(Singleton.Instance.AreAnyDialogs());
		Game.StopServices();
	}
}
