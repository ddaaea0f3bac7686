using System;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;

namespace COSystemLib.Base
{
	/// <summary>
	/// 数据访问:连接串COSystem及其提供程序
	/// </summary>
	public class DataSource
	{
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
			ConnectionStringSettings settings = ConfigurationManager.ConnectionStrings["COSystem"];
			DbProviderFactory factory = DbProviderFactories.GetFactory(settings.ProviderName);
			using (DbConnection connection = factory.CreateConnection())
			using (DbCommand command = factory.CreateCommand())
			{
				connection.ConnectionString = settings.ConnectionString;
				command.Connection = connection;
				command.CommandText = sql;
				if (parms != null)
				{
					foreach (SqlParameter item in parms.Items)
					{
						DbParameter parm = factory.CreateParameter();
						parm.ParameterName = item.ParameterName;
						parm.Value = item.Value ?? DBNull.Value;
						parm.Size = item.Size;
						if (parm is SqlParameter) ((SqlParameter)parm).SqlDbType = item.SqlDbType;
						command.Parameters.Add(parm);
					}
				}
				connection.Open();
				if (table == null) return command.ExecuteNonQuery();
				DbDataAdapter adapter = factory.CreateDataAdapter();
				adapter.SelectCommand = command;
				return adapter.Fill(table);
			}
		}
	}
}
