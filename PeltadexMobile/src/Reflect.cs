using System;
using System.Linq.Expressions;

namespace Peltadex.Mobile
{
	/// <summary>
	/// Turns a lambda such as x =&gt; x.QuestionId, or x =&gt; x.Method(), into the member's name.
	/// </summary>
	public static class Reflect<T>
	{
		public static string MemberName<Ret>(Expression<Func<T, Ret>> expression)
		{
			return NameOf(expression.Body);
		}

		public static string MemberName(Expression<Action<T>> expression)
		{
			return NameOf(expression.Body);
		}

		/// <summary>
		/// A value-type member read as object comes wrapped in a Convert node, which is looked
		/// through.
		/// </summary>
		private static string NameOf(Expression body)
		{
			var unary = body as UnaryExpression;
			if (unary != null && (unary.NodeType == ExpressionType.Convert || unary.NodeType == ExpressionType.ConvertChecked))
				body = unary.Operand;
			var member = body as MemberExpression;
			if (member != null)
				return member.Member.Name;
			var call = body as MethodCallExpression;
			if (call != null)
				return call.Method.Name;
			throw new ArgumentException("Expression is not a member access or method call: " + body);
		}
	}
}
