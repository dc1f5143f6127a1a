// Stands in for Android's main-thread Looper and MessageQueue: one thread runs posted work in time order,
// and a SynchronizationContext on it brings Task continuations back to it. Handler, View.Post,
// Activity.RunOnUiThread, timers and worker threads all post here.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Android.Host
{
   internal static class MainLoop
   {
      private sealed class Item
      {
         public long Due;
         public long Seq;
         public Action Work;
      }

      private static readonly object s_lock = new object();
      private static readonly List<Item> s_queue = new List<Item>();
      private static readonly Stopwatch s_clock = Stopwatch.StartNew();
      private static long s_seq;
      private static long s_lastBusy;
      private static bool s_running;
      private static bool s_busy;
      private static Thread s_thread;

      public static long Now { get { return s_clock.ElapsedMilliseconds; } }
      public static bool IsMainThread { get { return Thread.CurrentThread == s_thread; } }
      public static Thread Thread { get { return s_thread; } }

      public static void Start()
      {
         lock(s_lock)
         {
            if(s_thread != null)
               return;
            s_running = true;
            s_thread = new Thread(Run) { Name = "main", IsBackground = true };
         }
         s_thread.Start();
      }

      /// <summary>Stops the loop; work still queued is dropped.</summary>
      public static void Stop()
      {
         Thread t;
         lock(s_lock)
         {
            if(s_thread == null)
               return;
            s_running = false;
            Monitor.PulseAll(s_lock);
            t = s_thread;
         }
         if(t != Thread.CurrentThread)
            t.Join();
         lock(s_lock)
         {
            s_queue.Clear();
            s_thread = null;
         }
      }

      /// <summary>Queues work; work posted while no loop runs (the app's process has ended) is dropped.</summary>
      public static void Post(Action work, long delayMillis)
      {
         lock(s_lock)
         {
            if(s_thread == null)
               return;
            var item = new Item { Due = Now + Math.Max(0, delayMillis), Seq = s_seq++, Work = work };
            int i = s_queue.Count;
            while(i > 0 && s_queue[i - 1].Due > item.Due)
               i--;
            s_queue.Insert(i, item);
            s_lastBusy = Now;
            Monitor.PulseAll(s_lock);
         }
      }

      /// <summary>Runs work on the main thread and waits for it; exceptions come back to the caller.</summary>
      public static T Invoke<T>(Func<T> work)
      {
         if(IsMainThread || s_thread == null)
            return work();
         T result = default(T);
         Exception error = null;
         using(var done = new ManualResetEventSlim())
         {
            Post(() =>
            {
               try { result = work(); }
               catch(Exception e) { error = e; }
               finally { done.Set(); }
            }, 0);
            done.Wait();
         }
         if(error != null)
            System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
         return result;
      }

      /// <summary>
      /// Waits until nothing has been posted or run for quietMillis and no delayed work falls due within
      /// it; false if that does not happen within timeoutMillis.
      /// </summary>
      public static bool WaitIdle(int quietMillis, int timeoutMillis)
      {
         long end = Now + timeoutMillis;
         lock(s_lock)
         {
            while(true)
            {
               long now = Now;
               bool pending = s_busy || (s_queue.Count != 0 && s_queue[0].Due <= now + quietMillis);
               if(!pending && now - s_lastBusy >= quietMillis)
                  return true;
               if(now >= end)
                  return false;
               Monitor.Wait(s_lock, 20);
            }
         }
      }

      private static void Run()
      {
         SynchronizationContext.SetSynchronizationContext(new MainThreadContext());
         while(true)
         {
            Item next = null;
            lock(s_lock)
            {
               while(s_running)
               {
                  long now = Now;
                  if(s_queue.Count != 0 && s_queue[0].Due <= now)
                  {
                     next = s_queue[0];
                     s_queue.RemoveAt(0);
                     s_busy = true;
                     break;
                  }
                  Monitor.Wait(s_lock, s_queue.Count == 0 ? 1000 : (int)Math.Min(1000, s_queue[0].Due - now));
               }
               if(next == null)
                  return;
            }
            try
            {
               next.Work();
            }
            catch(Exception e)
            {
               Device.ReportError(e);
            }
            finally
            {
               lock(s_lock)
               {
                  s_busy = false;
                  s_lastBusy = Now;
                  Monitor.PulseAll(s_lock);
               }
            }
         }
      }

      private sealed class MainThreadContext : SynchronizationContext
      {
         public override void Post(SendOrPostCallback d, object state) { MainLoop.Post(() => d(state), 0); }
         public override void Send(SendOrPostCallback d, object state) { MainLoop.Invoke<object>(() => { d(state); return null; }); }
         public override SynchronizationContext CreateCopy() { return this; }
      }
   }
}
