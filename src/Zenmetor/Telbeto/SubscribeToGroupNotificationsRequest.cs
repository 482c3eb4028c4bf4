using System.Collections.Generic;
using System.Xml.Serialization;

using zenmetor.Telbeto;
using Telbeto.Common;

namespace zenmetor.Telbeto {
/// <summary>
/// Subscribes the player to notifications for the listed groups. Each groupName may appear only
/// once in the list.
/// </summary>
public class SubscribeToGroupNotificationsRequest : AbstractTelbetoMessage
{
    /// <summary>
    /// Leaves passthrough null.
    /// </summary>
    public SubscribeToGroupNotificationsRequest(List<GroupDescriptor> groups){
        this.groups = groups;
        this.passthrough = null;
    }
    public SubscribeToGroupNotificationsRequest(List<GroupDescriptor> groups, string passthrough){
        this.groups = groups;
        this.passthrough = passthrough;
    }
    /**
    * List of group names and types to be added to List of player's group names.  One instance of each groupName is allowed;
    * @non-null
    * @see GroupDescriptor
    */
    public List<GroupDescriptor> groups { get; set; }
    override public string ToString(){
        string tempString1 = string.Empty;
        // A null list prints as an empty listing instead of throwing.
        if (this.groups != null){
            foreach (GroupDescriptor element in this.groups) {
                // Prints one group per line.
                tempString1 = tempString1 + element + "\n";
            }
        }
        string tempString = "SubscribeToGroupNotificationsRequest: \n" +
            "  groups: \n" + tempString1 +"\n" +
            "  passthrough: "+ this.passthrough ;

        return tempString;
    }
}
} // zenmetor.Telbeto namespace 
