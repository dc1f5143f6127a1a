/*
 * Lists the board's possible states; the members take the values 0 to 7 in the listed order.
 */
namespace MobileBullet
{
	public enum MBBoardState
	{
		EulaNotAccepted,
		Offline,
		AppVersionTooOld,
		BoardNotChosen,
		BoardNotLoaded,
		BoardNotStarted,
		BoardHasEnded,
        BoardIsVisible
	}
}
