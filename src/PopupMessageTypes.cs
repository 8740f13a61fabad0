/// <summary>
/// The kinds of message the mail bird brings on the map.
/// </summary>
public enum PopupMessageTypes
{
	none = 0,
	msg_FirstInvitation,
	msg_FirstInvitationRemaind,
	msg_NewInviation,
	msg_FinishedInviation
}
