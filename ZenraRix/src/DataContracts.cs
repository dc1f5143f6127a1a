namespace ZenraRix {
    #region Enumerations
    /// <summary>
    /// How the moderator profile is shown
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Namespace = "mbws")]
    public enum ModeratorProfileSetting {

        /// <summary>
        /// "Show to respondents and everyone else"
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Visible = 1,

        /// <summary>
        /// Show the photo only
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        PhotoOnly = 2,

        /// <summary>
        /// Hidden
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Hidden = 3,
    }
    /// <summary>
    /// How a respondent is told about a new message. As in the other contract enums here,
    /// EnumMember is given no Value, so the member name itself is exchanged with the service.
    /// Renaming a member changes what is sent and received, while renumbering changes only the
    /// integer seen in code. Numbering starts at 1, so a field left at
    /// default(NewMessageNotificationTypes) holds 0, which matches no named member. Such a value
    /// fails to serialize rather than silently meaning None.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Namespace = "mbws")]
    public enum NewMessageNotificationTypes {

        /// <summary>
        /// No new message notify for respondent
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        None = 1,

        /// <summary>
        /// "Email" notify for respondent
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Email = 2,

        /// <summary>
        /// "Private Message" notify for respondent
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        PrivateMessage = 3,
    }
    /// <summary>
    /// Poll types
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Namespace = "mbws")]
    public enum PollTypes {

        /// <summary>
        /// Single selection
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        SingleSelection = 1,

        /// <summary>
        /// Multiple selection
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        MultipleSelection = 2,

        /// <summary>
        /// Agreement
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Agreement = 3,
    }
    /// <summary>
    /// Product types
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Namespace = "mbws")]
    public enum ProductTypes {

        /// <summary>
        /// Bulletin Boards
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        BulletinBoards = 1,

        /// <summary>
        /// Bulletin Boards [1-10 days]
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        BBDays1to10 = 2,

        /// <summary>
        /// Bulletin Boards [11+ days]
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        BBDays11plus = 3,
    }
    /// <summary>
    /// Profile field types
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Namespace = "mbws")]
    public enum ProfileFieldTypes {

        /// <summary>
        /// Text
        /// </summary>
        [System.ComponentModel.DescriptionAttribute("Text")]
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Text = 1,

        /// <summary>
        /// PredefinedValue
        /// </summary>
        [System.ComponentModel.DescriptionAttribute("Predefined values")]
        [System.Runtime.Serialization.EnumMemberAttribute()]
        PredefinedValues = 3,
    }
    /// <summary>
    /// Profile field visibility settings
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Namespace = "mbws")]
    public enum ProfileFieldVisibilitySettings {

        /// <summary>
        /// Everyone
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        [System.ComponentModel.DescriptionAttribute("Everyone")]
        Everyone = 1,

        /// <summary>
        /// Moderators and Observers
        /// </summary>
        [System.ComponentModel.DescriptionAttribute("Moderators and Observers")]
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ModeratorsAndObservers = 2,

        /// <summary>
        /// Moderators only
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        [System.ComponentModel.DescriptionAttribute("Moderators Only")]
        ModeratorsOnly = 3,

        /// <summary>
        /// Disabled
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Disabled = 4,
    }
    /// <summary>
    /// How to display profile settings
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Namespace = "mbws")]
    public enum ProfileSettings {

        /// <summary>
        /// Enabled
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        [System.ComponentModel.DescriptionAttribute("Public")]
        Enabled = 1,

        /// <summary>
        /// Disabled
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        [System.ComponentModel.DescriptionAttribute("Disabled")]
        Disabled = 2,

        /// <summary>
        /// Only moderators can see
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        [System.ComponentModel.DescriptionAttribute("Moderators Only")]
        Private = 3,
    }
    /// <summary>
    /// Project versions
    /// </summary>
    public enum ProjectVersions {

        /// <summary>
        /// This enum carries no DataContract attribute, so it is not placed in the "mbws" contract
        /// namespace the other enums share. Its members also have no EnumMember markers. Numbering
        /// starts at 1, so the default value 0 names no version.
        /// </summary>
        Version1 = 1,

        /// <summary>
        /// The values run upward, so Version2 &gt; Version1 holds. Any code comparing versions by
        /// magnitude relies on new versions getting larger numbers.
        /// </summary>
        Version2 = 2,
    }
    /// <summary>
    /// Question types
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Namespace = "mbws")]
    public enum QuestionTypes {

        /// <summary>
        /// The Description text is a display label only and is separate from the exchanged name.
        /// Editing "Text" here changes what the user sees, while renaming the member changes the
        /// contract value.
        /// </summary>
        [System.ComponentModel.DescriptionAttribute("Text")]
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Text = 1,

        /// <summary>
        /// Webcam and Video are distinct kinds with their own values 2 and 3. Code that treats
        /// recorded media alike has to test for both.
        /// </summary>
        [System.ComponentModel.DescriptionAttribute("Webcam")]
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Webcam = 2,

        /// <summary>
        /// As with the other members, the integer is fixed explicitly. Reordering the declarations
        /// therefore changes neither the stored numbers nor the exchanged names.
        /// </summary>
        [System.ComponentModel.DescriptionAttribute("Video")]
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Video = 3,

        /// <summary>
        /// Whiteboard and FlexWhiteboard are two separate question kinds with values 4 and 5. A
        /// check for whiteboard questions has to name both members if both are meant.
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        [System.ComponentModel.DescriptionAttribute("Whiteboard")]
        Whiteboard = 4,

        /// <summary>
        /// The label shown is "Whiteboard 2.0", but the name exchanged with the service is
        /// FlexWhiteboard. Changing the label is a display change only. Renaming the member breaks
        /// agreement with the service's contract.
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        [System.ComponentModel.DescriptionAttribute("Whiteboard 2.0")]
        FlexWhiteboard = 5,
    }
    /// <summary>
    /// Filter condition
    /// </summary>
    public enum RespondentFilterGlobalOperators {

        /// <summary>
        /// Or
        /// </summary>
        [System.ComponentModel.DescriptionAttribute("any condition")]
        OR = 1,

        /// <summary>
        /// And
        /// </summary>
        [System.ComponentModel.DescriptionAttribute("all conditions")]
        AND = 2,
    }
    /// <summary>
    /// User Role
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Namespace = "mbws")]
    public enum RoleTypes {

        /// <summary>
        /// Moderator
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Moderator = 1,

        /// <summary>
        /// Observer
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Observer = 2,

        /// <summary>
        /// Respondent
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Respondent = 3,

        /// <summary>
        /// System Administrator
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        System = 4,
    }
    /// <summary>
    /// The types of shapes that can make up a drawing
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Namespace = "mbws")]
    public enum WhiteboardShapeTypes {

        /// <summary>
        /// Line - used for drawing lines.
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Line = 1,

        /// <summary>
        /// Rectangle
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Rectangle = 2,

        /// <summary>
        /// Circle
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Circle = 3,

        /// <summary>
        /// Triangle
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Triangle = 4,

        /// <summary>
        /// Polygon
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Polygon = 5,

        /// <summary>
        /// Freehand
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Freehand = 6,

        /// <summary>
        /// Highlighter
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Highlighter = 7,

        /// <summary>
        /// Text
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Text = 8,

        /// <summary>
        /// TLFText
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        TLFText = 9,

        /// <summary>
        /// Stamp
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Stamp = 10,

        /// <summary>
        /// Tick
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Tick = 11,

        /// <summary>
        /// Cross
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Cross = 12,

        /// <summary>
        /// Wedge
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Wedge = 13,

        /// <summary>
        /// Image - used for drawing image.
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Image = 14,
    }
    #endregion
}
