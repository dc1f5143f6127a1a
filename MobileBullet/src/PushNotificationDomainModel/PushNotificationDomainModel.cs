/*
 * Defines the push notification vocabulary: deployment modes, the application identifier, action
 * names, payload field keys and push providers.
 */
using System;

namespace PushNotificationDomainModel
{
    public enum ApplicationDeploymentModes
    {
        Release, 
        Development,
    }

    public enum ApplicationIdentifiers
    {
        /// <summary>
        /// With a single member, this identifier has the value 0, which is also the enum's default.
        /// </summary>
        SyveDorMobileBulletinBoard
    }

    public static class PushNotificationActions
    {
        public const string ViewHome = "ViewHome";
        public const string ViewQuestion = "ViewQuestion";
        public const string ViewPrivateMessage = "ViewPrivateMessage";
    }

    public static class PushNotificationFields
    {
        /// <summary>
        /// Alert, badge and sound use lowercase keys, while the custom fields below use the same
        /// short keys as HttpQueryString.
        /// </summary>
        public const string Alert = "alert";
        public const string Badge = "badge";
        public const string Sound = "sound";
        public const string Action = "action";
        public const string QuestionId = "qid";
        public const string MessageId = "mid";
        /// <summary>
        /// "pmid" is its own key, separate from the "mid" used by MessageId.
        /// </summary>
        public const string PrivateMessageId = "pmid";
        public const string Hashkey = "hkey";
    }

    /// <summary>
    /// The four providers take the values 0 to 3 in order, so Apple is the default value.
    /// </summary>
    public enum PushProviders
    {
        Apple,
        Google,
        Microsoft,
        ResearchInMotion
    }
}
