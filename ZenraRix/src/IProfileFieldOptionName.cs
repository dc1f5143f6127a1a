namespace ZenraRix
{
	/// <summary>
	/// IProfileFieldOptionName is an entity that stores the text representing a ProfileFieldOption
	///  in a particular language.
	/// (so EN: 'red'  FR: 'rouge' etc)
	/// </summary>
	public interface IProfileFieldOptionName : IEntity
	{
		// payload
		ILanguage Language { get; }
		/// <summary>
		/// Lookup key for the option's language fallback.
		/// </summary>
		int LanguageId { get; }

		// payload
		IProfileFieldOption ProfileFieldOption { get; }
		int ProfileFieldOptionId { get; }

		/// <summary>
		/// The option text in this language.
		/// </summary>
		string Name { get; }
	}
}
