/*
 * Collects the fixed layout numbers for the app's views, grouped by screen area: heights, widths,
 * margins and text and icon sizes as floats, animation durations as doubles, one line limit as an
 * int, and a fallback loading image. Because these are const, each value is copied into the using
 * code at compile time, so other assemblies that read them must be rebuilt to pick up a change.
 */
using Peltadex.Mobile;

namespace MobileBullet
{
  	/// <summary>
  	/// Holds only constants and cannot be instantiated. A few values are computed from others, and
  	/// those follow any change to the values they use.
  	/// </summary>
  	public static class ViewConstants
	{
		// Main Display constants
		public const float ViewTitleHeight = 40;
		/// <summary>
		/// The same 10 also appears as ProfilePhotoMargin, which is a separate constant and will
		/// not follow a change here.
		/// </summary>
		public const float ViewMargin = 10;
		public const float ButtonsHeight = 46;

		public const float TickWidth = 34;
		public const float TickHeight = 26;

		public const float ViewTitleTextSize = 22;
        public const float ViewRadius = 4;
		
        public const float LoadingTextSize = 16;
        public const float SpinnerSize = 20;
        /// <summary>
        /// Unlike its neighbours, this is a 0.6 fraction rather than a size.
        /// </summary>
        public const float CellBackgroundSelectedBrightness = 0.6f;

        /// <summary>
        /// BottomBarHeight is computed from this value minus ViewMargin: 50 - 10 = 40. Changing
        /// either one therefore resizes the bottom bar.
        /// </summary>
        public const float NavBarHeight = 50;
        public const float NavBarButtonHeight = 36;
        public const float NavBarButtonWidth = 40;
        public const float NavBarButtonTextSize = 20;
        /// <summary>
        /// NavBarBackIconSize is computed from this value: 36 * 0.4 = 14.4.
        /// </summary>
        public const float NavBarIconSize = 36;
        public const float NavBarTextSize = 20;
        /// <summary>
        /// Follows NavBarIconSize, so resizing the nav bar icons also shrinks or grows the back
        /// icon.
        /// </summary>
        public const float NavBarBackIconSize = NavBarIconSize * 0.4f;
        public const float NavBarButtonOverlayTextSize = 12;

        public const float StatusTextSize = 12;
        public const float StatusHeight = 36;
        /// <summary>
        /// Durations are doubles while sizes are floats; this one is 0.5, against the 0.2 of
        /// TransitionAnimationDuration.
        /// </summary>
        public const double StatusAnimationDuration = 0.5;

        public const float QuickNavTitleTextSize = 20;
        public const float QuickNavInnerMargin = 8;
        public const float QuickNavOuterMargin = 8;
        public const float QuickNavNoItemsTextSize = 16;
        public const float QuickNavListMinRowHeight = 60;
        public const float QuickNavListButtonTextSize = 16;

        public const float BoardInactiveMainTextSize = 24;
        public const float BoardInactiveSubTextSize = 20;
        public const float BoardInactiveSmallTextSize = 16;

        /// <summary>
        /// The group height of 200 stays fixed on its own and is not computed from the 56 button
        /// height below.
        /// </summary>
        public const float HomeViewButtonGroupHeight = 200;
        public const float HomeViewButtonHeight = 56;
        public const float HomeViewButtonTextSize = 22;

        /// <summary>
        /// Photos come in three separate sizes: 64 here, 108 for the profile summary and 50 for
        /// private messages.
        /// </summary>
        public const float ProfilePhotoSize = 64;
        public const float ProfileSummaryPhotoSize = 108;
        public const float ProfilePhotoMargin = 10;
        public const float ProfileAddPhotoBtnHeight = 36;
        public const float ProfileAddPhotoBtnTextSize = 20;

        public const float BoardNavTextSize = 16;
        public const float BoardNavRowHeight = 43;

        public const float TutorialTextSize = 18;
        public const float TutorialBtnHeight = 42;
        public const float TutorialBtnTextSize = 18;

