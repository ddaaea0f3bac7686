/*
 * Turns a table name, plus the values and condition text gathered in Parameters, into one INSERT,
 * UPDATE, SELECT or DELETE and runs it through DataSource. Callers fill Parameters and then call
 * submit. The result is the affected row count; for a select it is the row count, with the rows
 * left in ResultTable. It is -1 when the database raises a DbException. Parameters is emptied
 * after every submit, so it must be refilled for each statement.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using COSystemLib.Base;

namespace COSystemLib
{
	/// <summary>
	/// 操作类型
	/// </summary>
	public enum OperatorType { Insert, Update, Delete, Select }

	/// <summary>
	/// 日志类型
	/// </summary>
	public enum LoggerType { Operator }

	/// <summary>
	/// 操作结果:代码和消息
	/// </summary>
	public class ReturnCode
	{
		public int Code;
		public string Summary;
	}

	/// <summary>
	/// 业务基类:按表名和参数生成语句并提交
	/// </summary>
	public class BusinessBase
	{
		public readonly string TableName;
		public readonly ParameterList Parameters = new ParameterList();
		/// <summary>
		/// 最近一次查询的结果
		/// </summary>
		public DataTable ResultTable;

		public BusinessBase(string tableName)
		{
			TableName = tableName;
		}

		/// <summary>
		/// 按参数和条件生成语句并提交
		/// </summary>
		/// <returns><0:失败; >=0:影响的行数</returns>
		public int submit(OperatorType operatorType)
		{
			return submit(BuildSql(operatorType), operatorType);
		}

		/// <summary>
		/// 提交并记录操作日志
		/// </summary>
		public int submit(OperatorType operatorType, LoggerType loggerType)
		{
			string sql = BuildSql(operatorType);
			Trace.WriteLine(sql, loggerType.ToString());
			return submit(sql, operatorType);
		}

		/// <summary>
		/// 执行指定的语句;查询的结果放在ResultTable
		/// </summary>
		/// <returns><0:失败; >=0:影响或查到的行数</returns>
		public int submit(string sql, OperatorType operatorType)
		{
			try
			{
				if (operatorType != OperatorType.Select) return DataSource.Execute(sql, Parameters);
				ResultTable = new DataTable();
				DataSource.Query(sql, Parameters, ResultTable);
				return ResultTable.Rows.Count;
			}
			catch (DbException)
			{
				return -1;
			}
			finally
			{
				Parameters.clareParameters();
			}
		}

		private string BuildSql(OperatorType operatorType)
		{
			List<string> names = Parameters.Items.ConvertAll(parm => parm.ParameterName);
			if (operatorType == OperatorType.Insert)
				return "INSERT INTO " + TableName + " (" + string.Join(", ", names).Replace("@", "") + ") VALUES (" + string.Join(", ", names) + ")";
			if (operatorType == OperatorType.Update)
				return "UPDATE " + TableName + " SET " + string.Join(", ", names.ConvertAll(name => name.TrimStart('@') + "=" + name)) + " WHERE 1=1" + Parameters.Conditions;
			if (operatorType == OperatorType.Select)
				return "SELECT * FROM " + TableName + " WHERE 1=1" + Parameters.Conditions;
			return "DELETE FROM " + TableName + " WHERE 1=1" + Parameters.Conditions;
		}
	}
}
