/*
 * One chapter tile in the selection strip: Init stores its chapter and Refresh, which needs Init
 * first, derives found and completed from play progress. These pick which block shows, the target
 * text and the label colours, and set the badge.
 */
using UnityEngine;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	public class ChapterSelectionPlate : MonoBehaviour
	{
		public const string PREFAB_PATH="GUI/Menu/Prefabs/Map/ChapterSelectionPlate";
		public LabelLocalization ChapterName;
		public LabelLocalization BossInfo;
		public GameObject FoundBlock;
		public GameObject NotFoundBlock;
		public GameObject CompletedBlock;
		public Color BossInfoColor;
		public GameObject Badge;
		public LabelLocalization BadgeLabel;

		public ChapterRef Chapter{get;private set;}

		public void Init(ChapterRef chapter)
		{
			Chapter=chapter;
		}

		public void Refresh()
		{
			// A chapter counts as found when it has no unlock mission or that mission is
			// completed.
			bool chapterFound= string.IsNullOrEmpty(Chapter.unlock_after_mission) || Env.play.rules.IsMissionCompleted(Chapter.unlock_after_mission);
			bool completed= Env.play.IsChapterCompleted(Chapter);
			CompletedBlock.SetActive(completed);
			// Exactly one of the three blocks is active, with completion taking priority over
			// found.
			FoundBlock.SetActive(!completed && chapterFound);
			NotFoundBlock.SetActive(!completed && !chapterFound);
			ChapterName.nonLocalizedText=Localization.Strings.GetString(Chapter.lid_episode);
			BossInfo.nonLocalizedText= completed?Localization.Strings.GetString("LID_NEUTRALIZED")
				:chapterFound? Localization.Strings.GetString("LID_TARGET_LOCATED")
				:Localization.Strings.GetString("LID_TARGET_NOT_FOUND");
			Badge.SetActive(Env.play.IsWithBadge(Chapter));
			BadgeLabel.nonLocalizedText=Localization.Strings.GetString(Chapter.Get_lid_badge_text());

			BossInfo.gameObject.GetComponent<UILabel>().color= chapterFound ? BossInfoColor:Color.gray;
			// Unfound chapters grey both labels; otherwise the name uses the chapter's name_color
			// parsed from offset 0.
			ChapterName.gameObject.GetComponent<UILabel>().color= chapterFound ? NGUIText.ParseColor(Chapter.name_color, 0):Color.gray;
		}
	}
}
