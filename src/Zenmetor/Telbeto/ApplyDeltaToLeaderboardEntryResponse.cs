/*
 * Response message for a leaderboard delta update. It carries the leaderboard name beside the
 * status fields of the base response message, and renders both as text.
 */
using System.Xml.Serialization;

using zenmetor.Telbeto;
using Telbeto.Common;

namespace zenmetor.Telbeto {
public class ApplyDeltaToLeaderboardEntryResponse : AbstractTelbetoResponseMessage
{
    public ApplyDeltaToLeaderboardEntryResponse(){
    }
    /**
    * The name of the leaderboard from the request
    * @non-null
    */
    public string leaderboardName { get; set; }
    override public string ToString(){
        // A null leaderboardName prints as an empty value here, because string concatenation
        // treats null as empty.
        string tempString = "ApplyDeltaToLeaderboardEntryResponse: \n" +
            "  leaderboardName: "+ this.leaderboardName +"\n" +
            "  " + this.StatusToString();

        return tempString;
    }
}
} // zenmetor.Telbeto namespace 
