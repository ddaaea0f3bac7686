/*
 * Runs every statement of the library through the ADO.NET provider named by the COSystem
 * connection string; both are read once, on first use. Query and Execute share Run, which opens a
 * new connection for each call and copies the ParameterList entries into provider parameters. Run
 * then either executes the statement or fills the given table, and closes the connection on
 * return.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;

namespace COSystemLib.Base
{
	/// <summary>
	/// 数据访问:连接串COSystem及其提供程序(首次使用时读取一次)
	/// </summary>
	public class DataSource
	{
		private static readonly ConnectionStringSettings Settings = ConfigurationManager.ConnectionStrings["COSystem"];
		private static readonly DbProviderFactory Factory = DbProviderFactories.GetFactory(Settings.ProviderName);

		/// <summary>
		/// 查询,结果填入table
		/// </summary>
		public static void Query(string sql, ParameterList parms, DataTable table)
		{
			Run(sql, parms, table);
		}

		/// <summary>
		/// 执行语句
		/// </summary>
		/// <returns>影响的行数</returns>
		public static int Execute(string sql, ParameterList parms)
		{
			return Run(sql, parms, null);
		}

		private static int Run(string sql, ParameterList parms, DataTable table)
		{
			using (DbConnection connection = Factory.CreateConnection())
			using (DbCommand command = Factory.CreateCommand())
			{
				connection.ConnectionString = Settings.ConnectionString;
				command.Connection = connection;
				command.CommandText = sql;
				if (parms != null)
				{
					foreach (SqlParameter item in parms.Items)
					{
						DbParameter parm = Factory.CreateParameter();
						parm.ParameterName = item.ParameterName;
						// A null value is sent as DBNull.Value, the form ADO.NET providers take
						// for SQL NULL.
						parm.Value = item.Value ?? DBNull.Value;
						parm.Size = item.Size;
						// SqlDbType is copied only when the provider's parameter is a
						// SqlParameter.
						if (parm is SqlParameter) ((SqlParameter)parm).SqlDbType = item.SqlDbType;
						command.Parameters.Add(parm);
					}
				}
				connection.Open();
				if (table == null) return command.ExecuteNonQuery();
				DbDataAdapter adapter = Factory.CreateDataAdapter();
				adapter.SelectCommand = command;
				return adapter.Fill(table);
			}
		}
	}
}
