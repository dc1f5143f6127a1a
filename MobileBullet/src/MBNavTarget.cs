/*
 * Describes one navigation destination: each static factory builds a target from a view id string
 * and fills in the parameters that view needs. The typed properties read and write those
 * parameters by property name through the string-keyed GetParm and SetParm. Nav pushes these
 * targets on the AppBase navigation stack. There, HasNavBar decides which entries PopStackToNavbar
 * keeps, and ScrollPosition holds the scroll offset saved when a view is left.
 */
using System;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using Peltadex.Mobile;
using ZenraRix;

namespace MobileBullet {
/// <summary>
/// KnownType lists Vector2 and EditableMessage so that DataContractSerializer accepts them where a
/// declared type does not name them, as with the ScrollPosition and EditableMessage values set
/// through SetParm.
/// </summary>
[DataContract, KnownType(typeof(Vector2)), KnownType( typeof( EditableMessage ) )]
class MBNavTarget : NavTarget {
	/// <summary>
	/// The constructor is private, so targets come only from the factories below. Their view id is
	/// what Nav.NavForward compares against the stack top to avoid pushing the same view twice.
	/// </summary>
	MBNavTarget( string viewId ) : base(viewId) {
	}

	public string Hashkey {
		// The lambda is taken as an expression tree, so writing x => x.Hashkey inside Hashkey's
		// own getter builds a tree rather than calling the getter again.
		get { return GetParm( x => x.Hashkey ); }
		set { SetParm(x => x.Hashkey, value); }
	}

	public int QuestionId {
		get { return GetParm( x => x.QuestionId ); }
		set { SetParm(x => x.QuestionId, value); }
	}

	public int MessageId {
		get { return GetParm( x => x.MessageId ); }
		set { SetParm(x => x.MessageId, value); }
	}

	public int ParticipantId {
		get { return GetParm( x => x.ParticipantId ); }
		set { SetParm(x => x.ParticipantId, value); }
	}

	public int TargetMessageId
	{
		get { return GetParm(x => x.TargetMessageId); }
		set { SetParm(x => x.TargetMessageId, value); }
	}

	public int OtherParticipantId {
		get { return GetParm( x => x.OtherParticipantId ); }
		set { SetParm(x => x.OtherParticipantId, value); }
	}

	public bool MessageIsPending {
		get { return GetParm( x => x.MessageIsPending ); }
		set { SetParm(x => x.MessageIsPending, value); }
	}

	internal EditableMessage EditableMessage {
		get { return GetParm( x => x.EditableMessage ); }
		set { SetParm(x => x.EditableMessage, value); }
	}

	public string AttachmentUrl { 
		get { return GetParm(x => x.AttachmentUrl); }
		set { SetParm(x => x.AttachmentUrl, value); }
	}

	public MediaFileTypes AttachmentType {
		get { return GetParm(x => x.AttachmentType); }
		set { SetParm(x => x.AttachmentType, value); }
	}

	public int ProfileFieldId {
		get { return GetParm(x => x.ProfileFieldId); }
		set { SetParm(x => x.ProfileFieldId, value); }
	}

	public Peltadex.Mobile.Vector2 ScrollPosition {
		get { return GetParm(x => x.ScrollPosition); }
		set { SetParm(x => x.ScrollPosition, value); }
	}

	// view params
	public bool ErrorInLogIn {
		get { return GetParm(x => x.ErrorInLogIn); }
		set { SetParm(x => x.ErrorInLogIn, value); }
	}

	public bool HasNavBar {
		// Only HasNavBar and Username check HasParm first, so a target whose factory never set
		// them reads false or String.Empty. The private setter means only the factories in this
		// class set the flag.
		get { return HasParm(x => x.HasNavBar) ? GetParm( x => x.HasNavBar ) : false; }
		private set { SetParm(x => x.HasNavBar, value); }
	}

	public string Username {
		get { return HasParm(x => x.Username) ? GetParm( x => x.Username ) : String.Empty; }
		set { SetParm(x => x.Username, value); }
	}

	#region Member functions that use the Reflect class to translate the expressions passed by the compiler into member names

	/// <summary>
	/// Each overload keys the parameter by the member name taken from the lambda, so x =&gt;
	/// x.QuestionId and the QuestionId property share one entry.
	/// </summary>
	public bool HasParm<Ret>( Expression<Func<MBNavTarget, Ret>> returnProperty ) {
		return HasParm( Reflect<MBNavTarget>.MemberName( returnProperty ) );
	}

	public void RemoveParm<Ret>( Expression<Func<MBNavTarget, Ret>> returnProperty ) {
		this.RemoveParm( Reflect<MBNavTarget>.MemberName( returnProperty ) );
	}

