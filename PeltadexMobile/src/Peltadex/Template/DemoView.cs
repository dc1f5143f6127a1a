using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using Peltadex.Mobile;


namespace Peltadex.Template
{
   [Activity(Label = "Android Demo View")]
   public class DemoView : Activity
   {
      private LumpOData m_lump;
      private string m_simple_data;
      private System.Timers.Timer m_timer;

      protected override void OnCreate(Bundle bundle)
      {
         base.OnCreate(bundle);

         SetContentView(Android.Resource.Layout.SelectDialogSingleChoice);      // Single choice list item layout

         // 1. LUMP OF DATA: Restore any retained state or configuration data from a configuration change (e.g. landscape - portrait).
         LumpOData lump = LastNonConfigurationInstance as LumpOData;
         // A retained lump survives rotation with its counters intact; otherwise a fresh one
         // starts at zero.
         m_lump = lump ?? new LumpOData();

         // 2. SIMPLE DATA: View state (e.g. any user input saved in 'UI' class members)
         m_simple_data = bundle != null ? bundle.GetString("some_data") : "Simple Data";

         // 3. DATA YOU SAVE FOR LATER USE (pseudo stateful)
         ISharedPreferences prefs = GetPreferences(FileCreationMode.Private);
         // The persisted counter overrides whatever the retained lump held, so preferences win
         // after a rotation too.
         m_lump.m_int = prefs.GetInt("m_int", 0);

         // The timer starts disabled and only runs between OnResume and OnPause, so no ticks fire
         // while the activity is hidden.
         m_timer = new System.Timers.Timer                      // For physics loop simulation
         {
            AutoReset = true,
            Interval = 10.0,
            Enabled = false
         };
         // Elapsed fires on a pool thread, not the UI thread, so HogTheCpu must not touch views.
         m_timer.Elapsed += (s, a) => {HogTheCpu();};
      }


      protected override void OnDestroy()
      {
         base.OnDestroy();
         // Only the reference is dropped; a lump already handed to
         // OnRetainNonConfigurationInstance still reaches the next instance.
         m_lump = null;
      }


      protected override void OnSaveInstanceState(Bundle outState)       // called when the view is 'hidden'
      {
         base.OnSaveInstanceState(outState);
         // The key must match the one read in OnCreate or the value is lost on recreation.
         outState.PutString("some_data", m_simple_data);
      }


      public override Java.Lang.Object OnRetainNonConfigurationInstance()
      {
         // The returned object becomes LastNonConfigurationInstance in the recreated activity.
         return m_lump;
      }


      protected override void OnStart()
      {
         base.OnStart();
      }

      protected override void OnRestart()
      {
         base.OnRestart();
      }

      protected override void OnStop()
      {
         base.OnStop();
      }

      protected override void OnResume()
      {
         base.OnResume();
         m_timer.Enabled = true;
      }

      protected override void OnPause()
      {
         base.OnPause();
         // The timer is stopped before the counter is written, so no tick changes it mid-save.
         m_timer.Enabled = false;

         ISharedPreferences prefs   = GetPreferences(FileCreationMode.Private);
         ISharedPreferencesEditor ed = prefs.Edit();
         ed.PutInt("m_int", m_lump.m_int);
         // Commit writes synchronously, so the value is on disk before the activity can be killed.
         ed.Commit();
      }

      protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
      {
         if(resultCode == Result.Canceled)
            Toast.MakeText(this, "The called activity was cancelled or crashed", ToastLength.Long).Show();
      }


      private void HogTheCpu()
      {
         // Simulate cpu hog. The loop is limited to 10,000 iterations per tick.
         double d = m_lump.m_double;
         // With d starting at 0 each step gives 2d - 1, so d runs -1, -3, -7 and soon overflows to
         // negative infinity.
         for(int i = 0; i != 10000; i++)
            d = d + (d - 1.0);

         m_lump.m_double = d;
         m_lump.m_int++;
      }


      // Any data that needs to be retained through configuration changes such as landscape - portrait is saved here
      private class LumpOData : Java.Lang.Object
      {
         public int m_int;
         public double m_double;
      }
   }
}
