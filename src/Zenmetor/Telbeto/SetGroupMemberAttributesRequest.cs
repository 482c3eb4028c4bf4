using System.Collections.Generic;
using System.Xml.Serialization;

using zenmetor.Telbeto;
using Telbeto.Common;

namespace zenmetor.Telbeto {
/// <summary>
/// Writes the same attribute changes onto several members of one existing group. No player id in
/// the list may be null.
/// </summary>
public class SetGroupMemberAttributesRequest : AbstractTelbetoMessage
{
    /// <summary>
    /// Leaves passthrough null.
    /// </summary>
    public SetGroupMemberAttributesRequest(string groupName, string groupType, List<string> playerIds, List<PlayerAttribute> attributes){
        this.groupName = groupName;
        this.groupType = groupType;
        this.playerIds = playerIds;
        this.attributes = attributes;
        this.passthrough = null;
    }
    public SetGroupMemberAttributesRequest(string groupName, string groupType, List<string> playerIds, List<PlayerAttribute> attributes, string passthrough){
        this.groupName = groupName;
        this.groupType = groupType;
        this.playerIds = playerIds;
        this.attributes = attributes;
        this.passthrough = passthrough;
    }

    /// <summary>
    /// Leaves every property null. XmlSerializer needs a public parameterless constructor.
    /// </summary>
    public SetGroupMemberAttributesRequest(){
    }


    /**
    * Name of the group to set the attributes on (must already exist).
    * @non-null
    */
    public string groupName { get; set; }
    /**
    * The type of group for this group name.
    * @non-null
    */
    public string groupType { get; set; }
    /**
    * List of Player IDs of players who are group members to set the attributes upon.  Player id(s) may not be null.
    * @non-null
    */
    public List<string> playerIds { get; set; }
    /**
    * List of player attributes that have changed and need to be written or updated. Not a subset of all attributes.
    * @non-null
    * @see PlayerAttribute
    */
    public List<PlayerAttribute> attributes { get; set; }
    override public string ToString(){
        string tempString1 = string.Empty;
        string tempString2 = string.Empty;
        // Each list is guarded, because foreach over null would throw. A null list prints as
        // empty.
        if (this.playerIds != null){
            foreach (string element in this.playerIds) {
                // Player ids share one line, separated by spaces with a trailing space, while
                // attributes go one per line.
                tempString1 = tempString1 + element + " ";
            }
        }
        if (this.attributes != null){
            foreach (PlayerAttribute element in this.attributes) {
                tempString2 = tempString2 + element + "\n";
            }
        }
        string tempString = "SetGroupMemberAttributesRequest: \n" +
            "  groupName: "+ this.groupName +"\n" +
            "  groupType: "+ this.groupType +"\n" +
            "  playerIds: "+ tempString1 +"\n" +
            "  attributes: \n" + tempString2 +"\n" +
            "  passthrough: "+ this.passthrough ;

        return tempString;
    }
}
} // zenmetor.Telbeto namespace 
