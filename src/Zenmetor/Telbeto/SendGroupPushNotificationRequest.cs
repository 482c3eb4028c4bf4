using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using zenmetor.Telbeto;
using Telbeto.Common;

namespace zenmetor.Telbeto {
/// <summary>
/// Push notification to one or more groups, with optional localization, badge number, sound, tags,
/// custom data and schedule. Neither constructor takes passthrough, and both leave it null.
/// </summary>
public class SendGroupPushNotificationRequest : AbstractTelbetoMessage
{
    /// <summary>
    /// Short form. The localization keys and arguments, launch image and sound file stay null, and
    /// displayNumber is 0.
    /// </summary>
    public SendGroupPushNotificationRequest(List<GroupDescriptor> groups, string message, List<string> tags, Dictionary<string, string> customData, List<DateTime> scheduledTime){
        this.groups = groups;
        this.message = message;
        this.localizedViewButtonKey = null;
        this.localizedMessageKey = null;
        this.localizedMessageKeyArgs = null;
        this.launchImage = null;
        this.displayNumber = 0;
        this.soundFileName = null;
        this.tags = tags;
        this.customData = customData;
        this.scheduledTime = scheduledTime;
        this.passthrough = null;
    }
    /// <summary>
    /// Full form. Every optional field is stored as given, nulls included.
    /// </summary>
    public SendGroupPushNotificationRequest(List<GroupDescriptor> groups, string message, string localizedViewButtonKey, string localizedMessageKey, string[] localizedMessageKeyArgs, string launchImage, int displayNumber, string soundFileName, List<string> tags, Dictionary<string, string> customData, List<DateTime> scheduledTime){
        this.groups = groups;
        this.message = message;
        this.localizedViewButtonKey = localizedViewButtonKey;
        this.localizedMessageKey = localizedMessageKey;
        this.localizedMessageKeyArgs = localizedMessageKeyArgs;
        this.launchImage = launchImage;
        this.displayNumber = displayNumber;
        this.soundFileName = soundFileName;
        this.tags = tags;
        this.customData = customData;
        this.scheduledTime = scheduledTime;
        this.passthrough = null;
    }
    /**
    * A list of groups to send the notification to.
    * @non-null
    * @see GroupDescriptor
    */
    public List<GroupDescriptor> groups { get; set; }
    /**
    * The text the user will see for the notification.
    * @non-null
    */
    public string message { get; set; }
    /**
    * This is the localization key for the text the user will see on the left side button of the iOS notification.
    */
    public string localizedViewButtonKey { get; set; }
    /**
    * This is the localization key for the text the user will see in the notification body.
    */
    public string localizedMessageKey { get; set; }
    /**
    * Using the key from the 'localizedMessageKey' field you can have OMG substitute values within your string.
    */
    public string[] localizedMessageKeyArgs { get; set; }
    /**
    * This is the file name for the image that the app will launch when the user presses the left side button of the iOS notification.
    */
    public string launchImage { get; set; }
    /**
    * This is the number that will be displayed by the app icon.
    */
    public int displayNumber { get; set; }
    /**
    * This is the file name for the sound that will be played when the notification is displayed.
    */
    public string soundFileName { get; set; }
    /**
    * These are tags that you can use for fine grain demographic based segmented broadcasting.
    * @see http://playhaven.com/documentation/dashboard/concepts/segments/#generic-tag-based-segmentation
    */
    public List<string> tags { get; set; }
    /**
    * Custom data that the app can ulitize after accepting the notification.
    * @example [ "custom1" : val1, "custom2" : val2 ]
    */
    public Dictionary<string, string> customData { get; set; }
    /**
    * A time to send the push notification.
    * @non-null
    */
    public List<DateTime> scheduledTime { get; set; }
    /// <summary>
    /// Prints only groups, message, localizedMessageKeyArgs, tags, customData, scheduledTime and
    /// passthrough. The button key, message key, launch image, display number and sound file never
    /// appear.
    /// </summary>
    override public string ToString(){
        string tempString1 = string.Empty;
        string tempString2 = string.Empty;
        string tempString3 = string.Empty;
        string tempString4 = string.Empty;
        // Each list is guarded, because foreach over a null collection would throw. A null list
        // prints as an empty line.
        if (this.groups != null){
            foreach (GroupDescriptor element in this.groups) {
                // Groups, tags, custom data and times each go on a single line, joined by
                // separators, with a trailing separator after the last item.
                tempString1 = tempString1 + element + " ";
            }
        }
        if (this.tags != null){
            foreach (string element in this.tags) {
                // Tags are separated by two spaces, while the other lists use one.
                tempString2 = tempString2 + element + "  ";
            }
        }
        if (this.customData != null){
            foreach (KeyValuePair<string, string> element in this.customData) {
                // Each pair prints as "[key, value]", the way KeyValuePair formats itself.
                tempString3 = tempString3 + element + " ";
            }
        }
        if (this.scheduledTime != null){
            foreach (DateTime element in this.scheduledTime) {
                // DateTime prints in the current culture's format, so the same request can read
                // differently on different machines.
                tempString4 = tempString4 + element + " ";
            }
        }
        string tempString = "SendGroupPushNotificationRequest: \n" +
            "  groups: "+ tempString1 +"\n" +
            "  message: \n" + this.message +"\n" +
            "  localizedMessageKeyArgs: \n" + this.localizedMessageKeyArgs +"\n" +
            "  tags: "+ tempString2 +"\n" +
            "  customData: "+ tempString3 +"\n" +
            "  scheduledTime: "+ tempString4 +"\n" +
            "  passthrough: "+ this.passthrough ;

        return tempString;
    }
}
} // zenmetor.Telbeto namespace 
