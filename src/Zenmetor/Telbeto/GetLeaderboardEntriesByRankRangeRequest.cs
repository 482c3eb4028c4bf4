using System;
using System.Xml.Serialization;

using zenmetor.Telbeto;
using Telbeto.Common;

namespace zenmetor.Telbeto {
/// <summary>
/// Asks for the entries between two ranks, both inclusive. For example, minRank 3 and maxRank 5
/// covers ranks 3, 4 and 5, so at most three entries come back.
/// </summary>
public class GetLeaderboardEntriesByRankRangeRequest : AbstractTelbetoMessage
{
    /// <summary>
    /// Leaves passthrough null.
    /// </summary>
    public GetLeaderboardEntriesByRankRangeRequest(string leaderboardName, Int64 minRank, Int64 maxRank, EntityType type){
        this.leaderboardName = leaderboardName;
        this.minRank = minRank;
        this.maxRank = maxRank;
        this.type = type;
        this.passthrough = null;
    }
    /// <summary>
    /// Here passthrough is the fourth argument, before type, rather than last as in the other
    /// requests.
    /// </summary>
    public GetLeaderboardEntriesByRankRangeRequest(string leaderboardName, Int64 minRank, Int64 maxRank, string passthrough, EntityType type){
        this.leaderboardName = leaderboardName;
        this.minRank = minRank;
        this.maxRank = maxRank;
        this.type = type;
        this.passthrough = passthrough;
    }
    /**
    * The name of the leaderboard from which to retrieve entries.
    * @non-null
    */
    public string leaderboardName { get; set; }
    /**
    * The lowest rank (inclusive) that should be included in the results.
    * @non-null
    */
    public Int64 minRank { get; set; }
    /**
    * The highest rank (inclusive) that should be included in the results.
    * @non-null
    */
    public Int64 maxRank { get; set; }
    /**
    * The type of leaderboard: either GLOBAL or GROUP.
    * @non-null
    */
    public EntityType type { get; set; }
    /// <summary>
    /// A null leaderboardName or passthrough prints as empty text.
    /// </summary>
    override public string ToString(){
        string tempString = "GetLeaderboardEntriesByRankRangeRequest: \n" +
            "  leaderboardName: "+ this.leaderboardName +"\n" +
            "  minRank: "+ this.minRank +"\n" +
            "  maxRank: "+ this.maxRank +"\n" +
            "  type: "+ this.type +"\n" +
            "  passthrough: "+ this.passthrough ;

        return tempString;
    }
}
} // zenmetor.Telbeto namespace 
