/*
 * Tests two NGUI controls built by hand on a freshly reset engine. Exceptions are rethrown, so an
 * error inside any frame fails the test. The first test presses a button whose target label's
 * outline and alpha are tweened and then restored. The second drives a TabControl's selection
 * through BottomBoard.Select.
 */
using NGUIControlsLibrary;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;

public class NGUITests
{
	[Fact]
	public void PressedButtonOutlineTweensRunToTheirEnd()
	{
		Engine.Reset();
		Engine.rethrowExceptions = true;
		var label = new GameObject("Label").AddComponent<UILabel>();
		var go = new GameObject("Button");
		go.AddComponent<BoxCollider>();
		go.AddComponent<UIButtonLabelOutline>().target = label;

		UICamera.Press(go, true);
		Assert.True(TweenLabelOutline.IsRunning(label.gameObject));
		// Five frames in, the tween is midway: the outline is on and the label is partly faded.
		Engine.RunFrames(5);
		Assert.Equal(UILabel.Effect.Outline, label.effectStyle);
		Assert.True(label.alpha < 1f);

		// Twenty more frames end the tweens, leaving no effect, full alpha and zero outline
		// distance.
		Engine.RunFrames(20);
		Assert.False(TweenLabelOutline.IsRunning(label.gameObject));
		Assert.False(label.GetComponent<TweenAlpha>().enabled);
		Assert.Equal(UILabel.Effect.None, label.effectStyle);
		Assert.Equal(1f, label.alpha, 3);
		Assert.Equal(0f, label.effectDistance.x, 3);
	}

	[Fact]
	public void BottomBoardSelectsItsTabsWithoutNotifying()
	{
		Engine.Reset();
		Engine.rethrowExceptions = true;
		var go = new GameObject("BottomBoard");
		// The board stays inactive while its tabs and references are wired, then it is activated,
		// so its components start up with every field already set.
		go.SetActive(false);
		TabButton home = Tab(go, "Home"), store = Tab(go, "Store"), craft = Tab(go, "Craft");
		var board = go.AddComponent<BottomBoard>();
		board.TabControl = go.GetComponent<TabControl>();
		board.HomeButton = home;
		board.StoreButton = store;
		board.CraftButton = craft;
		go.SetActive(true);

		board.Select(BottomBoard.Category.Craft);
		Assert.Same(craft, board.TabControl.Selected);
		Assert.True(craft.IsSelected);
		board.Select(BottomBoard.Category.Store);
		Assert.Same(store, board.TabControl.Selected);
		Assert.False(craft.IsSelected);
		// Category.None clears the selection, so no tab stays selected.
		board.Select(BottomBoard.Category.None);
		Assert.Null(board.TabControl.Selected);
		Assert.False(store.IsSelected);
		// Items follow the order in which the tabs were added as children.
		Assert.Equal(new[] { home, store, craft }, board.TabControl.Items);
	}

	private static TabButton Tab(GameObject parent, string name)
	{
		var go = new GameObject(name);
		go.transform.SetParent(parent.transform);
		go.AddComponent<BoxCollider>();
		return go.AddComponent<TabButton>();
	}
}
