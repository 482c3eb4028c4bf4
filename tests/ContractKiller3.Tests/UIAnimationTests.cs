/*
 * Steps the UI animation components one frame at a time with Engine.RunFrames and then checks the
 * transforms and flags they leave behind. Each test calls Engine.Reset first and builds its own
 * GameObjects. Setup returns the animation, so Play or ForcePlay can be chained onto it.
 */
using System;
using UnityEngine;
using Xunit;
using Zenmetor.UIAnimation;

public class UIAnimationTests
{
	[Fact]
	public void MoveAbsoluteRunsOverFramesToItsEndValue()
	{
		Engine.Reset();
		Engine.rethrowExceptions = true;
		var go = new GameObject("BottomBoard");
		int finished = 0;
		var anim = go.AddComponent<UIAnimationMoveAbsolute>();
		anim.Setup(new Vector2(0, -200), Vector2.zero, 0f, 0.5f, Interpolators.EasingType.CircularOut).ForcePlay(() => finished++);

		Engine.RunFrames(15);
		float y = go.transform.localPosition.y;
		// Partway through the 0.5 s run, the CircularOut easing has moved y most of the way from
		// -200 toward 0, but the run is not yet over.
		Assert.InRange(y, -50f, -1f);
		Assert.True(anim.isPlaying);

		Engine.RunFrames(20);
		Assert.Equal(Vector3.zero, go.transform.localPosition);
		Assert.False(anim.isPlaying);
		// The callback passed to ForcePlay runs exactly once, when the run ends.
		Assert.Equal(1, finished);
	}

	[Fact]
	public void CustomFieldSetupChainsToPlayAndAnimatesTheNamedMember()
	{
		Engine.Reset();
		Engine.rethrowExceptions = true;
		var go = new GameObject("Icon");
		go.AddComponent<UIAnimationCustomFieldVector3>().Setup(go.transform, "localScale", Vector3.zero, new Vector3(2, 2, 2), 0f, 0.25f, Interpolators.EasingType.Linear).Play();

		Engine.RunFrames(30);
		Assert.Equal(new Vector3(2, 2, 2), go.transform.localScale);
	}

	// A pressed button's selflum animation plays on a target that had none of its own.
	[Fact]
	public void PressedSelflumButtonPlaysItsTargetsAnimation()
	{
		Engine.Reset();
		Engine.rethrowExceptions = true;
		var target = new GameObject("Icon");
		var go = new GameObject("Button");
		// The button stays inactive until target, multiplier and transition are set, so its
		// enable-time work sees those values.
		go.SetActive(false);
		var button = go.AddComponent<Zenmetor.ContractKiller3.UIButtonSelflum>();
		button.target = target;
		button.multiplier = 2f;
		button.transition = 0.25f;
		go.SetActive(true);

		go.SendMessage("OnPress", true);
		Assert.True(target.GetComponent<UIAnimationShaderSelflum>().isPlaying);
	}

	[Fact]
	public void EveryEasingStartsAtZeroAndEndsAtOne()
	{
		Engine.Reset();
		var anim = new GameObject("Panel").AddComponent<UIAnimationMoveAbsolute>();
		anim.duration = 0.5f;
		foreach (Interpolators.EasingType easing in Enum.GetValues(typeof(Interpolators.EasingType)))
		{
			anim.easingType = easing;
			// GetFactor takes elapsed time: at 0 and at the full duration, every easing must give
			// 0 and 1 to three decimals.
			Assert.Equal(0f, anim.GetFactor(0f), 3);
			Assert.Equal(1f, anim.GetFactor(0.5f), 3);
		}
	}

	[Fact]
	public void WhilePausedOnlyAnimationsIgnoringTimeScaleRunAndMayDestroyThemselves()
	{
		Engine.Reset();
		Engine.rethrowExceptions = true;
		// With timeScale 0, the menu leaves ignoreTimeScale untouched and still reaches x 100,
		// while the hud sets it false and stays at 0.
		Time.timeScale = 0f;
		var menuGo = new GameObject("PauseMenu");
		var menu = menuGo.AddComponent<UIAnimationMoveAbsolute>();
		menu.Setup(Vector2.zero, new Vector2(100, 0), 0f, 0.25f).Play();
		menu.destroyOnFinish = true;
		var hud = new GameObject("Hud").AddComponent<UIAnimationMoveAbsolute>();
		hud.ignoreTimeScale = false;
		hud.Setup(Vector2.zero, new Vector2(100, 0), 0f, 0.25f).Play();

		Engine.RunFrames(30);
		Assert.Equal(100f, menuGo.transform.localPosition.x, 3);
		// Unity's overloaded == reports a destroyed component as null.
		Assert.True(menu == null);
		Assert.Equal(0f, hud.transform.localPosition.x, 3);
		Assert.True(hud.isPlaying);
	}
}
