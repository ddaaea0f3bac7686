/*
 * Holds what BusinessBase needs for one statement: Items give both the column names and the bound
 * values, Conditions is raw SQL appended after WHERE 1=1, and clareParameters empties both.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace COSystemLib.Base
{
	/// <summary>
	/// 参数和条件列表
	/// </summary>
	public class ParameterList
	{
		internal readonly List<SqlParameter> Items = new List<SqlParameter>();
		internal string Conditions = "";

		/// <summary>
		/// 增加查询参数
		/// </summary>
		public void addParameter(string name, SqlDbType type, int size, object value)
		{
			SqlParameter parm = new SqlParameter(name, type, size);
			parm.Value = value;
			Items.Add(parm);
		}

		/// <summary>
		/// 增加新增或修改的字段值
		/// </summary>
		public void addParameter(string name, string value)
		{
			addParameter(name, SqlDbType.NVarChar, 0, value);
		}

		/// <summary>
		/// 增加条件
		/// </summary>
		public void addConditions(string relation, string condition)
		{
			// For example, relation AND with condition ProgressID=501 appends " AND
			// ProgressID=501".
			Conditions += " " + relation + " " + condition;
		}

		/// <summary>
		/// 清除参数和条件
		/// </summary>
		public void clareParameters()
		{
			Items.Clear();
			Conditions = "";
		}
	}
}