        /// <summary>
        /// The capture button is 100 high and its icon 48 high; the two are set independently.
        /// </summary>
        public const float EditAttachmentsCaptureButtonHeight = 100;
        public const float EditAttachmentsCaptureButtonIconHeight = 48;
        public const float EditAttachmentsCaptureButtonTextSize = 16;

        public const float EditAttachmentsRemoveButtonWidth = 100;
        public const float EditAttachmentsRemoveButtonHeight = 36;
        public const float EditAttachmentsRemoveButtonTextSize = 22;
        public const float EditAttachmentsInstructionTextSize = 20;
        /// <summary>
        /// The thumbnail size of 80 is set separately from the 100 remove-button width beside it.
        /// </summary>
        public const float EditAttachmentsThumbnailSize = 80;

        public const float DoneButtonWidth = 70;
        public const float DoneButtonHeight = 30;

        /// <summary>
        /// Reply, Message bar
        /// </summary>
        public const float BottomBarHeight = NavBarHeight - ViewMargin;
        /// <summary>
        /// The bottom bar height above is computed as 40, and its buttons here are 28 high and 60
        /// wide.
        /// </summary>
        public const float BottomBarTextSize = 16;
        public const float BottomBarButtonHeight = 28;
        public const float BottomBarButtonWidth = 60;
        public const float BottomBarButtonTextSize = 20;
        /// <summary>
        /// This is an int count of lines, not a size, so the comment text is limited to 5 lines.
        /// </summary>
        public const int BottomBarCommentTextMaxLines = 5;

        /// <summary>
        /// The progress text row is 20 high, twice the 10 of the bar itself.
        /// </summary>
        public const float ProgressBarTextHeight = 20;
        public const float ProgressBarHeight = 10;

        /// <summary>
        /// A completable row is at least 42 high, just above its check mark size of 40.
        /// </summary>
        public const float CompletableMinHeight = 42;
        public const float CompletableCheckMarkSize = 40;
        public const float CompletableCornerArrowSize = 12;
        public const float CompletableCornerTextSize = 10;
        public const float CompletableTextSize = 20;

        public const float PrivateMessageProfilePicSize = 50;

        /// <summary>
        /// Equals NavBarHeight at 50 but is defined on its own, so the two do not change together.
        /// </summary>
        public const float AlertViewButtonHeight = 50;

        /// <summary>
        /// Miscellaneous
        /// </summary>
        public const double TransitionAnimationDuration = 0.2;

