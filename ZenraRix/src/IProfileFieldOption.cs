using System.Collections.Generic;

namespace ZenraRix
{
	/// <summary>
	/// An IProfileFieldOption is an entity that stores the definition of a single predefined option (or possible 'answer') for a ProfileField.
	///  (in various languages)
	/// </summary>
	public interface IProfileFieldOption : IEntity
	{
		// payload
		IEnumerable<IProfileFieldOptionName> ProfileFieldOptionNames { get; }

		// payload
		IProfileField ProfileField { get; }
		/// <summary>
		/// Owning field of this predefined option.
		/// </summary>
		int ProfileFieldId { get; }

		/// <summary>
		/// Ordering among the field's options.
		/// </summary>
		int Position { get; }

	}
}
