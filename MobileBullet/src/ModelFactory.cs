using System;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Peltadex.Mobile;

namespace MobileBullet
{
	/// <summary>
	/// Creates a view's model through the constructor that takes the view.
	/// </summary>
	public static class ModelFactory
	{
		public static object Create(Type modelType, IView owner)
		{
			try
			{
				return Activator.CreateInstance(modelType, owner);
			}
			catch(TargetInvocationException e)
			{
				// The model's own exception, not the reflection wrapper, reaches the view.
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				throw;
			}
		}
	}
}
