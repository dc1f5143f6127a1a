/*
 * Builds a sign-in form over the view model: a nav bar, then a scrolling column with a message,
 * labelled email and password fields and an action button. Each field writes every edit straight
 * back to the model, and the button hides the keyboard before running the model's action handler.
 * UpdateUI later finds the message text and the button by the ids assigned here and refreshes only
 * those two, so what the user has typed is never overwritten by a refresh.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Android.Graphics;
using Android.Text;
using Peltadex.Mobile;
using Peltadex.Mobile.Droid;
using MobileBullet;


namespace com.syvedor.mobile1
{
	public class NoUserView : ViewBase<NoUserViewModel>
	{
		override protected View CreateUI(Context ctx) {
			var view = new LinearLayout(ctx) { LayoutParameters = ViewExtn.FillFill() };
			view.Orientation = Orientation.Vertical;

			// Nav Bar
			view.AppendView(Gui.NavBar(ctx,
				m_Model.NavBarModel, 
				Resource.Id.elem_nav_bar,
				view.FillWrap()));

			var scrollView = view.AppendView(new ScrollView(ctx) { 
				LayoutParameters = view.FillFill(),
				FillViewport = true
			});

			// Main container
			var container = scrollView.AppendView(new LinearLayout(ctx) { 
				LayoutParameters = scrollView.FillFill() 
			});
			container.SetBackgroundDrawable(Gui.Bkgd(ctx));
			container.Orientation = Orientation.Vertical;

			// 40 dp converted to pixels for this context; the same value pads the container and
			// sets the top margins above the email label and the login button.
			var padding = 40.dp(ctx);
			container.SetPadding(padding);

			// Message text
			var tv = container.AppendView(new TextView(ctx) {
				Id = Resource.Id.text,
				LayoutParameters = container.WrapWrap()
			});
			tv.SetTextSize(ComplexUnitType.Dip, 20);
			tv.SetTextColor(Gui.ToColor(m_Model.MainTextColour));
			tv.Text = m_Model.MainText;

			// Add a label for the users' email
			var emailLabel = container.AppendView(new TextView(ctx) { 
				LayoutParameters = container.FillWrap()
			});
			emailLabel.LinLayoutParams().SetMargins(0, padding, 0, 0);

			emailLabel.SetTextSize(ComplexUnitType.Dip, 20);
			emailLabel.SetTextColor(Gui.Theme.Black);
			emailLabel.Text = m_Model.UserEmailAddressLabel;

			// Add a email text box
			var emailText = container.AppendView(new EditText(ctx) { 
				Id = Resource.Id.edit_email,
				LayoutParameters = container.FillWrap()
			});
			
			// Text class combined with the email variation, so the keyboard can offer an email
			// layout; the Next action gives it a Next key rather than Done.
			emailText.InputType = InputTypes.TextVariationEmailAddress | InputTypes.ClassText;
			emailText.ImeOptions = ImeAction.Next;
			emailText.SetSingleLine(true);
			
			// Either the email or password fields should have focus
			if (m_Model.UserEmailAddress.IsNullOrWhitespace())
				emailText.RequestFocus();

			// The model's text is set before the TextChanged handler is attached, so filling the
			// field here does not write the value back into the model.
			emailText.SetTextPreservingCursor(m_Model.UserEmailAddress);
			emailText.TextChanged += (s, a) => {
				m_Model.UserEmailAddress = a.Text.ToString();
			};

			// Add a label for the users' password
			var passwordLabel = container.AppendView(new TextView(ctx) { 
				LayoutParameters = container.FillWrap()
			});

			passwordLabel.SetTextSize(ComplexUnitType.Dip, 20);
			passwordLabel.SetTextColor(Gui.Theme.Black);
			passwordLabel.Text = m_Model.UserPasswordLabel;

			// Add a password text box
			var passwordText = container.AppendView(new EditText(ctx) { 
				Id = Resource.Id.edit_password,
				LayoutParameters = container.FillWrap()
			});
			
			// Masks the typed characters while the input type stays plain text; Done is the
			// keyboard action because this is the last field.
			passwordText.TransformationMethod = Android.Text.Method.PasswordTransformationMethod.Instance;
			passwordText.InputType = InputTypes.ClassText;
			passwordText.ImeOptions = ImeAction.Done;
			
			// Either the email or password fields should have focus
			if (!m_Model.UserEmailAddress.IsNullOrWhitespace())
				passwordText.RequestFocus();

			passwordText.SetSingleLine(true);
			passwordText.TextChanged += (s, a) => {
				m_Model.UserPassword = a.Text.ToString();
			};

			// Login button
			var doneBtn = container.AppendView(Gui.RedBtn(ctx, 22f.dp(ctx), m_Model.RTL, Resource.Id.btn_done, container.WrapWrap()));

			doneBtn.LinLayoutParams().Gravity = GravityFlags.CenterHorizontal;
			doneBtn.LinLayoutParams().SetMargins(0, padding, 0, 0);
			doneBtn.SetMinimumWidth(150.dp(ctx));
			
			// Read once here from the model; UpdateUI re-reads the same flag on every full
			// refresh.
			doneBtn.Enabled = m_Model.IsActionEnabled;

			doneBtn.Text = m_Model.LabelActionButton;
			doneBtn.Click += (s, a) => 
			{
				// The keyboard is hidden first, then the model's handler runs with the email and
				// password already stored by the TextChanged handlers.
				HideSoftInput();
				m_Model.ActionHandler();
			};

			return view;
		}
		
		override protected void UpdateUI(View view, bool progressOnly) {
			// Progress-only refreshes leave the form untouched; a full refresh updates just the
			// message text and the button's enabled state.
			if (progressOnly) return;

			var tv = view.GetViewById<TextView>(Resource.Id.text);
			tv.Text = m_Model.MainText;

			var doneBtn = view.GetViewById<Button>(Resource.Id.btn_done);
			doneBtn.Enabled = m_Model.IsActionEnabled;
		}

		override protected View ShowSoftInputView(View view) {
			// Returns the email field, located by the id given to it in CreateUI, as the view for
			// the soft keyboard.
			return view.FindViewById(Resource.Id.edit_email);
		}
	}
}
