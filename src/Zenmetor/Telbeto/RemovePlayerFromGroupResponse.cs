using System.Xml.Serialization;

using zenmetor.Telbeto;
using Telbeto.Common;

namespace zenmetor.Telbeto {
/// <summary>
/// Echoes the group name and type, and returns the removed player's PlayerInfo, whose playerId is
/// null after removal.
/// </summary>
public class RemovePlayerFromGroupResponse : AbstractTelbetoResponseMessage
{
    public RemovePlayerFromGroupResponse(){
    }
    /**
    * Group name from the request
    * @non-null
    */
    public string groupName { get; set; }
    /**
    * Group type from the request
    * @non-null
    */
    public string groupType { get; set; }
    /**
    * PlayerInfo (now has a null playerId field) for the player that was successfully removed from the group
    * @non-null
    * @see PlayerInfo
    */
    public PlayerInfo playerInfo { get; set; }
    /// <summary>
    /// A null playerInfo prints as an empty line under its label.
    /// </summary>
    override public string ToString(){
        string tempString = "RemovePlayerFromGroupResponse: \n" +
            "  groupName: "+ this.groupName +"\n" +
            "  groupType: "+ this.groupType +"\n" +
            "  playerInfo: \n" + this.playerInfo +"\n" +
            "  " + this.StatusToString();

        return tempString;
    }
}
} // zenmetor.Telbeto namespace 
