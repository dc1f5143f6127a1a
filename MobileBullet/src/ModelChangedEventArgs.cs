/*
 * Event data naming what caused a model change and which data types were updated; Append merges
 * another event into this one.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MobileBullet
{
	public class ModelChangedEventArgs : EventArgs
	{
		public EModelChangedEventSource Source { get; private set; }
		public HashSet<Type> Updated { get; private set; }

		public ModelChangedEventArgs()
		{
			Source = EModelChangedEventSource.None;
			Updated = new HashSet<Type>();
		}

		public ModelChangedEventArgs(EModelChangedEventSource source, IEnumerable<Type> changed)
		{
			Source = source;
			// A null changed list gives an empty set instead of throwing.
			Updated = new HashSet<Type>(changed ?? Enumerable.Empty<Type>());
		}

		internal void Append(ModelChangedEventArgs args)
		{
			// Sources are combined with bitwise OR, so merged events keep every source, and the
			// set drops any type that appears twice.
			Source |= args.Source;
			foreach(var x in args.Updated)
				Updated.Add(x);
		}
	}
}
