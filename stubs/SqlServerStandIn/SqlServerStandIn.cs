// SQL Server 的替身(stand-in):不是 SQL Server。它把工作交给 SQLite (Mono.Data.Sqlite),
// 只在运行时翻译本项目语句用到的 T-SQL 写法:WITH(NOLOCK)、ISNULL、CONVERT(varchar,x) 与 + 连接、
// IDENTITY(1,1) 主键、IF [NOT] EXISTS(...) BEGIN ... END [ELSE BEGIN ... END](可嵌套)。
using System;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
	/// <summary>
	/// 提供程序工厂,固定名称 SqlServerStandIn
	/// </summary>
	public sealed class StandInFactory : DbProviderFactory
	{
		public static readonly StandInFactory Instance = new StandInFactory();

		public override DbConnection CreateConnection() { return new SqliteConnection(); }
		public override DbCommand CreateCommand() { return new StandInCommand(); }
		/// <summary>
		/// Returns a SqliteParameter where SqlClientFactory returns a SqlParameter, so
		/// DataSource.Run skips its SqlDbType copy here.
		/// </summary>
		public override DbParameter CreateParameter() { return new SqliteParameter(); }
		public override DbDataAdapter CreateDataAdapter() { return new StandInAdapter(); }

		private sealed class StandInAdapter : DbDataAdapter { }
	}

	/// <summary>
	/// 执行前把 T-SQL 翻译为 SQLite 语句的命令
	/// </summary>
	public sealed class StandInCommand : DbCommand
	{
		private static readonly Regex Text = new Regex(@"CONVERT\s*\(\s*varchar\s*,\s*([^)]*)\)", RegexOptions.IgnoreCase);
		private static readonly Regex Plus = new Regex(@"(CAST\([^)]*\)|'[^']*')\s*\+\s*(?=CAST\(|')");
		private static readonly Regex IfExists = new Regex(@"^\s*IF\s+(NOT\s+)?EXISTS\s*\(", RegexOptions.IgnoreCase);
		private static readonly Regex Else = new Regex(@"\G\s*ELSE\b", RegexOptions.IgnoreCase);
		private static readonly Regex Words = new Regex(@"\b(BEGIN|CASE|END)\b", RegexOptions.IgnoreCase);
		private readonly SqliteCommand inner = new SqliteCommand();

		public override string CommandText { get; set; }
		public override int CommandTimeout { get; set; }
		public override CommandType CommandType { get; set; }
		public override UpdateRowSource UpdatedRowSource { get; set; }
		public override bool DesignTimeVisible { get; set; }
		protected override DbConnection DbConnection { get { return inner.Connection; } set { inner.Connection = (SqliteConnection)value; } }
		protected override DbParameterCollection DbParameterCollection { get { return inner.Parameters; } }
		/// <summary>
		/// The transaction is kept but never handed to the inner command, unlike SqlCommand, which
		/// runs inside the transaction it is given.
		/// </summary>
		protected override DbTransaction DbTransaction { get; set; }
		public override void Cancel() { inner.Cancel(); }
		/// <summary>
		/// Does nothing, unlike SqlCommand.Prepare, which prepares the statement on the server.
		/// </summary>
		public override void Prepare() { }
		protected override DbParameter CreateDbParameter() { return new SqliteParameter(); }
		protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) { Translate(); return inner.ExecuteReader(behavior); }
		public override int ExecuteNonQuery() { Translate(); return inner.ExecuteNonQuery(); }
		public override object ExecuteScalar() { Translate(); return inner.ExecuteScalar(); }
		protected override void Dispose(bool disposing) { inner.Dispose(); base.Dispose(disposing); }

		private void Translate()
		{
			string sql = Regex.Replace(CommandText, @"WITH\s*\(\s*NOLOCK\s*\)", "", RegexOptions.IgnoreCase);
			sql = Regex.Replace(sql, @"\bISNULL\s*\(", "IFNULL(", RegexOptions.IgnoreCase);
			sql = Regex.Replace(sql, @"\w+\s+IDENTITY\s*\(\s*1\s*,\s*1\s*\)", "INTEGER", RegexOptions.IgnoreCase);
			sql = Plus.Replace(Text.Replace(sql, "CAST($1 AS TEXT)"), "$1||");
			inner.CommandText = Pick(sql);
		}

		/// <summary>
		/// IF [NOT] EXISTS(query):以相同参数执行 SELECT EXISTS(query),返回选中的块
		/// </summary>
		private string Pick(string sql)
		{
			// Unlike SQL Server, which evaluates IF EXISTS within the batch, the test here runs as
			// its own query before only the chosen block is sent.
			Match m = IfExists.Match(sql);
			if (!m.Success) return sql;
			int pos = m.Index + m.Length;
			for (int depth = 1; depth > 0; pos++)
			{
				if (sql[pos] == '(') depth++;
				else if (sql[pos] == ')') depth--;
			}
			inner.CommandText = "SELECT EXISTS(" + sql.Substring(m.Index + m.Length, pos - 1 - m.Index - m.Length) + ")";
			bool found = (Convert.ToInt64(inner.ExecuteScalar()) == 1) != m.Groups[1].Success;
			string then = Block(sql, ref pos);
			string other = "";
			Match e = Else.Match(sql, pos);
			if (e.Success)
			{
				pos = e.Index + e.Length;
				other = Block(sql, ref pos);
			}
			return Pick(found ? then : other);
		}

		/// <summary>
		/// pos 之后 BEGIN 与其配对 END 之间的语句(CASE ... END 亦计入配对)
		/// </summary>
		private static string Block(string sql, ref int pos)
		{
			int depth = 0, from = 0;
			for (Match m = Words.Match(sql, pos); m.Success; m = m.NextMatch())
			{
				if (!m.Value.Equals("END", StringComparison.OrdinalIgnoreCase))
				{
					if (depth++ == 0) from = m.Index + m.Length;
				}
				else if (--depth == 0)
				{
					pos = m.Index + m.Length;
					return sql.Substring(from, m.Index - from);
				}
			}
			throw new InvalidOperationException("BEGIN 没有配对的 END");
		}
	}
}
