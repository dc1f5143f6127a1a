namespace ZenraRix
{
	/// <summary>
	/// An IProfileFieldName is an entity that stores the definition of a ProfileField represented in a particular language.
	/// </summary>
	public interface IProfileFieldName : IEntity
	{
		// payload
		ILanguage Language { get; }
		/// <summary>
		/// Lookup key for GetName's language fallback.
		/// </summary>
		int LanguageId { get; }

		// payload
		IProfileField ProfileField { get; }
		int ProfileFieldId { get; }

		/// <summary>
		/// The field name in this language.
		/// </summary>
		string Name { get; }
	}
}
