using System;
using System.Xml.Serialization;

using zenmetor.Telbeto;
using Telbeto.Common;

namespace zenmetor.Telbeto {
/// <summary>
/// Record of a join request already sent. It has no message base class, so there is no passthrough
/// or status.
/// </summary>
public class SentJoinGroupRequest
{
    /// <summary>
    /// expirationInMillis stays null with this constructor.
    /// </summary>
    public SentJoinGroupRequest(string requestId, string groupName, string groupType, DateTime createDate){
        this.requestId = requestId;
        this.groupName = groupName;
        this.groupType = groupType;
        this.createDate = createDate;
    }
    /// <summary>
    /// Any expiry passed here, 0 included, marks expirationInMillis as set.
    /// </summary>
    public SentJoinGroupRequest(string requestId, string groupName, string groupType, DateTime createDate, Int64 expirationInMillis){
        this.requestId = requestId;
        this.groupName = groupName;
        this.groupType = groupType;
        this.createDate = createDate;
        this.expirationInMillis = expirationInMillis;
    }

    /// <summary>
    /// Leaves all properties at their defaults, with createDate at DateTime.MinValue. XmlSerializer
    /// needs a public parameterless constructor.
    /// </summary>
    public SentJoinGroupRequest(){
    }


    /**
    * Unique ID that identifies the JoinRequest.
    * @non-null
    */
    public string requestId { get; set; }
    /**
    * Name of the Group that the JoinRequest is for.
    * @non-null
    */
    public string groupName { get; set; }
    /**
    * Type of the Group that the JoinRequest is for.
    * @non-null
    */
    public string groupType { get; set; }
    /**
    * Date that this JoinRequest was created.  If the JoinRequest has expired (as defined by the expirationInMillis property),
    * this date should match the expiration date.  Otherwise, this date specifies the insert time of the JoinRequest object.
    * @non-null
    */
    public DateTime createDate { get; set; }
    /**
    * Time at which this JoinRequest will be considered invalid or expired, specified as milliseconds since the epoch (January 1, 1970).
    */
    public Int64? expirationInMillis { get; set; }
    /// <summary>
    /// Has no type header and uses a four-space indent. A null expiry prints as empty text.
    /// </summary>
    override public string ToString(){
        string tempString = "    requestId: "+ this.requestId +"\n" +
            "    groupName: "+ this.groupName +"\n" +
            "    groupType: "+ this.groupType +"\n" +
            "    createDate: "+ this.createDate +"\n" +
            "    expirationInMillis: "+ this.expirationInMillis ;

        return tempString;
    }
}
} // zenmetor.Telbeto namespace 