	public Ret GetParm<Ret>( Expression<Func<MBNavTarget, Ret>> returnProperty ) {
		return GetParm<Ret>( Reflect<MBNavTarget>.MemberName( returnProperty ) );
	}

	/// <summary>
	/// Ret only fixes which property the lambda names; the value is forwarded as T, which the
	/// compiler infers from the argument separately from the property's type.
	/// </summary>
	public void SetParm<Ret, T>( Expression<Func<MBNavTarget, Ret>> returnProperty, T value ) {
		SetParm<T>( Reflect<MBNavTarget>.MemberName( returnProperty ), value );
	}

	#endregion

	public static MBNavTarget HomeView() {
		return new MBNavTarget( "Home" ) { HasNavBar = true };
	}

	public static MBNavTarget BoardNotStartedView() {
		return new MBNavTarget( "BoardNotStarted" );
	}

	public static MBNavTarget EulaView() {
		return new MBNavTarget( "Eula" );
	}

	public static MBNavTarget OfflineView() {
		return new MBNavTarget( "Offline" );
	}

	public static MBNavTarget BoardLoadingView() {
		return new MBNavTarget( "BoardLoading" );
	}

	public static MBNavTarget LoggingInView() {
		return new MBNavTarget( "LoggingIn" );
	}

	public static MBNavTarget NoUserView( string username = "", bool errorInLogin = false ) {
		return new MBNavTarget( "NoUser" ) { Username = username, ErrorInLogIn = errorInLogin };
	}

	public static MBNavTarget BoardClosedView() {
		return new MBNavTarget( "BoardClosed" );
	}

	public static MBNavTarget UpdateAppView() {
		return new MBNavTarget( "UpdateApp" );
	}

	public static MBNavTarget TutorialView() {
		return new MBNavTarget( "Tutorial" );
	}

	public static MBNavTarget ToDoView() {
		return new MBNavTarget( "ToDo" );
	}

	public static MBNavTarget ActivityView() {
		return new MBNavTarget( "Activity" );
	}

	public static MBNavTarget NotificationsView() {
		return new MBNavTarget( "Notifications" );
	}

	public static MBNavTarget PrivateMessagesView() {
		return new MBNavTarget( "PrivateMessages" );
	}

	public static MBNavTarget BoardNavView() {
		// ScrollPosition starts as Vector2.Empty. Nav.NavForward overwrites it with the view's
		// scroll offset when navigating away from a scrollable view.
		return new MBNavTarget( "BoardNavigation" ) { ScrollPosition = Peltadex.Mobile.Vector2.Empty, HasNavBar = true };
	}

	public static MBNavTarget QuestionView( int questionId ) {
		return new MBNavTarget( "Question" ) { QuestionId = questionId, ScrollPosition = Peltadex.Mobile.Vector2.Empty, HasNavBar = true };
	}

	/// <summary>
	/// Nav.GoToQuestion picks this overload unless targetMessageId is -1; the one-argument version
	/// leaves TargetMessageId unset.
	/// </summary>
	public static MBNavTarget QuestionView( int questionId, int targetMessageId ) {
		return new MBNavTarget( "Question" ) { QuestionId = questionId, TargetMessageId = targetMessageId, ScrollPosition = Peltadex.Mobile.Vector2.Empty, HasNavBar = true};
	}

	public static MBNavTarget CommentReplyView( int messageId, bool isPending) {
		return new MBNavTarget( "CommentReply" ) { MessageId = messageId, MessageIsPending = isPending, ScrollPosition = Peltadex.Mobile.Vector2.Empty, HasNavBar = true};
	}

	public static MBNavTarget ConversationView( int otherParticipantId ) {
		return new MBNavTarget( "Conversation" ) { OtherParticipantId = otherParticipantId, HasNavBar = true};
	}

	public static MBNavTarget EditAttachmentsView( EditableMessage editableMessage ) {
		return new MBNavTarget( "EditAttachments" ) { EditableMessage = editableMessage };
	}

	public static MBNavTarget ViewAttachmentView(String attachmentUrl, MediaFileTypes attachmentType) {
		return new MBNavTarget("ViewAttachment") {
			AttachmentUrl = attachmentUrl,
			AttachmentType = attachmentType
		};
	}

	public static MBNavTarget EditProfileFieldView(int profileFieldId) {
		return new MBNavTarget("EditProfileField") { ProfileFieldId = profileFieldId };
	}

	public static MBNavTarget ProfileView() {
		return new MBNavTarget( "Profile" ) { HasNavBar = true};
	}

	public static MBNavTarget ViewProfileSummary( int participantId ) {
		return new MBNavTarget( "ProfileSummary" ) { ParticipantId = participantId, HasNavBar = true};
	}
}
}
