using System.Xml.Serialization;

using zenmetor.Telbeto;
using Telbeto.Common;

namespace zenmetor.Telbeto {
/// <summary>
/// Removes one player, by id, from a group identified by both its name and its type.
/// </summary>
public class RemovePlayerFromGroupRequest : AbstractTelbetoMessage
{
    /// <summary>
    /// Leaves passthrough null.
    /// </summary>
    public RemovePlayerFromGroupRequest(string groupName, string groupType, string playerId){
        this.groupName = groupName;
        this.groupType = groupType;
        this.playerId = playerId;
        this.passthrough = null;
    }
    /// <summary>
    /// Same as the three-argument form, but also carries passthrough.
    /// </summary>
    public RemovePlayerFromGroupRequest(string groupName, string groupType, string playerId, string passthrough){
        this.groupName = groupName;
        this.groupType = groupType;
        this.playerId = playerId;
        this.passthrough = passthrough;
    }
    /**
    * Name of the group for the player to be removed from.
    * @non-null
    */
    public string groupName { get; set; }
    /**
    * The type of group for the player to be removed from.
    * @non-null
    */
    public string groupType { get; set; }
    /**
    * Unique player id that identifies the player.
    * @non-null
    */
    public string playerId { get; set; }
    /// <summary>
    /// Null fields print as empty text.
    /// </summary>
    override public string ToString(){
        string tempString = "RemovePlayerFromGroupRequest: \n" +
            "  groupName: "+ this.groupName +"\n" +
            "  groupType: "+ this.groupType +"\n" +
            "  playerId: "+ this.playerId +"\n" +
            "  passthrough: "+ this.passthrough ;

        return tempString;
    }
}
} // zenmetor.Telbeto namespace 