        // A loading image as a base64-encoded data URL in case we can't load the gif
        public const string LoadingGifImgSrc =
            "data:image/gif;base64,"
            + "/9j/4AAQSkZJRgABAQEAYABgAAD/4QCMRXhpZgAATU0AKgAAAAgABwEaAAUAAAABAAAAYgEb"
            + "AAUAAAABAAAAagEoAAMAAAABAAIAAAExAAIAAAASAAAAclEQAAEAAAABAQAAAFERAAQAAAAB"
            + "AAAAAFESAAQAAAABAAAAAAAAAAAAAABgAAAAAQAAAGAAAAABUGFpbnQuTkVUIHYzLjUuMTAA"
            + "/9sAQwACAQECAQECAgICAgICAgMFAwMDAwMGBAQDBQcGBwcHBgcHCAkLCQgICggHBwoNCgoLDAwM"
            + "DAcJDg8NDA4LDAwM/9sAQwECAgIDAwMGAwMGDAgHCAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwM"
            + "DAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwM/8AAEQgANgA2AwEiAAIRAQMRAf/EAB8AAAEFAQEBAQEB"
            + "AAAAAAAAAAABAgMEBQYHCAkKC//EALUQAAIBAwMCBAMFBQQEAAABfQECAwAEEQUSITFBBhNRYQci"
            + "cRQygZGhCCNCscEVUtHwJDNicoIJChYXGBkaJSYnKCkqNDU2Nzg5OkNERUZHSElKU1RVVldYWVpj"
            + "ZGVmZ2hpanN0dXZ3eHl6g4SFhoeIiYqSk5SVlpeYmZqio6Slpqeoqaqys7S1tre4ubrCw8TFxsfI"
            + "ycrS09TV1tfY2drh4uPk5ebn6Onq8fLz9PX29/j5+v/EAB8BAAMBAQEBAQEBAQEAAAAAAAABAgME"
            + "BQYHCAkKC//EALURAAIBAgQEAwQHBQQEAAECdwABAgMRBAUhMQYSQVEHYXETIjKBCBRCkaGxwQkj"
            + "M1LwFWJy0QoWJDThJfEXGBkaJicoKSo1Njc4OTpDREVGR0hJSlNUVVZXWFlaY2RlZmdoaWpzdHV2"
            + "d3h5eoKDhIWGh4iJipKTlJWWl5iZmqKjpKWmp6ipqrKztLW2t7i5usLDxMXGx8jJytLT1NXW19jZ"
            + "2uLj5OXm5+jp6vLz9PX29/j5+v/aAAwDAQACEQMRAD8A+PrLR8gcVrWmiZxxWppuj5A4rr/h74I/"
            + "4SbxTp9hwpvJ0hUkcZZgo/U0AfQn/BPX/gkH4g/bN0qTxHq+pSeE/BkbmOG7+zedcai4OGWFCQAo"
            + "5Bc5GeADg4+v9S/4N1/hlLpgS08Z+MobsL/rZRbyoT67QinH419z/CT4daf8I/hloXhrS4khsNEs"
            + "orSJVGMhVALH3JyT7k10VAH4Dft7/wDBMrxZ+w7rkE95JHrfhXUZDHZavAhVS3Xy5VP3HxzjJBGc"
            + "E4OPme70bAPFf0Z/t7fC/T/i7+x/4/0jUY0eNNInvoWIGYpoFM0bA9vmQD6EjvX8/eoaHsZgV5FA"
            + "HnV5pGG6UV1N9pGH6UUAdVpWlbgOK6zwpHJomr2l7D8strKkyH0KkEfyqro2nA446V6T8Ffg5q/x"
            + "m8f6X4a0O2+0alqkoijH8KD+J2PZVGST7UAftR+zJ8fdJ/aN+EOleItMuInllhVL2AN89rOBh0I6"
            + "gZyR6jFeg14J+yB+wN4d/ZT05bmG/wBS1LxBcRhbu5+0PFAT3VY1IBXP97Jr3mWITRshLAMMHaxB"
            + "/Mc0AfL/APwVM/ap0v4L/s/6v4Xt7qOXxT4utXsYLZDl4IHG2WZ8fdG0kDOMk8dDX42ajo+ckjrX"
            + "6wftnf8ABKe0+JQ1XxV4Q1TUj4ikDXEllqFw1yl4QM7UkYllb0ySO3FfmX4m8Nz6PqFxaXUMlvc2"
            + "ztFLG4w0bA4II7EGgDzLUdKxJ0orodT07EnSigDZ0S3HHFfod/wRP+FMV3r/AIr8YTxKz2EUem2r"
            + "EfdZ8vIR74VR+NfnxoR+7X61/wDBH3Q1039k5rsIFfUdXuJCf7wUIg/kaAPqqiiigAr8p/8Agrn8"
            + "HLf4e/tKNqtnCkNr4ptFviqrgCYEpIfqSAfxr9WK+Dv+C3mjxnw/4Ev8DzRPdW+e5Xajf0oA/NDV"
            + "rYeb070VY1bHndaKAItEnIxX7Q/8EyLCOw/Yr8HmNQDOk8r+7GZ6KKAPfKKKKACvh7/guBGF+FHg"
            + "mXuuqzL+cP8A9aiigD8v9WnzLjnrRRRQB//Z";
	}
}
