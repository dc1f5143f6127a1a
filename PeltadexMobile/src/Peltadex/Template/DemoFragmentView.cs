using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Android.Views;
using Android.Support.V4.App;

using Peltadex.Mobile;
using Peltadex.Mobile.Droid;



namespace Peltadex.Template
{
   [Activity(Label = "Android Demo Fragment View")]
   public class DemoFragmentView : FragmentActivity
   {
      protected override void OnCreate(Bundle bundle)
      {
         base.OnCreate(bundle);

         // 1 Recommended approach to avoid the Fragment manager error of adding a fragment but not replacing an
         // existing one with the same ID: Always add to a container. Then this is avoided.
         // http://developer.android.com/guide/topics/ui/layout/listview.html
         // http://developer.android.com/guide/topics/ui/declaring-layout.html

         List<string> items = new List<string>();
         items.Add("Item 1");
         items.Add("Item 2");

         LinearLayout layer1 = new LinearLayout(this)
         {
            Orientation = Orientation.Vertical,
            Id = 1234
         };

         ListView list = layer1.AppendView(new ListView(this){Focusable=false});

         list.Adapter = new Peltadex.Mobile.Droid.ListAdapter<string>(this, items,
                                                                         (s, i, v, p) =>
                                                                         {
                                                                            // Each row gets a fixed minimum height of 100 pixels
                                                                            // and fills the list width.
                                                                            AbsListView.LayoutParams parms = new AbsListView.LayoutParams(AbsListView.LayoutParams.MatchParent,AbsListView.LayoutParams.WrapContent);
                                                                            FrameLayout view = new FrameLayout(this)
                                                                            {
                                                                               Tag=items[i],              // use tag as a key for fragment manager
                                                                               LayoutParameters = parms,
                                                                               Clickable=true,
                                                                            };
                                                                            view.SetMinimumHeight(100);
                                                                            // A new retained fragment is added each time the
                                                                            // adapter builds a row, and nothing removes it.
                                                                            Android.Support.V4.App.Fragment list_fragment = new DemoFragment(items[i]){RetainInstance = true};                      // leaks, but ShowDemoView in list item example does not leak (keeps reference to the fragments)
                                                                            // The fragment has no container; it is linked to its
                                                                            // row only by sharing the row's tag.
                                                                            SupportFragmentManager.BeginTransaction().Add(list_fragment, (string)view.Tag).Commit();         // <-- As above comment, connect fragment manager with its view instance via its tag
                                                                            return view;
                                                                         });


         using(Android.Support.V4.App.FragmentTransaction trans = this.SupportFragmentManager.BeginTransaction())
         {
            Android.Support.V4.App.Fragment frag = new DemoFragment("Fragment 0");
            // The fragment goes into layer1, which becomes the content view below, so the
            // container exists once the transaction runs.
            trans.Add(layer1.Id, frag, "Frag0");
            trans.Commit();
         }

         // The transaction is committed before this call, but commits run asynchronously, so the
         // container is in place in time.
         SetContentView(layer1);
      }
   }
}
