using System;
using System.Xml.Serialization;

using zenmetor.Telbeto;
using Telbeto.Common;

namespace zenmetor.Telbeto {
/// <summary>
/// Opens or closes a group, which must already exist and is identified by name and type.
/// </summary>
public class SetGroupStatusRequest : AbstractTelbetoMessage
{
    /// <summary>
    /// Leaves passthrough null.
    /// </summary>
    public SetGroupStatusRequest(string groupName, string groupType, bool isGroupOpen){
        this.groupName = groupName;
        this.groupType = groupType;
        this.isGroupOpen = isGroupOpen;
        this.passthrough = null;
    }
    /// <summary>
    /// Same as the three-argument form, but also carries passthrough.
    /// </summary>
    public SetGroupStatusRequest(string groupName, string groupType, bool isGroupOpen, string passthrough){
        this.groupName = groupName;
        this.groupType = groupType;
        this.isGroupOpen = isGroupOpen;
        this.passthrough = passthrough;
    }
    /**
    * Name of the group to set the status on (must already exist).
    * @non-null
    */
    public string groupName { get; set; }
    /**
    * Type of group for the groupName with associated status that is passed in.
    * @non-null
    */
    public string groupType { get; set; }
    /**
    * Whether or not the group is open.
    * @non-null
    */
    public bool isGroupOpen { get; set; }
    /// <summary>
    /// isGroupOpen prints as True or False.
    /// </summary>
    override public string ToString(){
        string tempString = "SetGroupStatusRequest: \n" +
            "  groupName: "+ this.groupName +"\n" +
            "  groupType: "+ this.groupType +"\n" +
            "  isGroupOpen: "+ this.isGroupOpen +"\n" +
            "  passthrough: "+ this.passthrough ;

        return tempString;
    }
}
} // zenmetor.Telbeto namespace 
