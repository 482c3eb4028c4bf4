/*
 * Tests asset-pack downloads from the test content server. The first test downloads a chapter pack
 * from the campaign map. It then restarts with the server root pointed at an empty path, so that
 * start must use the cache. The second test hides a pack's version file to force the
 * bundle-loading error and its retry. The third serves a one-line localization text from a
 * separate root. NewPlayerWithoutCachedPack removes the save and one pack's cache folder, so that
 * pack must be downloaded again.
 */
using System;
using System.IO;
using DLC;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;

public class DLCTests
{
	static readonly string Content = Path.Combine(AppContext.BaseDirectory, "ContentServer", "Content");

	[Fact]
	public void ChapterPackIsDownloadedFromTheMapAndTheNextStartTakesEveryPackFromTheCache()
	{
		NewPlayerWithoutCachedPack("pack_chapter_1");
		Game.Start();
		Game.Tap("7. ButtonCampaign");
		ChapterRef chapter = Env.play.reference.Get<ChapterRef>("chapter_1");
		ChapterInfoOverlayPlate overlay = Game.Screen<PVECampaignScreen>().ChapterInfoOverlayPlate;
		Assert.True(overlay.IsActive());
		Assert.Equal(AssetBundlePack.Status.NotPresent, chapter.GetStatus());
		Assert.Equal("THE MAP IS NOT DOWNLOADED YET", overlay.StatusLabel.label.text);

		// Zero frames, so the loading bar and hidden button can be checked right after the tap.
		Game.Tap("ChapterInfoOverlayPlate/Button", 0);
		Assert.True(overlay.LoadingBarPlate.activeSelf);
		Assert.False(overlay.Button.activeSelf);
		// Within 60 frames the download finishes and the overlay closes.
		Engine.RunFrames(60);
		Assert.Equal(AssetBundlePack.Status.UpToDate, chapter.GetStatus());
		Assert.False(overlay.IsActive());
		Assert.Equal(1f, ScreensManager.Instance.BottomBoard.PlayButtonLabel.alpha);

		string root = ContentServer.root;
		// Nothing under this root is created, so a start that reaches the map with the pack up to
		// date took it from the cache.
		ContentServer.root = Path.Combine(AppContext.BaseDirectory, "NoContent");
		try
		{
			Game.Start();
			Game.Tap("7. ButtonCampaign");
			Assert.Equal(AssetBundlePack.Status.UpToDate, chapter.GetStatus());
			Assert.False(Game.Screen<PVECampaignScreen>().ChapterInfoOverlayPlate.IsActive());
		}
		finally
		{
			ContentServer.root = root;
			Game.StopServices();
		}
	}

	[Fact]
	public void PackMissingOnTheServerShowsTheDLCErrorDialogWhoseRetryStartsTheGame()
	{
		NewPlayerWithoutCachedPack("pack_common");
		string index = Path.Combine(Content, "pack_common.version");
		// Renaming the version file hides the pack from the server until it is moved back.
		File.Move(index, index + ".off");
		try
		{
			Game.Boot();
			Assert.Equal("Error during bundles loading", UnityEngine.Object.FindObjectOfType<StandardDialog>().Message.label.text);
			// Boot does not set this, unlike Game.Start, so exceptions are rethrown only from the
			// retries on.
			Engine.rethrowExceptions = true;
			// A retry while the file is still hidden gives the same error, and no screens manager
			// is created.
			Game.Tap("ButtonOk", 600);
			Assert.Equal("Error during bundles loading", UnityEngine.Object.FindObjectOfType<StandardDialog>().Message.label.text);
			Assert.Null(ScreensManager.Instance);

			// With the file back, the next retry reaches the landing screen; Screen asserts its
			// type.
			File.Move(index + ".off", index);
			Game.Tap("ButtonOk", 600);
			Game.Screen<LandingScreen>();
			Assert.Equal(AssetBundlePack.Status.UpToDate, Env.dlc.dlc.GetPackStatus("pack_common"));
		}
		finally
		{
			// Moves the file back only if the test stopped before doing so itself.
			if (File.Exists(index + ".off"))
			{
				File.Move(index + ".off", index);
			}
			Game.StopServices();
		}
	}

	[Fact]
	public void TextsComeFromTheLoadedLocalizationPack()
	{
		string root = ContentServer.root;
		ContentServer.root = Path.Combine(AppContext.BaseDirectory, "LocalizedContent");
		try
		{
			// The new root holds only the English localization and the two packs copied below.
			Directory.CreateDirectory(ContentServer.root);
			File.Copy(Path.Combine(Content, "loc_en.version"), Path.Combine(ContentServer.root, "loc_en.version"), true);
			// One tab-separated key and text; at level 1 the label reads "LEVEL 1".
			File.WriteAllText(Path.Combine(ContentServer.root, "en.txt"), "LID_PLAYER_LEVEL\tLEVEL {0}\n");
			foreach (string pack in new[] { "pack_common", "pack_weapon_pistol" })
			{
				File.Copy(Path.Combine(Content, pack + ".version"), Path.Combine(ContentServer.root, pack + ".version"), true);
				File.Copy(Path.Combine(Content, pack + ".bundle"), Path.Combine(ContentServer.root, pack + ".bundle"), true);
			}
			Game.NewPlayer();
			Assert.Equal("LEVEL 1", Game.Start().LvlLabel.label.text);
		}
		finally
		{
			ContentServer.root = root;
			Game.NewPlayer();
			Game.Start();
			Game.StopServices();
		}
	}

	static void NewPlayerWithoutCachedPack(string pack)
	{
		Game.NewPlayer();
		string cache = Path.Combine(Zenmetor.AssetBundles.AssetBundles.cachePath, pack);
		if (Directory.Exists(cache))
		{
			Directory.Delete(cache, true);
		}
	}
}
