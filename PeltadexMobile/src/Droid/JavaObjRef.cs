namespace Peltadex.Mobile.Droid
{
	/// <summary>
	/// Carries a .NET value where Android wants a Java object, such as a view's Tag or an
	/// adapter's item.
	/// </summary>
	public class JavaObjRef<T> : Java.Lang.Object
	{
		public JavaObjRef(T value)
		{
			Value = value;
		}

		public T Value { get; private set; }
	}
}
