/*
 * Records and reads the per-step handling history of a workflow progress: who received each step,
 * its status, dates, advice and message. Reads build their own SQL and call DataSource.Query, some
 * with a private ParameterList and some with values written straight into the text. Writes fill
 * the base class's shared Parameters and then call submit. add first calls getMaxBusinessId, so
 * that each new row's SubProgressID is one more than the progress's current highest, which gives
 * the rows the order that the history queries sort by.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using COSystemLib.Base;
using COSystemLib;

namespace WorkFlowLib
{
	/// <summary>
	/// 子流程信息
	/// </summary>
	public class WorkFlowSubProgress : BusinessBase
	{
		/// <summary>
		/// WF_SubProgress becomes TableName for the base class's insert, update, delete and select
		/// calls, as well as for the SQL in getMaxBusinessId and find.
		/// </summary>
		public WorkFlowSubProgress() :base("WF_SubProgress")
		{
		}
		
		/// <summary>
		/// 查询流程中已经办理
		/// </summary>
		/// <param name="ProgressID">入口ID</param>
		/// <returns>查询结果 <>0:失败,=0;成功</returns>
		public DataTable queryHistory(long ProgressID)
		{
			// The left join keeps history rows whose step no longer exists in WF_FlowStep, with
			// null step columns. Sorting by SubProgressID returns the steps in the order add
			// created them.
			string strSQL= @"Select S.*,FS.InterfaceID,Fs.StepName from WF_SubProgress S  WITH(NOLOCK) 
Left Join WF_FlowStep FS   WITH(NOLOCK) On S.FlowID=FS.FlowID And S.StepID=FS.StepID 
Where S.ProgressID =" + ProgressID.ToString()+@"
Order By S.SubProgressID ";
			System.Data.DataTable objRetDataTable=new DataTable();
			DataSource.Query(strSQL,null,objRetDataTable);
			return objRetDataTable;
		}
		
		/// <summary>
		/// 判断用户是否会签
		/// </summary>
		/// <param name="ProgressID">入口ID</param>
		/// <param name="UserID">用户ID</param>
		/// <returns>true：会签；false：未会签</returns>
		public bool IsAttend(long ProgressID,long UserID)
		{
			// A row for this user on this progress with OperatorStatus 4 is what makes the method
			// return true. Both IDs are bound as BigInt.
			string sqlStr=@"Select S.* from WF_SubProgress S   WITH(NOLOCK) 
 Where S.ProgressID=@ProgressID And UserID=@UserID And OperatorStatus=4 ";
			ParameterList parms=new ParameterList();
			parms.addParameter("@ProgressID",SqlDbType.BigInt,0,ProgressID);
			parms.addParameter("@UserID",SqlDbType.BigInt,0,UserID);
			System.Data.DataTable objRetDataTable=new DataTable();
			DataSource.Query(sqlStr,parms,objRetDataTable);
			parms.clareParameters();
			return (objRetDataTable.Rows.Count>0);
		}
		
		/// <summary>
		/// 查询
		/// </summary>
		/// <param name="Condition">查询条件</param>
		/// <returns>查询结果</returns>
		public DataTable Query(string Condition)
		{
			// "Where 1=1" lets Condition be appended as a run of further clauses. The joins add
			// the step, user and department names, all null-tolerant.
			string strSQL= @"Select A.*,FS.InterfaceID,FS.StepName,U.UserName ,D.DepartmentName,D.AncestorName from WF_SubProgress A  WITH(NOLOCK) 
Left Join WF_FlowStep FS   WITH(NOLOCK) On A.FlowID=FS.FlowID And A.StepID=FS.StepID 
Left Join System_Users U   WITH(NOLOCK) On A.UserID=U.UserID 
Left Join System_Department D   WITH(NOLOCK) On U.DepartmentID=D.DepartmentID 
Where 1=1 
";
            // Condition goes into the SQL text as it stands. It has to begin with AND or OR and
            // end with whitespace, because "Order By" is appended directly after it. Null or empty
            // returns every row.
            if (!string.IsNullOrEmpty(Condition)) strSQL += Condition;
			strSQL += "Order By A.SubProgressID ";
			System.Data.DataTable objRetDataTable=new DataTable();
			DataSource.Query(strSQL,null,objRetDataTable);
			return objRetDataTable;
		}
		
		
		/// <summary>
		/// 查询流程中已经办理
		/// </summary>
		/// <param name="ProgressID">入口ID</param>
		/// <param name="SubProgressID">上一步骤。查询在当前步骤之前的步骤</param>
		/// <returns>查询结果 <>0:失败,=0;成功</returns>
		public DataTable queryHistory(long ProgressID,long SubProgressID)
		{
			// The strict less-than returns only the steps recorded before the given sub-progress.
			// Passing 1 returns nothing.
			string strSQL= @"Select S.*,FS.InterfaceID,Fs.StepName,FS.StepFlag from WF_SubProgress S  WITH(NOLOCK) 
Left Join WF_FlowStep FS   WITH(NOLOCK) On S.FlowID=FS.FlowID And S.StepID=FS.StepID 
Where S.ProgressID =" + ProgressID.ToString()+@" And S.SubProgressID<" + SubProgressID.ToString()+@"
Order By S.SubProgressID ";
			System.Data.DataTable objRetDataTable=new DataTable();
			DataSource.Query(strSQL,null,objRetDataTable);
			return objRetDataTable;
		}
		
	
		
		/// <summary>
		/// 找出最大ID的信息
		/// 时间:2007/8/16
		/// </summary>
		/// <param name="progressID"></param>
		/// <returns></returns>
		public Int64 getMaxBusinessId(string progressID)
		{
			// ISNULL turns a progress with no rows into 0, so its first added row gets
			// SubProgressID 1. If the highest value is 5, the next one is 6.
			string sql = " SELECT ISNULL(MAX(SubProgressID),0) AS MaxID FROM "+TableName+"   WITH(NOLOCK) WHERE ProgressID = @ProgressID";			
			ParameterList parms=new ParameterList();
			parms.addParameter("@ProgressID",SqlDbType.VarChar,50,progressID);
			System.Data.DataTable objDataTable=new DataTable();
			DataSource.Query(sql,parms,objDataTable);
			parms.clareParameters();
			// The aggregate query normally returns one row, so the fallback of 1 applies only when
			// the result table itself is missing or empty.
			if(objDataTable==null || objDataTable.Rows.Count<=0)
				return 1;
			else
				return Convert.ToInt64(objDataTable.Rows[0].ItemArray[0]);
		}
		
		/// <summary>
		/// 根据指定的参数增加一条记录
		/// 说明:历史处理人 重建ID版
		/// </summary>
		/// <param name="progressId">当前流程的入口ID</param>
		/// <param name="flowId">流程ID</param>
		/// <param name="stepId">当前步骤ID</param>
		/// <param name="userId">接收人ID</param>
		/// <param name="operatorStatus">处理状况</param>
		/// <param name="startDate">开始处理的时间</param>
		/// <param name="dealDate">实际处理的时间</param>
		/// <param name="advice">子流程历史意见。审批意见等</param>
		/// <param name="messageId">子流程的登记ID</param>
		/// <returns><0:失败; >=0:日志ID</returns>
		public int add(	string progressId,
			string flowId,
			string stepId,
			string userId,
			string operatorStatus,
			string startDate,
			string dealDate,
			string advice,
			string messageId)
		{
			// The maximum is read before any shared parameters are added. This keeps the lookup's
			// own ParameterList separate from the insert's values.
			long subProgressId = this.getMaxBusinessId(progressId)+1;
			// 准备新增WorkflowProgress
			this.Parameters.addParameter("@subProgressId", PublicFuction.CNullToStr(subProgressId));
			this.Parameters.addParameter("@progressID",progressId);
			this.Parameters.addParameter("@flowId",flowId);
			this.Parameters.addParameter("@stepId",stepId);
			this.Parameters.addParameter("@userId",userId);
			this.Parameters.addParameter("@operatorStatus",operatorStatus);
			this.Parameters.addParameter("@startDate",startDate);
			// Null optional values are not added at all, so the insert leaves those columns out.
			// An empty string is still written.
			if (dealDate != null) this.Parameters.addParameter("@dealDate",dealDate);
			if (advice != null) this.Parameters.addParameter("@advice",advice);
			if (messageId != null) this.Parameters.addParameter("@messageId",messageId);
			return this.submit(OperatorType.Insert,LoggerType.Operator);
		}
		
		/// <summary>
		/// 根据指定的主键删除一条记录
		/// 说明:历史处理人
		/// </summary>
		/// <param name="Id">指定的主键</param>
		/// <returns><0:失败; >=0:日志ID</returns>
		public int delete(long Id)
		{
			// 准备删除WorkflowProgress
			this.Parameters.addConditions("AND","ID=" + Convert.ToString(Id));
			// This delete is submitted without a LoggerType, unlike the add and update calls in
			// this class.
			return this.submit(OperatorType.Delete);
		}
		
		/// <summary>
		/// 根据指定的参数修改一条记录
		/// 说明:历史处理人
		/// </summary>
		/// <param name="operatorStatus">处理状况</param>
		/// <param name="startDate">开始处理的时间</param>
		/// <param name="dealDate">实际处理的时间</param>
		/// <param name="advice">子流程历史意见。审批意见等</param>
		/// <param name="messageId">子流程的登记ID</param>
		/// <param name="id">主键:ID</param>
		/// <returns><0:失败; >=0:日志ID</returns>
		public int update(string operatorStatus,
			string startDate,
			string dealDate,
			string advice,
			string messageId,
			long id)
		{
			// 设置要修改的数据
			if (operatorStatus != null) this.Parameters.addParameter("@operatorStatus",operatorStatus);
			// update behaves like add for nulls, so passing null for a field leaves that column
			// unchanged.
			if (startDate != null) this.Parameters.addParameter("@startDate",startDate);
			if (dealDate != null) this.Parameters.addParameter("@dealDate",dealDate);
			if (advice != null) this.Parameters.addParameter("@advice",advice);
			if (messageId != null) this.Parameters.addParameter("@messageId",messageId);
			// 设置相应的条件
			this.Parameters.addConditions("AND","ID=" + Convert.ToString(id));
			return this.submit(OperatorType.Update,LoggerType.Operator);
		}
		
		/**
		 设置查询条件
		 */
		
		public  int find(string progressID)
		{
			
			// With a null progressID the filter stays empty and the select covers the whole table.
			string where = "";
			
			// The AND clause and its parameter are added together, so @progressID is bound only
			// when the SQL uses it.
			if(progressID!=null)
			{
				where = where 
					+ "  AND progressID = @progressID\n";
				this.Parameters.addParameter("@progressID", SqlDbType.VarChar, 50, progressID);
			}

			string strSQL = "SELECT * FROM "+ this.TableName +"\n"
				+" WHERE 	1 = 1 " + where;

			return this.submit(strSQL,OperatorType.Select);
		}


		/// <summary>
		/// 获取子流程相关
		/// </summary>
		/// <param name="progressId"></param>
		/// <param name="subProgressId"></param>
		/// <param name="userId"></param>
		/// <returns></returns>
		public System.Data.DataTable getInfo(string progressId,string subProgressId,string userId)
		{
			// All three keys are bound as VarChar(50), and a row comes back only when progress,
			// sub-progress and user all match.
			string strSQL = "SELECT * FROM WF_SubProgress   WITH(NOLOCK) WHERE "
				+ "progressId = @progressId"
				+ " AND subProgressId = @subProgressId"
				+ " AND userId = @userId";
			
			ParameterList parms = new ParameterList();
			parms.addParameter("@progressId", SqlDbType.VarChar, 50, progressId);
			parms.addParameter("@subProgressId", SqlDbType.VarChar, 50, subProgressId);
			parms.addParameter("@userId", SqlDbType.VarChar, 50, userId);
			System.Data.DataTable objDataTable = new DataTable();
			
			DataSource.Query(strSQL,parms,objDataTable);
			parms.clareParameters();
			
			return objDataTable;
		}

	}
}
