using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;

namespace Peltadex.Mobile.Sqlite
{
	/// <summary>
	/// Translates Where lambdas into a SQL where clause. Members of the lambda's parameter (of the
	/// row class, a base class or an interface) become the columns of that name; everything else is
	/// evaluated and passed as a ? argument. == and != are SQLite's IS and IS NOT, so comparing with
	/// null works as in C#; collection.Contains(x.Column) becomes IN.
	/// </summary>
	internal sealed class SqlWhere
	{
		private static readonly Dictionary<ExpressionType, string> s_Operators = new Dictionary<ExpressionType, string>
		{
			{ ExpressionType.AndAlso, " and " }, { ExpressionType.OrElse, " or " },
			{ ExpressionType.Equal, " is " }, { ExpressionType.NotEqual, " is not " },
			{ ExpressionType.LessThan, " < " }, { ExpressionType.LessThanOrEqual, " <= " },
			{ ExpressionType.GreaterThan, " > " }, { ExpressionType.GreaterThanOrEqual, " >= " },
		};

		private readonly TableMetaData m_meta;
		private readonly StringBuilder m_sql;
		private readonly List<object> m_args;

		private SqlWhere(TableMetaData meta, StringBuilder sql, List<object> args)
		{
			m_meta = meta;
			m_sql = sql;
			m_args = args;
		}

		/// <summary>
		/// Appends " where (p1) and (p2) ..." for the predicates (nothing when there are none) and
		/// adds their arguments.
		/// </summary>
		public static void Append(TableMetaData meta, IList<LambdaExpression> predicates, StringBuilder sql, List<object> args)
		{
			var where = new SqlWhere(meta, sql, args);
			for (int i = 0; i != predicates.Count; ++i)
			{
				sql.Append(i == 0 ? " where " : " and ");
				where.Visit(predicates[i].Body);
			}
		}

		private void Visit(Expression e)
		{
			string op;
			var binary = e as BinaryExpression;
			if (binary != null && s_Operators.TryGetValue(e.NodeType, out op))
			{
				m_sql.Append('(');
				Visit(binary.Left);
				m_sql.Append(op);
				Visit(binary.Right);
				m_sql.Append(')');
				return;
			}
			if (e.NodeType == ExpressionType.Not)
			{
				m_sql.Append("not ");
				Visit(((UnaryExpression)e).Operand);
				return;
			}
			var call = e as MethodCallExpression;
			if (call != null && call.Method.Name == "Contains" && UsesParameter(call))
			{
				In(call);
				return;
			}
			var column = Column(e);
			if (column != null)
			{
				m_sql.Append('"').Append(column.Name).Append('"');
				return;
			}
			if (UsesParameter(e))
				throw new Exception(string.Format("{0}: cannot translate {1} to SQL", m_meta.Name, e));
			m_sql.Append('?');
			m_args.Add(Evaluate(e));
		}

		/// <summary>
		/// list.Contains(x.Column) or Enumerable.Contains(list, x.Column).
		/// </summary>
		private void In(MethodCallExpression call)
		{
			var source = call.Object ?? call.Arguments[0];
			var column = Column(call.Arguments[call.Arguments.Count - 1]);
			if (column == null || UsesParameter(source))
				throw new Exception(string.Format("{0}: cannot translate {1} to SQL", m_meta.Name, call));
			var sep = "\"" + column.Name + "\" in (";
			foreach (var value in (IEnumerable)Evaluate(source))
			{
				m_sql.Append(sep).Append('?');
				m_args.Add(value);
				sep = ", ";
			}
			m_sql.Append(sep == ", " ? ")" : "0");
		}

		/// <summary>
		/// The column when e is a member of the lambda's parameter (conversions stripped), else null.
		/// </summary>
		private ColumnMetaData Column(Expression e)
		{
			var member = StripConvert(e) as MemberExpression;
			if (member == null || !(StripConvert(member.Expression) is ParameterExpression))
				return null;
			var column = m_meta.Column(member.Member.Name);
			if (column == null)
				throw new Exception(string.Format("{0} has no column {1}", m_meta.Name, member.Member.Name));
			return column;
		}

		private static Expression StripConvert(Expression e)
		{
			while (e != null && (e.NodeType == ExpressionType.Convert || e.NodeType == ExpressionType.ConvertChecked || e.NodeType == ExpressionType.TypeAs))
				e = ((UnaryExpression)e).Operand;
			return e;
		}

		private static bool UsesParameter(Expression e)
		{
			var finder = new ParameterFinder();
			finder.Visit(e);
			return finder.Found;
		}

		/// <summary>
		/// The value of a sub-expression that does not use the parameter: constants and captured
		/// variables directly, anything else compiled.
		/// </summary>
		private static object Evaluate(Expression e)
		{
			var constant = e as ConstantExpression;
			if (constant != null)
				return constant.Value;
			var member = e as MemberExpression;
			if (member != null && Nullable.GetUnderlyingType(member.Member.DeclaringType) == null)
			{
				var obj = member.Expression == null ? null : Evaluate(member.Expression);
				var field = member.Member as FieldInfo;
				return field != null ? field.GetValue(obj) : ((PropertyInfo)member.Member).GetValue(obj);
			}
			if (e.NodeType == ExpressionType.Convert && e.Type != typeof(object) && Nullable.GetUnderlyingType(e.Type) != null)
				return Evaluate(((UnaryExpression)e).Operand);
			return Expression.Lambda(e).Compile().DynamicInvoke();
		}

		private sealed class ParameterFinder : ExpressionVisitor
		{
			public bool Found;

			protected override Expression VisitParameter(ParameterExpression node)
			{
				Found = true;
				return node;
			}
		}
	}
}
