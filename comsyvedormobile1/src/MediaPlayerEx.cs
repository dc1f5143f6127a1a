/*
 * Lets a MediaController drive a MediaPlayer directly, allowing pause and seeking in both
 * directions.
 */
using Android.Media;
using Android.Widget;

namespace com.syvedor.mobile1
    {
    class MediaPlayerEx : MediaPlayer, MediaController.IMediaPlayerControl
    {
        // IMediaPlayerControl
        public bool CanPause(){return true;}
        public bool CanSeekBackward(){return true;}
        public bool CanSeekForward(){return true;}
        /// <summary>
        /// Integer percent of playback position: 30000 of 120000 ms gives 25.
        /// </summary>
        public int BufferPercentage{get{return CurrentPosition*100/Duration;}}
    }
}
