using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.Localization;

public class LocalizationTests
{
	[Fact]
	public void TopBoardShowsFormattedLevelAndMissingIdAsItself()
	{
		Reset();
		TopBoard board = new GameObject("TopBoard").AddComponent<TopBoard>();
		board.LvlLabel = Label("Level");
		board.Title = Label("Title");
		board.ExpProgressBar = new GameObject("Progress").AddComponent<UISlider>();

		board.OnExperienceChanged(0);
		board.SetTitle("LID_LANDING_SCREEN_TITLE");
		Assert.Equal("LVL -1", board.LvlLabel.label.text);
		Assert.Equal("CONTRACT KILLER 3", board.Title.label.text);

		board.SetTitle("LID_NO_SUCH_TITLE");
		Assert.Equal("LID_NO_SUCH_TITLE", board.Title.label.text);
	}

	[Fact]
	public void LocaleChangeUpdatesLocalizedLabels()
	{
		Reset();
		LabelLocalization ok = Label("Ok");
		LabelLocalization name = Label("Name");
		ok.localizedText = new LocalizedString("LID_OK");
		name.nonLocalizedText = "Agent";
		Assert.Equal("OK", ok.label.text);

		Strings.Locale = "fr";
		Assert.Equal("D'ACCORD", ok.label.text);
		Assert.Equal("Agent", name.label.text);

		Strings.Locale = "zz";
		Assert.Equal("OK", ok.label.text);
	}

	[Fact]
	public void ParticularStringUsesItsContextThenFallsBack()
	{
		Reset();

		Assert.Equal("ERROR CODE: 7", Strings.GetParticularStringFormat("Error message", "ERROR CODE", 7));
		Assert.Equal("ERROR CODE", Strings.GetParticularString("Dialog caption", "ERROR CODE"));
		Assert.Equal("LOADING 40%", Strings.GetParticularStringFormat("Message while game updates content from server", "LID_LOADING_PERCENT", 40));
		Assert.Equal("NETWORK ERROR", Strings.GetParticularString("Dialog caption for network error", "NETWORK ERROR"));
	}

	private static void Reset()
	{
		Engine.Reset();
		Env.flags = new FlagsWrapper<EnvFlags>();
		Strings.Locale = "en";
	}

	private static LabelLocalization Label(string name)
	{
		GameObject go = new GameObject(name);
		go.AddComponent<UILabel>();
		return go.AddComponent<LabelLocalization>();
	}
}
