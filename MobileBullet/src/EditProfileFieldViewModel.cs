/*
 * Edits one profile field of the current participant, chosen by NavTarget.ProfileFieldId, either
 * as free text or as a choice among the field's predefined options. The constructor copies the
 * stored value, or an empty value object when none exists, into the working state m_Value and
 * m_OptionId. The view reads and writes that state through FieldData, whose type depends on the
 * field type. SendButtonEnabled compares the working state with the copy taken at construction,
 * and ActionSend queues the result as a pending value and navigates back.
 */
using System.Linq;
using System.Collections.Generic;
using System;
using Peltadex.Mobile;
using ZenraRix;

namespace MobileBullet
{
	public sealed class EditProfileFieldViewModel : ModelBase
	{
		public enum DisplayMethod
		{
			SingleLineText,
			SingleChoiceList
		}

		readonly MobileProfileField m_Field;
		/// <summary>
		/// This snapshot is the baseline for SendButtonEnabled and is not changed after
		/// construction.
		/// </summary>
		readonly MobileProfileFieldValue m_Original;

		string m_Value;
		int? m_OptionId;

		public event EventHandler SendButtonEnabledChanged;
		void RaiseSendButtonEnabledChangedEvent()
		{
			if(SendButtonEnabledChanged != null)
				SendButtonEnabledChanged(this, EventArgs.Empty);
		}

		public EditProfileFieldViewModel(Peltadex.Mobile.IView ownerView)
			: base(ownerView)
		{
			m_Field = GlobalState.DOS.Get<MobileProfileField>(NavTarget.ProfileFieldId, true);

			// If no stored value exists, a new object is used. ActionSend checks its Id against -1
			// to decide whether to look up a latest version.
			m_Original = GlobalState.DOS.FindProfileFieldValue(m_Field.Id) ?? new MobileProfileFieldValue();
			m_Value = m_Original.Value;
			m_OptionId = m_Original.ProfileFieldOptionId;

			var part = NavBarSubModel.AdjustPartsForRole(NavBarSubModel.Part.HomeView, GlobalState.DOS.CurrentParticipant.ProjectRoleId);
			NavBarModel = new NavBarSubModel(this, part, string.Empty, false);
		}

		protected override MBBoardState ImplicitBoardState { get { return MBBoardState.BoardIsVisible; } }

		protected override bool CheckPrerequisites()
		{
			return base.CheckPrerequisites()
				&& GlobalState.DOS.Find<MobileProfileField>(m_Field.Id, true) != null;
		}

		public string FieldTitleText { get { return Localized.EditingProfileFieldTitleFormat.Fmt(m_Field.GetName(GlobalState.DOS.CurrentBoard.LanguageId, GlobalState.DOS.CurrentProject.DefaultLanguageId)); } }

		public DisplayMethod FieldDisplayMethod
		{
			get
			{
				switch(m_Field.FieldType)
				{
					case ZenraRix.ProfileFieldTypes.Text: return DisplayMethod.SingleLineText;
					case ZenraRix.ProfileFieldTypes.PredefinedValues: return DisplayMethod.SingleChoiceList;
					default: throw new ArgumentOutOfRangeException();
				}
			}
		}

		public object FieldData
		{
			get
			{
				// The getter returns a string for text fields, with null shown as empty. For
				// option fields it returns an int index into PossibleValues, which are sorted by
				// Position. Example: option ids 30, 10, 20 at positions 3, 1, 2 sort to [10, 20,
				// 30], so a selected id of 20 gives 1. No selection, or an id not in the list,
				// gives -1.
				switch(m_Field.FieldType)
				{
					case ZenraRix.ProfileFieldTypes.Text: return (m_Value ?? string.Empty);
					case ZenraRix.ProfileFieldTypes.PredefinedValues:
						{
							var selectedPos = -1;
							if(m_OptionId.HasValue)
							{
								var optionId = m_OptionId.Value;
								selectedPos = Util.IndexOf(PossibleValues, x => x.Id == optionId);
							}
							return selectedPos;
						}
					default: throw new ArgumentOutOfRangeException();
				}
			}
			set
			{
				switch(m_Field.FieldType)
				{
					case ZenraRix.ProfileFieldTypes.Text:
						{
							// The enabled state is read before and after the change, so
							// SendButtonEnabledChanged fires only when it actually flips.
							var hadChanged = (SendButtonEnabled);
							m_Value = (string)value ?? string.Empty;
							if(hadChanged != SendButtonEnabled)
								RaiseSendButtonEnabledChangedEvent();
							RaiseModelChangedEvent(EModelChangedEventSource.ViewModelDataUpdated);
							break;
						}
					case ZenraRix.ProfileFieldTypes.PredefinedValues:
						{
							// The value must be a boxed int, or the cast throws. An index outside
							// the list, such as -1, clears the selection to null.
							var selectionIndex = (int)value;
							var hadChanged = (SendButtonEnabled);
							m_OptionId = (selectionIndex < 0 || selectionIndex >= PossibleValues.Count) ? (int?)null : PossibleValues[selectionIndex].Id;
							if(hadChanged != SendButtonEnabled)
								RaiseSendButtonEnabledChangedEvent();
							RaiseModelChangedEvent(EModelChangedEventSource.ViewModelDataUpdated);
							break;
						}
					default: throw new ArgumentOutOfRangeException();
				}
			}
		}

		List<string> m_PossibleValueNames;
		/// <summary>
		/// Built once, with names in the board's language and the project default as fallback;
		/// later language changes do not refresh it.
		/// </summary>
		public List<string> PossibleValueNames { get { return m_PossibleValueNames ?? (m_PossibleValueNames = PossibleValues.Select(x => x.GetName(GlobalState.DOS.CurrentBoard.LanguageId, GlobalState.DOS.CurrentProject.DefaultLanguageId)).ToList()); } }

		List<MobileProfileFieldOption> m_PossibleValues;
		List<MobileProfileFieldOption> PossibleValues { get { return m_PossibleValues ?? (m_PossibleValues = m_Field.PredefinedOptions.OrderBy(x => x.Position).ToList()); } }

		public bool SendButtonEnabled
		{
			get
			{
				// True when either part differs from the snapshot; editing back to the original
				// values disables the button again.
				return (m_Original.Value != m_Value)
					|| (m_Original.ProfileFieldOptionId != m_OptionId);
			}
		}

		public string LabelSend { get { return Localized.Save; } }
		public void ActionSend()
		{
			// An Id of -1 means no stored value to base the change on; otherwise the latest
			// version of the original is passed to the pending value.
			var latestOriginal = (m_Original.Id == -1) ? null : m_Original.GetLatest();

			var changed = new PendingProfileFieldValue(latestOriginal)
			{
				ProfileFieldId = m_Field.Id,
				ParticipantId = GlobalState.DOS.CurrentBoardParticipant.ParticipantId,
				Value = m_Value,
				ProfileFieldOptionId = m_OptionId
			};
			GlobalState.DOS.AddPendingProfileFieldValue(changed);
			Nav.NavBack(View, Peltadex.Mobile.AnimationStyle.Back);
		}

		public override bool IsTypeOfInterest(Type type)
		{
			return false;
		}
	}
}
