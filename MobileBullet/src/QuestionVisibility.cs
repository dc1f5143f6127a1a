namespace MobileBullet
{
	/// <summary>
	/// Stands for the set of questions the participant may see; reported as a changed type when
	/// an update changes that set.
	/// </summary>
	public static class QuestionVisibility
	{
	}
}
