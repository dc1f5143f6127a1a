/*
 * Base for objects Android can write to a Parcel and rebuild from one. Subclasses supply ToParcel
 * and FromParcel. The nested Creator rebuilds an object through T's parameterless constructor
 * followed by FromParcel, so FromParcel must read values in the order ToParcel wrote them.
 */
using Android.OS;
using Java.Lang;
using System;

namespace Peltadex.Mobile.Droid
{
	public abstract class Parcelable<T> : Java.Lang.Object, Android.OS.IParcelable
		where T : Parcelable<T>, new() // Generic on the concrete type to use as a creator field
	{

		#region types

		public sealed class Creator: Java.Lang.Object, Android.OS.IParcelableCreator
		{
			public Java.Lang.Object CreateFromParcel(Android.OS.Parcel source)
			{
				T target = new T();
				target.FromParcel(source);
				return target;
			}

			public Java.Lang.Object[] NewArray(int size)
			{
				return new T[size];
			}
		} 
		#endregion

		#region fields

		protected static readonly Creator m_Creator = new Creator();
		#endregion

		#region abstract methods

		protected abstract void ToParcel(Android.OS.Parcel dst, Android.OS.ParcelableWriteFlags flags);
		protected abstract void FromParcel(Android.OS.Parcel src);
		#endregion

		#region Android.OS.IParcelable implementation

		public void WriteToParcel(Android.OS.Parcel dest, Android.OS.ParcelableWriteFlags flags)
		{
			ToParcel(dest, flags);
		}

		public int DescribeContents()
		{
			// Zero: no special contents such as file descriptors.
			return 0;
		} 
		#endregion
	}
}
