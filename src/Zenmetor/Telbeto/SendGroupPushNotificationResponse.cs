/*
 * Response to a group push notification that adds no fields of its own. Its text form is only a
 * header line followed by the base status text.
 */
using System.Xml.Serialization;

using zenmetor.Telbeto;
using Telbeto.Common;

namespace zenmetor.Telbeto {
public class SendGroupPushNotificationResponse : AbstractTelbetoResponseMessage
{
    public SendGroupPushNotificationResponse(){
    }
    override public string ToString(){
        string tempString = "SendGroupPushNotificationResponse: \n" +
            "  " + this.StatusToString();

        return tempString;
    }
}
} // zenmetor.Telbeto namespace 
