using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using zenmetor.Telbeto;
using Telbeto.Common;

namespace zenmetor.Telbeto {
/// <summary>
/// Reply with the requested slice of ranked entries, plus the count of scored entries on the whole
/// leaderboard.
/// </summary>
public class GetLeaderboardEntriesByRankRangeResponse : AbstractTelbetoResponseMessage
{
    public GetLeaderboardEntriesByRankRangeResponse(){
    }
    /**
    * The name of the leaderboard from the request
    * @non-null
    */
    public string leaderboardName { get; set; }
    /**
    * The list of leaderboard entries that were successfully retrieved (null if none were found)
    * @non-null
    * @see RankedLeaderboardEntry
    */
    public List<RankedLeaderboardEntry> entries { get; set; }
    /**
    * Total number of scored entries in the leaderboard (regardless of the request parameters).
    * @non-null
    */
    public Int64 totalEntries { get; set; }
    override public string ToString(){
        string tempString1 = string.Empty;
        // entries may be null when nothing matched. This guard then leaves the listing empty,
        // because foreach over null would throw.
        if (this.entries != null){
            foreach (RankedLeaderboardEntry element in this.entries) {
                // Prints one entry per line, each through its own ToString.
                tempString1 = tempString1 + element + "\n";
            }
        }
        string tempString = "GetLeaderboardEntriesByRankRangeResponse: \n" +
            "  leaderboardName: "+ this.leaderboardName +"\n" +
            "  entries: \n" + tempString1 +"  totalEntries: "+ this.totalEntries +"\n" +
            "  " + this.StatusToString();

        return tempString;
    }
}
} // zenmetor.Telbeto namespace 
