/*
 * Shows an editor for a single profile field, using either a multi-line text box or a
 * single-choice list depending on the model's FieldDisplayMethod. User input goes into the model's
 * FieldData: the text as a string, or the tapped list position as an int. UpdateUI reads FieldData
 * back with the matching cast, so the model must keep that type for the chosen mode. The Send
 * button starts disabled, follows SendButtonEnabled through the model's change event and each
 * update, and calls ActionSend when tapped.
 */
using System;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using Peltadex.Mobile.Droid;
using MobileBullet;

namespace com.syvedor.mobile1 {

  public class EditProfileFieldView : ViewBase<EditProfileFieldViewModel> {

    protected override View CreateUI(Android.Content.Context ctx) {
      var root = new RelativeLayout(ctx) { LayoutParameters = ViewExtn.FillFill() };
      root.SetBackgroundDrawable(Gui.Bkgd(ctx));

      //nav bar
      var navbar = root.AppendView(Gui.NavBar(ctx, m_Model.NavBarModel, Resource.Id.elem_nav_bar,
        ViewExtn.FillWrap(root)));
      navbar.RelLayoutParams().AddRule(LayoutRules.AlignParentTop);

      //title
      View title =
        root.AppendView(Gui.ViewTitle(ctx, m_Model.FieldTitleText, Resource.Id.title, ViewExtn.FillWrap(root)));
      title.RelLayoutParams().AddRule(LayoutRules.Below, Resource.Id.elem_nav_bar);

      //bottom bar
      View bottomBar = root.AppendView(Gui.BottomBar(ctx, BottomBarSubModel.Part.SendBtn, m_Model.RTL, Resource.Id.elem_bottom_bar,
        ViewExtn.FillWrap(root)));
      bottomBar.RelLayoutParams().AddRule(LayoutRules.AlignParentBottom);
      {//set the TextViews
        var btnSend = bottomBar.GetViewById<Button>(Resource.Id.btn_send);
        // Stays disabled until the model reports otherwise; both the event handler below and
        // UpdateUI copy SendButtonEnabled onto it.
        btnSend.Enabled = false;
        btnSend.Text = m_Model.LabelSend;
        btnSend.Click += (s, a) => m_Model.ActionSend();
        m_Model.SendButtonEnabledChanged += (s, a) => btnSend.Enabled = m_Model.SendButtonEnabled;
      }

      //body of view
      switch (m_Model.FieldDisplayMethod) {
        case EditProfileFieldViewModel.DisplayMethod.SingleLineText:
          // Fills the space between the title and the bottom bar. The id edit_body is shared with
          // the list case, so UpdateUI and ShowSoftInputView can find the body in either mode.
          var edit = root.AppendView(new EditTextEx(ctx) {Id = Resource.Id.edit_body, LayoutParameters = 
            ViewExtn.FillFill(root) });
          edit.RelLayoutParams().AddRule(LayoutRules.Below, Resource.Id.title);
          edit.RelLayoutParams().AddRule(LayoutRules.Above, Resource.Id.elem_bottom_bar);
          edit.SetBackgroundDrawable(Gui.Bkgd(ctx, Gui.BkgdParts.Noise | Gui.BkgdParts.Border, Gui.Theme.LightGrey,
            new Color(), 0F));
          edit.SetPadding(ctx.dp(8));

          //allow multiple lines
          edit.SetSingleLine(false);
          
          //set the gravity to top left as that appears to make most sense
          edit.Gravity = GravityFlags.Top | GravityFlags.Left;

          // Plain text with sentence capitalisation and the multi-line flag, so Enter inserts a
          // newline rather than ending input.
          edit.InputType = InputTypes.ClassText | InputTypes.TextFlagCapSentences | InputTypes.TextFlagMultiLine;

          // Every text change pushes the full text to the model as a string.
          edit.TextChanged += (s, a) => 
            m_Model.FieldData = a.Text.ToString();

          // Focus goes to the editor so typing can start at once.
          edit.RequestFocus();
          break;
        case EditProfileFieldViewModel.DisplayMethod.SingleChoiceList:

          // The list is created without an adapter; its items arrive in UpdateUI.
          var listView = root.AppendView(new ListView(ctx) {
            Id = Resource.Id.edit_body,
            LayoutParameters = ViewExtn.FillWrap(root)
          });
          listView.RelLayoutParams().AddRule(LayoutRules.Below, Resource.Id.title);
          listView.RelLayoutParams().AddRule(LayoutRules.Above, Resource.Id.elem_bottom_bar);
          listView.SetBackgroundDrawable(null);
          listView.CacheColorHint = new Color(0, 0, 0, 0);
          listView.SetPadding(ctx.dp(8));

          // The tapped position is stored as an int, matching the index of the chosen entry in
          // PossibleValueNames.
          listView.ItemClick += (s, a) => m_Model.FieldData = a.Position;
          break;
        default:
          throw new System.ArgumentOutOfRangeException();
      }

      return root;
    }

    protected override void UpdateUI(View view, bool progressOnly) {
      if (progressOnly)
        return;

      var ctx = Activity;

      var btnSend = view.GetViewById<Button>(Resource.Id.btn_send);
      // Brings the button in line with the model on each full update, in addition to the change
      // event.
      btnSend.Enabled = m_Model.SendButtonEnabled;
      switch (m_Model.FieldDisplayMethod) {
        case EditProfileFieldViewModel.DisplayMethod.SingleLineText:
          var editBody = view.GetViewById<EditText>(Resource.Id.edit_body);
          // FieldData must hold a string in this mode, or the cast throws.
          editBody.SetTextPreservingCursor((string) m_Model.FieldData);
          break;
        case EditProfileFieldViewModel.DisplayMethod.SingleChoiceList:
          var listView = view.GetViewById<ListView>(Resource.Id.edit_body);
          // Each update builds a new adapter over PossibleValueNames. Each row reuses convertView
          // or inflates Android's built-in single-choice item, and the row whose index equals
          // FieldData is shown checked; for example, a FieldData of 2 checks the third name.
          listView.UpdateAdapter(new ListAdapter<string>(ctx, m_Model.PossibleValueNames,
                                                         (sender, index, convertView, parent) => {
                                                           convertView = convertView ??
                                                                         DroidUtil.Inflate(ctx,
                                                                                           global::Android.Resource.
                                                                                             Layout.
                                                                                             SimpleListItemSingleChoice,
                                                                                           parent);
                                                           var checkedTextView =
                                                             convertView.FindViewById<CheckedTextView>(
                                                               global::Android.Resource.Id.Text1);
                                                           checkedTextView.Text =
                                                             m_Model.PossibleValueNames[index];
                                                           checkedTextView.Checked =
                                                             (int) m_Model.FieldData == index;
                                                           return convertView;
                                                         }));
          // Also records the selection in the ListView's own checked state so it agrees with the
          // row rendering.
          listView.SetItemChecked((int)m_Model.FieldData, true);
          break;
        default:
          throw new System.ArgumentOutOfRangeException();
      }
    }
    protected override View ShowSoftInputView(View view) {
      // Returns the view with id edit_body, which is the ListView in list mode.
      return view.FindViewById(Resource.Id.edit_body);
    }
  }
}
