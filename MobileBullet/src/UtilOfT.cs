/*
 * Provides generic helpers fixed to one type T. Member-name lookups pass through to Reflect<T>.
 * ToXml and FromXml round-trip an object through a string with a DataContractSerializer built for
 * T, so text written for a given T can be read back with the same T.
 */
namespace MobileBullet
{
	#region Using Directives
	using System;
	using System.Diagnostics.CodeAnalysis;
	using System.IO;
	using System.Linq.Expressions;
	using System.Runtime.Serialization;
	using System.Text;
	using System.Xml;
	using System.Xml.Serialization;
	using Peltadex.Mobile;
	#endregion
	
	//--------------------------------------------------------------------------
	public static class Util<T>
	{
		//----------------------------------------------------------------------
		public static string MemberName<Ret>(Expression<Func<T, Ret>> expression)
		{
			// The expression is passed unchanged to Reflect<T>, which produces the name.
			return Reflect<T>.MemberName(expression);
		}
		
		//----------------------------------------------------------------------
		public static string MemberName(Expression<Action<T>> expression)
		{
			return Reflect<T>.MemberName(expression);
		}
		
		//----------------------------------------------------------------------
		public static string ToXml(T obj, bool pretty = false)
		{
			var builder = new StringBuilder();
			// Only pretty output changes the writer settings, adding two-space indentation with
			// attributes kept on one line.
			var settings = pretty
				? new XmlWriterSettings
				{
					Indent = true,
					IndentChars = "  ",
					Encoding = Encoding.UTF8, // force utf8
					NewLineOnAttributes = false
				}
				: new XmlWriterSettings();
			// Disposing the writer flushes it into builder, which has to happen before ToString
			// reads the text.
			using (var writer = XmlWriter.Create(builder, settings))
			{
				// The serializer is built from the declared T, so a derived instance must be a
				// known type of T to serialize.
				var serializer = new DataContractSerializer(typeof(T));
				serializer.WriteObject(writer, obj);
			}
			return builder.ToString();
		}
		
		//-------------------------------------------------------------------------------------------------
		public static T FromXml(string xml)
		{
			using (var reader = XmlReader.Create(new StringReader(xml)))
			{
				var serializer = new DataContractSerializer(typeof(T));
				// Nothing here catches exceptions. Malformed XML or an unexpected root element
				// throws to the caller.
				return (T)(serializer.ReadObject(reader));
			}
		}
	}
}
