/*
 * Plain data record: a Placement value, a mission string, and lid_title and lid_text strings.
 */
namespace Zenmetor.ContractKiller3.Model {
  public class StoryDialogRef : EntityRef {
    public Placement placement;
    public string mission;
    public string lid_title;
    public string lid_text;

    public enum Placement {
      MissionStart,
      AfterMission
    }
  }
}
