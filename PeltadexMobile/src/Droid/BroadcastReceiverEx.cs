using System;

using Android.Content;


namespace Peltadex.Mobile.Droid
{
   // Android persists broadcast receivers declared in the manifest, whether or not
   // the broadcast receiver is registered with the context.
   // That means that once registered the receiver is always instantiated when the broadcast
   // is sent, irrespective of the app being active.
   public class BroadcastReceiverEx : BroadcastReceiver
   {
      /// <summary>
      /// Carries the receiver's callback arguments unchanged to event subscribers.
      /// </summary>
      public class ReceiveEventArgs : EventArgs
      {
         public Context Context {get; private set;}
         public Intent Intent   {get; private set;}

         internal ReceiveEventArgs(Context ctx, Intent intent)
         {
            Context = ctx;
            Intent  = intent;
         }
      };

      public event EventHandler<ReceiveEventArgs> Receive;

      public override void OnReceive(Context context, Intent intent)
      {
         // With no subscribers the broadcast is silently dropped.
         if(Receive !=  null)
            Receive(this, new ReceiveEventArgs(context, intent));
      }
   };
}
