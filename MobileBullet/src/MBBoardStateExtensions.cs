/*
 * Returns true only for BoardNotStarted, BoardHasEnded or BoardIsVisible; every other state gives
 * false.
 */
namespace MobileBullet {
public static class MBBoardStateExtensions {
	public static bool BoardIsLoaded( this MBBoardState state ) {
		return state == MBBoardState.BoardNotStarted || state == MBBoardState.BoardHasEnded || state == MBBoardState.BoardIsVisible;
	}
}
}
