/*
 * Tests that changing Strings.Locale relabels UILabels driven by LabelLocalization, and that
 * particular-string lookups use a context-specific translation before the plain one. Reset
 * reinitialises the engine, clears the environment flags and sets the locale to English, so no
 * test depends on another test's locale.
 */
using UnityEngine;
using Xunit;
using Zenmetor.Localization;

public class LocalizationTests
{
	[Fact]
	public void LocaleChangeUpdatesLocalizedLabels()
	{
		Reset();
		LabelLocalization ok = Label("Ok");
		LabelLocalization name = Label("Name");
		ok.localizedText = new LocalizedString("LID_OK");
		name.nonLocalizedText = "Agent";
		// Assigning a localized text resolves it in the current locale as soon as it is assigned.
		Assert.Equal("OK", ok.label.text);

		Strings.Locale = "fr";
		Assert.Equal("D'ACCORD", ok.label.text);
		// A non-localized text keeps its value under every locale.
		Assert.Equal("Agent", name.label.text);

		// An unknown locale falls back to the English text.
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
		// UILabel is added before LabelLocalization, so the label already exists when the
		// localization component is attached.
		GameObject go = new GameObject(name);
		go.AddComponent<UILabel>();
		return go.AddComponent<LabelLocalization>();
	}
}
