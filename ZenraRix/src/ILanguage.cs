/*
 * Language entity whose Code IBoardExtns.Culture turns into a CultureInfo.
 */
namespace ZenraRix
{
	public interface ILanguage : IEntity
	{
		string Name { get; }
		string Code { get; }
		bool RightToLeft { get; }
	}
}
