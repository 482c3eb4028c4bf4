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
		Game.Tap("TopBoard/Bank");
		StandardDialog dialog = Object.FindObjectOfType<StandardDialog>();
		Assert.Same(GameObject.Find("GUI/ModalDialogs").transform, dialog.Parent.transform.parent);
		Assert.True(Singleton.Instance.AreAnyDialogs());

		Game.Tap("ButtonOk");
		Assert.Null(Object.FindObjectOfType<StandardDialog>());
		Assert.False(Singleton.Instance.AreAnyDialogs());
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
		Assert.False(GameObject.Find("TopBoard/Back"));
		Game.StopServices();
	}
}
