using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Peltadex.Mobile
{
	/// <summary>
	/// One entry of the navigation stack: the id of the view to show and its named parameters.
	/// Two targets are equal only when they are the same instance.
	/// </summary>
	[DataContract]
	public class NavTarget
	{
		[DataMember] private string m_ViewId;
		[DataMember] private Dictionary<string, object> m_Parms = new Dictionary<string, object>();

		protected NavTarget(string viewId)
		{
			m_ViewId = viewId;
		}

		public string ViewId { get { return m_ViewId; } }

		public bool HasParm(string name)
		{
			return m_Parms.ContainsKey(name);
		}

		/// <summary>
		/// A parameter never set reads as default(T).
		/// </summary>
		public T GetParm<T>(string name)
		{
			object value;
			return m_Parms.TryGetValue(name, out value) ? (T)value : default(T);
		}

		public void SetParm<T>(string name, T value)
		{
			m_Parms[name] = value;
		}

		public void RemoveParm(string name)
		{
			m_Parms.Remove(name);
		}

		public override string ToString()
		{
			return m_ViewId + "{" + string.Join(", ", m_Parms.Select(p => p.Key + "=" + p.Value)) + "}";
		}
	}
}
