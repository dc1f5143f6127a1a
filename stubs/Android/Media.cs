// Stand-in for Mono.Android's Android.Media: the MediaPlayer as Android's state machine (idle, initialized,
// preparing, prepared, started, paused, stopped, end). Preparing checks that the source can be opened
// (file, content or http); there is no decoder or sound, so the duration is unknown and the position is
// the time played.
using System;
using System.Diagnostics;
using System.Net.Http;
using Android.Host;

namespace Android.Media
{
   /// <summary>
   /// Mimics Android's MediaPlayer states without any playback: preparing only tests that the
   /// source opens, so nothing ever completes and Duration stays unknown.
   /// </summary>
   public enum MediaError
   {
      Unknown = 1,
      ServerDied = 100,
   }

   public enum Stream
   {
      VoiceCall = 0,
      System = 1,
      Ring = 2,
      Music = 3,
   }

   public class MediaPlayer : Java.Lang.Object
   {
      private enum State { Idle, Initialized, Preparing, Prepared, Started, Paused, Stopped, Error, End }

      private State m_state = State.Idle;
      private string m_source;
      private int m_position;
      private readonly Stopwatch m_playing = new Stopwatch();

      public event EventHandler Prepared;
      public event EventHandler<ErrorEventArgs> Error;

      public class ErrorEventArgs : EventArgs
      {
         public ErrorEventArgs(MediaError what, int extra) { What = what; Extra = extra; }
         public MediaError What { get; private set; }
         public int Extra { get; private set; }
         public bool Handled { get; set; }
      }

      private void Require(string call, params State[] allowed)
      {
         if(Array.IndexOf(allowed, m_state) < 0)
            throw new Java.Lang.IllegalStateException(call + " called in state " + m_state);
      }

      /// <summary>
      /// The stream type is ignored and only the state is checked, where Android would route later
      /// playback to that stream.
      /// </summary>
      public void SetAudioStreamType(Stream streamtype) { Require("setAudioStreamType", State.Idle, State.Initialized, State.Stopped, State.Prepared, State.Started, State.Paused); }

      public void SetDataSource(string path)
      {
         Require("setDataSource", State.Idle);
         m_source = path;
         m_state = State.Initialized;
      }

      /// <summary>Opens the source on a worker thread; Prepared or Error follows on the main thread.</summary>
      public void PrepareAsync()
      {
         Require("prepareAsync", State.Initialized, State.Stopped);
         m_state = State.Preparing;
         string source = m_source;
         System.Threading.Tasks.Task.Run(() =>
         {
            bool ok;
            try
            {
               Uri u;
               if(Uri.TryCreate(source, UriKind.Absolute, out u) && (u.Scheme == "http" || u.Scheme == "https"))
                  using(var http = new HttpClient())
                  using(var resp = http.GetAsync(u, HttpCompletionOption.ResponseHeadersRead).Result)
                     ok = resp.IsSuccessStatusCode;
               else if(u != null && u.Scheme == "content")
                  using(Android.App.Application.Context.ContentResolver.OpenInputStream(Android.Net.Uri.Parse(source))) ok = true;
               else
                  ok = System.IO.File.Exists(u != null && u.IsFile ? u.LocalPath : source);
            }
            catch(Exception)
            {
               ok = false;
            }
            MainLoop.Post(() =>
            {
               if(m_state != State.Preparing)
                  return;
               if(ok)
               {
                  m_state = State.Prepared;
                  if(Prepared != null)
                     Prepared(this, EventArgs.Empty);
               }
               else
               {
                  m_state = State.Error;
                  // Nothing here reads Handled or reports completion, while Android calls its
                  // completion listener after an error that the error listener does not handle.
                  if(Error != null)
                     Error(this, new ErrorEventArgs(MediaError.Unknown, -1004));
               }
            }, 0);
         });
      }

      public void Start()
      {
         Require("start", State.Prepared, State.Started, State.Paused);
         m_state = State.Started;
         m_playing.Start();
      }

      public void Pause()
      {
         Require("pause", State.Started, State.Paused);
         m_state = State.Paused;
         m_playing.Stop();
      }

      public void Stop()
      {
         Require("stop", State.Prepared, State.Started, State.Paused, State.Stopped);
         m_state = State.Stopped;
         m_playing.Reset();
         m_position = 0;
      }

      public void SeekTo(int msec)
      {
         Require("seekTo", State.Prepared, State.Started, State.Paused);
         m_position = msec;
         m_playing.Reset();
         if(m_state == State.Started)
            m_playing.Start();
      }

      public void Release()
      {
         m_state = State.End;
         m_playing.Stop();
      }

      public bool IsPlaying { get { return m_state == State.Started; } }
      /// <summary>
      /// Grows without end while started; Android stops at the media's end.
      /// </summary>
      public int CurrentPosition { get { return m_position + (int)m_playing.ElapsedMilliseconds; } }
      /// <summary>-1: not known (nothing decodes the media here), as Android reports for live streams.</summary>
      public int Duration { get { return -1; } }
   }

   public class ThumbnailUtils : Java.Lang.Object
   {
      /// <summary>Null, as Android gives when it cannot decode the video; no video decoder exists here.</summary>
      public static Android.Graphics.Bitmap CreateVideoThumbnail(string filePath, Android.Provider.ThumbnailKind kind) { return null; }
   }
}
