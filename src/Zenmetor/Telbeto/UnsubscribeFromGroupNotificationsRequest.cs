using System.Collections.Generic;
using System.Xml.Serialization;

using zenmetor.Telbeto;
using Telbeto.Common;

namespace zenmetor.Telbeto {
/// <summary>
/// Unsubscribes the player from the listed groups. A group that was never subscribed comes back
/// with a NOK code, while the others get OK.
/// </summary>
public class UnsubscribeFromGroupNotificationsRequest : AbstractTelbetoMessage
{
    /// <summary>
    /// Leaves passthrough null.
    /// </summary>
    public UnsubscribeFromGroupNotificationsRequest(List<GroupDescriptor> groups){
        this.groups = groups;
        this.passthrough = null;
    }
    public UnsubscribeFromGroupNotificationsRequest(List<GroupDescriptor> groups, string passthrough){
        this.groups = groups;
        this.passthrough = passthrough;
    }
    /**
    * List of group names and types to be removed from List of player's group names.  If the unsubscribe succeeds then the response will included the OK code; however, if the group name does not exist to begin with, then the repsonse will include a failure (NOK code).
    * @non-null
    * @see GroupDescriptor
    */
    public List<GroupDescriptor> groups { get; set; }
    override public string ToString(){
        string tempString1 = string.Empty;
        // A null list prints as an empty listing instead of throwing.
        if (this.groups != null){
            foreach (GroupDescriptor element in this.groups) {
                // Prints one group per line, with the first group on the label's own line.
                tempString1 = tempString1 + element + "\n";
            }
        }
        string tempString = "UnsubscribeFromGroupNotificationsRequest: \n" +
            "  groups: "+ tempString1 +"\n" +
            "  passthrough: "+ this.passthrough ;

        return tempString;
    }
}
} // zenmetor.Telbeto namespace 
