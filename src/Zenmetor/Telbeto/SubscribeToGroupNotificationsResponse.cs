using System.Collections.Generic;
using System.Xml.Serialization;

using zenmetor.Telbeto;
using Telbeto.Common;

namespace zenmetor.Telbeto {
/// <summary>
/// Reply with one status per group, and each entry must map to a group name from the request.
/// </summary>
public class SubscribeToGroupNotificationsResponse : AbstractTelbetoResponseMessage
{
    public SubscribeToGroupNotificationsResponse(){
    }
    /**
    * List of group names and associated response codes of whether or not the subscribe occurred successfully (must map to the names in the request passed in).
    * @non-null
    * @see GroupDescriptorWithStatus
    */
    public List<GroupDescriptorWithStatus> groupsWithStatus { get; set; }
    override public string ToString(){
        string tempString1 = string.Empty;
        // A null list prints as an empty listing instead of throwing.
        if (this.groupsWithStatus != null){
            foreach (GroupDescriptorWithStatus element in this.groupsWithStatus) {
                // Prints one group per line, each through its own ToString.
                tempString1 = tempString1 + element + "\n";
            }
        }
        string tempString = "SubscribeToGroupNotificationsResponse: \n" +
            "  groupsWithStatus:\n " + tempString1 +"\n" +
            "  " + this.StatusToString();

        return tempString;
    }
}
} // zenmetor.Telbeto namespace 
