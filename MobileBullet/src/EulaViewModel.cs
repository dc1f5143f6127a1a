/*
 * Shows the licence agreement while the board state is EulaNotAccepted. Accepting sets the global
 * EulaAccepted flag and hands control to automatic navigation.
 */
using System;

namespace MobileBullet
{
	public sealed class EulaViewModel : ModelBase
	{
		public EulaViewModel(Peltadex.Mobile.IView ownerView)
			: base(ownerView)
		{
			NavBarModel = new NavBarSubModel(this, NavBarSubModel.Part.EulaView, Localized.EulaTitle , true);
		}

		/// <summary>
		/// This screen belongs to the not-yet-accepted state, not to a loaded board.
		/// </summary>
		protected override MBBoardState ImplicitBoardState { get { return MBBoardState.EulaNotAccepted; } }

		/// <summary>
		/// It has no prerequisites at all, so the screen can be built before any board, participant
		/// or message exists.
		/// </summary>
		protected override bool CheckPrerequisites()
		{
			return true;
		}



		/// <summary>
		/// The text is a fixed verbatim string literal, not taken from Localized like the other
		/// labels here, so it shows the same whatever the board language. Line breaks inside the
		/// literal are part of the returned text. Continuation lines start at column zero, so no
		/// source indentation ends up in the text. Straight double quotes would have to be doubled
		/// inside a verbatim string; the text uses typographic quotes instead. The whole text,
		/// including the sections marked for one platform, is returned on every platform, because
		/// this property does no filtering.
		/// </summary>
		public string MainText { get { return @"1. INTRODUCTION
1.1 This End User Licence Agreement (“EULA”) is a contract between you and SyveDor Limited. This EULA applies to the application “SyveDor Mobile”, any patches or updates, and any User Generated Content (as explained in section 6). The “SyveDor Mobile” application will henceforth be referred to as the “App”.
1.2 If you are under 18 years of age, please ask your parent or guardian to review and approve this EULA on your behalf (in some countries people under the age of 18 cannot enter into contracts like this EULA on their own).
1.3 Your agreement to this EULA is confirmed by accepting it as part of the installation process of the App or using the App. Please do not proceed if you do not agree to this EULA.
1.4 If you believe this EULA is not complete in any respect, please contact us as soon as possible. If you do not do so within 30 days of installing or using the App, then you shall be considered to have agreed to the terms of this EULA.

2. ABOUT US
2.1 We are SyveDor Limited, a company incorporated in England and Wales (company number 01234567), with registered office at 1 Sample Road, Exampletown, AB1 2CD, United Kingdom. Any questions, complaints or claims with respect to the App can be directed to us by contacting us at +44 20 7946 0000 or contactus@syvedor.example

3. PATCHES, UPDATES AND CHANGES
3.1 From time to time, we may need to deploy or provide patches, updates, additional content or other modifications to the App (for example to add new features or to resolve software bugs). From time to time, we may also at our discretion remove or suspend access to particular features, content or other parts of the App.

4. INTELLECTUAL PROPERTY AND PRODUCT CLAIMS
4.1 The App, including the graphics, user interface, and other content, contains proprietary information and material that is protected by copyright and other laws including but not limited to intellectual property. You agree that we own or license all of this proprietary information and material and that you may not use or exploit any of it without our permission.
4.2 In the event of any third party claim that the App or your possession and use of that App infringes that third party’s intellectual property rights, we and not Apple will be solely responsible for the investigation, defence, settlement and discharge of any such intellectual property infringement claim.
4.3 SyveDor Limited is responsible for addressing any claims by you or any third party relating to the Licensed Application or your possession and/or use of the App, including, but not limited to: (i) product liability claims; (ii) any claim that the Licensed Application fails to conform to any applicable legal or regulatory requirement; and (iii) claims arising under consumer protection or similar legislation
This does not cover the User Generated Content, which is addressed below.

5. USER GENERATED CONTENT
5.1 As part of the App you can add and upload content to our servers for moderators and other research owners or contributors to view (“User Generated Content” or “UGC”). Any User Generated Content you create is your property and you represent and warrant that:
(a) it is your own work (i.e. you have not copied it);
(b) you have not made the UGC to be deliberately offensive and the UGC is not defamatory, abusive, or pornographic in nature, and does not infringe any applicable laws;
(c) the content you upload is intended to be shared with the initiator of the research project, and may be shared with other participants of the research project, so to enable us to present them with this data you grant SyveDor Ltd an irrevocable, worldwide, non-exclusive, royalty-free licence to use, reproduce, distribute, modify, adapt, publish, translate, prepare derivative works of and display the UGC and you waive any and all moral or similar rights you may have over the UGC;
(d) you understand that the UGC you add may be removed at any point for any reason by us, or moderators of the project; and
You will indemnify and hold harmless SyveDor Limited for all damages, costs and expenses incurred for breaching theses warranties.

6. PRIVACY POLICY
6.1 You confirm that you have read and agreed with the SyveDor privacy policy.

7. WHAT YOU MUST NOT DO
7.1 You must not do or attempt to do (either yourself or via someone else) any of the following:
(a) to use the App for any purpose except the intended purpose of taking part in research studies (e.g. you may not use the App for commercial gain);
(b) except as authorised by us in this EULA (or as permitted by law) to copy, rent, sub-license, loan, modify, adapt, merge, translate, reverse engineer, decompile, disassemble the software included in the App or create adaptations of the App or derivative works based on the App (excluding User Generated Content); or
(c) to hack, distribute, modify, transmit, harm, or misuse the App.

8. WARRANTIES AND LIMITATION OF LIABILITY REGARDING THE APP
8.1 We warrant that: (i) we have the right to enter this EULA and to grant you the licence to use the App set out in section 3; (ii) we will use reasonable skill and care to give you access to the App; and (iii) we will use reasonable endeavours to comply with applicable laws in the performance of our obligations under this EULA.
8.2 Please also note that:
(a) we provide the App for research purposes, on an ‘as is’ basis. This means that we make no warranties about the features, content or other parts of the App;
(b) we make no warranties that the App is of satisfactory quality or fit for purpose; and
(c) we make no warranties regarding the App’s operation or that it will be error free.
8.3 The terms set out above do not limit any consumer rights which we cannot exclude under applicable law, nor do they exclude or limit our liability for death or personal injury resulting from our negligence or for any fraudulent representation. In the event that the App fails to comply with the warranties set out above or any other applicable warranty (whether express or implied by law), we will be solely liable to you to the extent that warranty has not been validly excluded.
8.4 In the event of any failure of the App to conform to any applicable warranty you may notify Apple, and Apple will refund the purchase price for the App to that player. Otherwise, to the maximum extent permitted by applicable law, Apple will have no other warranty obligation whatsoever with respect to the App, and any other claims, losses, liabilities, damages, costs or expenses attributable to any failure to conform to any warranty will be our sole responsibility.

9. TERMINATION
9.1 If you breach a term of this EULA, then we, or moderators acting on our behalf, may cancel or suspend your access to the App without notice.

10. GENERAL
10.1 This EULA governs our relationship with you. It does not create any rights for any other person, unless otherwise expressly stated in this Agreement.

11. LEGAL COMPLIANCE
11.1 You represent and warrant that (i) you are not located in a country that is subject to a U.S. Government embargo, or that has been designated by the U.S. Government as a “terrorist supporting” country; and (ii) you are not listed on any U.S. Government list of prohibited or restricted parties.

12. GOVERNING LAW
12.1 You and we agree that your use of the App, and this EULA, shall be governed by and interpreted according to the laws of England and Wales and that any dispute regarding this EULA shall be heard exclusively by the courts of England and Wales.

13. CHANGES TO THIS EULA
13.1 We may vary this EULA as and when we consider it appropriate or necessary for legal reasons or to reflect changes in the App. If so, we will make the revised EULA available along with any App updates. By installing updates to the App, you are agreeing to any changes to the EULA that were published along with the update.

THE REMAINING SECTIONS (14, 15) ARE FOR iOS APPLICATION VERSION ONLY

14. USING THE APP
14.1 In return for your acceptance of the terms of this EULA, we give you a licence to download and use the App on any iPhone, iPod or iPad device that you own or control and as permitted by the Usage Rules set forth in the App Store Terms of Service.
14.2 This licence is for your personal use only (i.e. not for other people and not for commercial gain). We can terminate this licence in certain circumstances, which are explained above. This licence is ‘non-exclusive’, meaning that we can grant similar licences to other people as well. It is also ‘non-transferable’, meaning it cannot be given to anyone else.

15. THIRD PARTY BENEFICIARY
15.1 You and we agree that this EULA is an agreement concluded between us alone and not by Apple. We are solely responsible to you for the App and its content, so if you require maintenance or support services or have any questions or complaints please contact SyveDor Limited and not Apple, since Apple has no obligation whatsoever to furnish any such services with respect to the App.
15.2 Apple and its subsidiaries are a third party beneficiary of this EULA. Following your acceptance of this EULA, Apple will have the right (and will be deemed to have accepted the right) to enforce the EULA against you as a third party beneficiary thereof.
"; } }
		public string LabelAccept { get { return Localized.IAcceptButtonLabel; } }

		public void ActionAccept()
		{
			// The flag is set before navigating, so the automatic navigation that follows sees the
			// accepted state.
			GlobalState.DOS.EulaAccepted = true;
			Nav.DoAutoNavigation(View);
		}

		/// <summary>
		/// There is nothing to refresh, since the text and label are fixed.
		/// </summary>
		public override void BeginUpdate() {}

		public override bool IsTypeOfInterest(Type type)
		{
			return false;
		}
	}
}
