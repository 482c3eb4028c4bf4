using System;
using System.Xml.Serialization;

using zenmetor.Telbeto;
using Telbeto.Common;

namespace zenmetor.Telbeto {
/// <summary>
/// Request to add a signed delta to one owner's entry on a named leaderboard. A delta of -5 lowers
/// the score by 5 and a delta of 5 raises it by 5.
/// </summary>
public class ApplyDeltaToLeaderboardEntryRequest : AbstractTelbetoMessage
{
    /// <summary>
    /// Leaves passthrough null.
    /// </summary>
    public ApplyDeltaToLeaderboardEntryRequest(string leaderboardName, string ownerId, Int64 delta){
        this.leaderboardName = leaderboardName;
        this.ownerId = ownerId;
        this.delta = delta;
        this.passthrough = null;
    }
    /// <summary>
    /// Same as the three-argument form, but also carries passthrough.
    /// </summary>
    public ApplyDeltaToLeaderboardEntryRequest(string leaderboardName, string ownerId, Int64 delta, string passthrough){
        this.leaderboardName = leaderboardName;
        this.ownerId = ownerId;
        this.delta = delta;
        this.passthrough = passthrough;
    }
    /**
    * The leaderboard containing the entry to be updated.
    * @non-null
    */
    public string leaderboardName { get; set; }
    /**
    * The owner id of the leaderboard entry to be changed.
    * @non-null
    */
    public string ownerId { get; set; }
    /**
    * The signed score value to be added (positive integer) or subtracted (negative value).
    * @non-null
    */
    public Int64 delta { get; set; }
    /// <summary>
    /// Null strings print as empty text after their label.
    /// </summary>
    override public string ToString(){
        string tempString = "ApplyDeltaToLeaderboardEntryRequest: \n" +
            "  leaderboardName: "+ this.leaderboardName +"\n" +
            "  ownerId: "+ this.ownerId +"\n" +
            "  delta: "+ this.delta +"\n" +
            "  passthrough: "+ this.passthrough ;

        return tempString;
    }
}
} // zenmetor.Telbeto namespace 
