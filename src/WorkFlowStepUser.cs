/*
 * Keeps the list of people or positions that may handle each workflow step in the table passed to
 * the base class, and works out which users should handle a step when it runs. Reads either go
 * through the base class's shared Parameters and submit, or build their own ParameterList and call
 * DataSource.Query directly. Writes fill the shared Parameters and then call submit with an insert
 * or delete operation, so the parameters and conditions for one call must be added before that
 * call's submit. A step user row holds a UserType, where 0 means a single user and 1 means a
 * position value. BindUser and BindHouseUser fall back through several queries until one of them
 * returns rows.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web.SessionState;
using COSystemLib.Base;
using COSystemLib;
using WorkFlowLib;
using System.Collections;
 
namespace WorkFlowLib
{
	/// <summary>
	/// Step handler rows for one workflow step, keyed by FlowID and StepID. UserType 0 rows point
	/// at System_Users, and UserType 1 rows point at a System_ParamValue entry of one fixed
	/// ParamTypeID.
	/// </summary>
	public class WorkFlowStepUser : COSystemLib.BusinessBase
	{
		#region 构造函数
		/// <summary>
		/// The table name passed here becomes TableName, which the SQL below concatenates and which
		/// the base class's insert and delete calls act on.
		/// </summary>
		public WorkFlowStepUser() : base("WF_StepUser")
		{
		}
		#endregion
		
		#region 基本方法
		
		/// <summary>
		/// 根据指定的流程ID和步骤ID检索步骤相关的处理人
		/// </summary>
		/// <param name="flowID">流程号</param>
		/// <param name="stepID">步骤号</param>
		/// <returns><0:失败; >=0:日志ID</returns>
		public  int find(string flowID,string stepID)
		{
			// UserName is resolved by type. A type 0 row takes the user's name, a type 1 row takes
			// the parameter value name, and any other type gets an empty string. The two label
			// columns follow the same type and range codes, so a type 1 row with UserRange 0 is
			// labelled as limited to the current project. B2 supplies the creator's name for every
			// row.
			string strSQL="SELECT A.* "
                + ",case A.UserType when 0  then '特定处理人' when 1 then '特定职位' else '' end as UserTypeName "
                + ",case when A.UserRange=0 and A.UserType=1  then '仅当前项目范围下' "
                + " when A.UserRange=1 and A.UserType=1  then '全部' else '' end as UserRangeName "
                + ",case A.UserType when 0  then B.UserName when 1 then P.ParamValueName else '' end as UserName "
                + ", B2.UserName as CreateUserName "
			+ "FROM " + this.TableName + " A  WITH(NOLOCK)  " 
            + " LEFT JOIN System_Users B   WITH(NOLOCK) ON A.UserId = B.UserId and A.UserType=0  "
            + " LEFT JOIN System_Users B2   WITH(NOLOCK) ON A.CreateUserID = B2.UserId  " 
            + " LEFT JOIN System_ParamValue p   WITH(NOLOCK) ON P.ParamValue = A.UserId and P.ParamTypeID='10400501' and A.UserType=1"
            + " WHERE A.FlowId = @FlowID AND A.StepId = @StepID";
			
			// 设置查询的条件
			this.Parameters.addParameter("@FlowID", SqlDbType.VarChar, 50, flowID);
			// Both values are bound as VarChar(50), so numeric IDs are passed in their string
			// form.
			this.Parameters.addParameter("@StepID", SqlDbType.VarChar, 50, stepID);
			// These conditions go into the same shared Parameters object as the bound values
			// above. They must be in place before submit runs.
			this.Parameters.addConditions("AND","flowID="+flowID);
			this.Parameters.addConditions("AND","stepID="+stepID);
			// Runs on the base class's select path. The result is the status code described in the
			// doc comment, not the rows.
			return submit(strSQL,OperatorType.Select);
		}


        /// <summary>
        /// 根据指定的流程ID和步骤ID检索步骤相关的处理人
        /// </summary>
        /// <param name="flowID">流程号</param>
        /// <param name="stepID">步骤号</param>
        /// <returns>用户表</returns>
        public System.Data.DataTable findUser(string flowID, string stepID)
        {
            // Same lookup as find without the label and creator columns. Rows with a UserType
            // other than 0 or 1 still come back, with an empty UserName.
            string strSQL = "SELECT A.* , case A.UserType when 0  then B.UserName when 1 then P.ParamValueName else '' end as UserName "
				+ "FROM " + this.TableName + " A   WITH(NOLOCK)  "
                + " LEFT JOIN System_Users B   WITH(NOLOCK) ON A.UserId = B.UserId and A.UserType=0  "
                + " LEFT JOIN System_ParamValue p   WITH(NOLOCK) ON P.ParamValue = A.UserId and P.ParamTypeID='10400501' and A.UserType=1"
				+ " WHERE A.FlowId = @FlowID AND A.StepId = @StepID ";
            // 设置查询的条件

            ParameterList parms = new ParameterList();
            // A private ParameterList keeps this read out of the instance's shared Parameters, so
            // a pending insert or delete on the same object is not disturbed.
            parms.addParameter("@FlowID", SqlDbType.VarChar, 50, flowID);
            parms.addParameter("@StepID", SqlDbType.VarChar, 50, stepID);
            System.Data.DataTable objRetDataTable = new DataTable();
            // The rows are loaded into the new table, which is returned even when it is empty.
            DataSource.Query(strSQL, parms, objRetDataTable);
            parms.clareParameters();
            return objRetDataTable;
        }
        #endregion
		/// <summary>
		/// ///捞取处理人[可直接强制更改人员]
		/// </summary>
		/// <param name="flowID">流程ID</param>
		/// <param name="stepID">步骤ID</param>
		/// <returns></returns>
		public System.Data.DataTable BindUser(string ProgressID, string FlowID, string StepID)
		{
			// Chooses the handler list in order of precedence. First, if the progress already has
			// sub-progress rows with a real UserID for this step, those recorded handlers are
			// returned in SubProgressID order. Failing that, if no per-progress override exists in
			// WF_ProgressUser, the step's configured users are returned, skipping UserStatus 2 and
			// keeping rows where UserStatus is null. Otherwise the overrides are returned, grouped
			// so that each user appears once. The first and third branches return different
			// columns from the second, so callers must read by column name.
			string strSQL = @" IF  EXISTS(SELECT * FROM WF_SubProgress  WITH(NOLOCK)  WHERE UserID>0  and ProgressID=@ProgressID and StepID=@StepID) 
 BEGIN
		SELECT a.ProgressID,a.FlowID,a.StepID,a.UserID,D.UserName
		FROM WF_SubProgress A   WITH(NOLOCK) 
			LEFT JOIN System_Users D   WITH(NOLOCK) ON A.UserID = D.UserID 
			LEFT JOIN WF_FlowStep B   WITH(NOLOCK) ON A.FlowId = B.FlowId AND A.StepId = B.StepId  
		WHERE A.progressId = @ProgressID  and a.StepID=@StepID  
		ORDER BY A.subprogressId 
	END
	ELSE 
	BEGIN
		if not exists(select * from WF_ProgressUser   WITH(NOLOCK) where ProgressID=@ProgressID and StepID=@StepID) 
			begin 
				select a.*, case A.UserType when 0  then b.UserName when 1 then P.ParamValueName else '' end as UserName from wf_stepuser a  WITH(NOLOCK)  
					left join System_Users b   WITH(NOLOCK) on a.UserID=b.UserID and A.UserType=0 
                 LEFT JOIN System_ParamValue p   WITH(NOLOCK) ON P.ParamValue = A.UserId and P.ParamTypeID='10400501' and A.UserType=1
				where a.FlowID=@FlowID and a.StepID=@StepID And IsNull(UserStatus,1) Not IN(2)  
			end 
		else 
			begin 
				select a.ProgressID,a.FlowID,a.StepID,a.UserID, b.UserName  from WF_ProgressUser a  WITH(NOLOCK)  
					left join System_Users b   WITH(NOLOCK) on a.UserID=b.UserID 
				where a.ProgressID=@ProgressID and a.StepID=@StepID 
				group by a.ProgressID,a.FlowID,a.StepID,a.UserID,b.UserName 
			end 
END 
";

			// All three values are bound even though the first branch needs only ProgressID and
			// StepID, because every branch is in the same batch.
			ParameterList parms = new ParameterList();
			parms.addParameter("@ProgressID", SqlDbType.VarChar, 50, ProgressID);
			parms.addParameter("@FlowID", SqlDbType.VarChar, 50, FlowID);
			parms.addParameter("@StepID", SqlDbType.VarChar, 50, StepID);
			System.Data.DataTable objRetDataTable = new DataTable();
			DataSource.Query(strSQL, parms, objRetDataTable);
			parms.clareParameters();
			return objRetDataTable;
		}

        /// <summary>
        /// 根据指定的楼盘，流程ID和步骤ID检索步骤相关的处理人
        /// </summary>
        /// <param name="PrecinctID">楼盘ID</param>
        /// <param name="FlowID">流程号</param>
        /// <param name="StepID">步骤号</param>
        /// <returns>用户表</returns>
        public System.Data.DataTable BindHouseUser(string PrecinctID, string CustomerRoomID, string FlowID, string StepID)
        {
            // The table starts empty, so the later row-count checks send control to the next
            // fallback when the first stage is skipped.
            System.Data.DataTable df = new DataTable();
            string strDate;
            string strDate1;
            string strSQL;
            ParameterList parms;
            // The day window runs from midnight today up to midnight tomorrow, local time. On any
            // given day it covers that day only, so NowProcessedCount counts just today's workload
            // summary rows.
            strDate = DateTime.Now.ToString("yyyy-MM-dd"); 
            strDate1 = (DateTime.Now.AddDays(1)).ToString("yyyy-MM-dd");
            // First branch of stage one. The room's operators are those assigned to the room
            // itself, plus those assigned to a house whose AncestorID plus HouseID, followed by
            // '|', prefixes the room's AncestorID. They are matched to position rows through the
            // user's Business value.
            strSQL = " select distinct A.UserID as BusinessId,B.UserID, B.UserName,B.Asign,A.UserType,p.ParamValueName " +
               ",  isnull(sus.ProcessingCount,0) as ProcessingCount,isnull(sus.WaitProcessCount,0) as WaitProcessCount, isnull(suds.ProcessedCount,0) as NowProcessedCount" +
              ",sd.DepartmentID,sd.AncestorName as DepartmentName, p.ParamValueName as NameForUserType " +
                    " from  " +
                    " (select OperatorCode from CRM_OperatorHouse c   WITH(NOLOCK) where  c.HouseID = @CustomerRoomID" +
                    "     union   select   c.OperatorCode   from  CRM_HouseInfo X  WITH(NOLOCK) , CRM_OperatorHouse C  WITH(NOLOCK) " +
                    "     where  x.AncestorID like Convert(varchar,C.AncestorID)+Convert(varchar,C.HouseID)+'|%' and X.ID = @CustomerRoomID ) C  "+
                  "  inner Join System_Users B    WITH(NOLOCK) on C.OperatorCode=B.UserID " +
                    "  inner join WF_StepUser A    WITH(NOLOCK) on B.Business=A.UserID " +
                    "  inner join System_ParamValue p   WITH(NOLOCK) on p.ParamTypeID='10400501' and  P.ParamValue = A.UserId " +
                    "  left join System_Department sd   WITH(NOLOCK) on sd.DepartmentID =B.DepartmentID " +
                    "  left join SR_UserWorkload_Summary sus   WITH(NOLOCK) on sus.UserID=b.UserID" +
                   "  left join SR_UserDayWorkload_Summary suds   WITH(NOLOCK) on suds.UserID=b.UserID  and SummaryDateTime>='" + strDate + "' and SummaryDateTime<'" + strDate1 + "'" +
                    " where b.IsDifficulty!=3 and b.UserStatus!=2 and A.UserType=1 and A.FlowID=@FlowID and A.StepID=@StepID ";
            // Second branch of stage one, the same as the first except that positions are matched
            // through any System_UserDepartment BusinessID. A user can therefore qualify through a
            // secondary department. UNION removes rows that both branches produce.
            strSQL = strSQL + @"union  select distinct A.UserID as BusinessId,B.UserID, B.UserName,B.Asign,A.UserType,p.ParamValueName 
               ,  isnull(sus.ProcessingCount,0) as ProcessingCount,isnull(sus.WaitProcessCount,0) as WaitProcessCount, isnull(suds.ProcessedCount,0) as NowProcessedCount
              ,sd.DepartmentID,sd.AncestorName as DepartmentName, p.ParamValueName as NameForUserType " +
                   " from  " +
                   " (select OperatorCode from CRM_OperatorHouse c   WITH(NOLOCK) where  c.HouseID = @CustomerRoomID" +
                   "     union   select   c.OperatorCode   from  CRM_HouseInfo X  WITH(NOLOCK) , CRM_OperatorHouse C  WITH(NOLOCK) " +
                   "     where  x.AncestorID like Convert(varchar,C.AncestorID)+Convert(varchar,C.HouseID)+'|%' and X.ID = @CustomerRoomID ) C  " +
                 "  inner Join System_Users B    WITH(NOLOCK) on C.OperatorCode=B.UserID " +
                   "  inner join System_UserDepartment  sud  WITH(NOLOCK) on sud.UserID=B.UserID " +
                   "  inner join WF_StepUser A    WITH(NOLOCK) on sud.BusinessID=A.UserID " +
                   "  inner join System_ParamValue p   WITH(NOLOCK) on p.ParamTypeID='10400501' and  P.ParamValue = A.UserId " +
                   "  left join System_Department sd   WITH(NOLOCK) on sd.DepartmentID =B.DepartmentID " +
                   "  left join SR_UserWorkload_Summary sus   WITH(NOLOCK) on sus.UserID=b.UserID" +
                  "  left join SR_UserDayWorkload_Summary suds   WITH(NOLOCK) on suds.UserID=b.UserID  and SummaryDateTime>='" + strDate + "' and SummaryDateTime<'" + strDate1 + "'" +
                   " where  b.IsDifficulty!=3 and b.UserStatus!=2 and A.UserType=1 and A.FlowID=@FlowID and A.StepID=@StepID ";
            // Third branch of stage one, covering directly named users (UserType 0) among the
            // room's operators. The ordering puts position rows (type 1) before named users (type
            // 0), each group sorted by UserID.
            strSQL = strSQL + @"union  select distinct A.UserID as BusinessId, B.UserID,B.UserName,B.Asign,A.UserType ,'其他' as ParamValueName
                    , isnull(sus.ProcessingCount,0) as ProcessingCount,isnull(sus.WaitProcessCount,0) as WaitProcessCount, isnull(suds.ProcessedCount,0) as NowProcessedCount
              ,sd.DepartmentID,sd.AncestorName as DepartmentName,'' as NameForUserType" +
                    " from  " +
                    " (select OperatorCode from CRM_OperatorHouse c  WITH(NOLOCK) where  c.HouseID = @CustomerRoomID" +
                    "     union   select   c.OperatorCode   from  CRM_HouseInfo X  WITH(NOLOCK) , CRM_OperatorHouse C  WITH(NOLOCK) " +
                    " where  x.AncestorID like Convert(varchar,C.AncestorID)+Convert(varchar,C.HouseID)+'|%' and X.ID = @CustomerRoomID)  C  " +
                 "  inner Join  System_Users B   WITH(NOLOCK) on C.OperatorCode=B.UserID inner " +
                 " Join WF_StepUser A   WITH(NOLOCK) on B.UserID=A.UserID " +
                    "  left join System_Department sd   WITH(NOLOCK) on sd.DepartmentID =B.DepartmentID " +
                   "  left join SR_UserWorkload_Summary sus   WITH(NOLOCK) on sus.UserID=b.UserID" +
                  "  left join SR_UserDayWorkload_Summary suds   WITH(NOLOCK) on suds.UserID=b.UserID  and SummaryDateTime>='" + strDate + "' and SummaryDateTime<'" + strDate1 + "'" +
                    " where  b.IsDifficulty!=3 and b.UserStatus!=2 and A.UserType=0  and A.FlowID=@FlowID and A.StepID=@StepID order by A.UserType desc ,A.UserID";

            // Stage one runs only for a real room. An empty string or "0" skips it, and a null
            // room ID passes this test and is bound as the parameter.
            if ((CustomerRoomID != "") && (CustomerRoomID != "0"))
            {
                parms = new ParameterList();
                parms.addParameter("@CustomerRoomID", SqlDbType.VarChar, 50, CustomerRoomID);
                parms.addParameter("@FlowID", SqlDbType.VarChar, 50, FlowID);
                parms.addParameter("@StepID", SqlDbType.VarChar, 50, StepID);
                DataSource.Query(strSQL, parms, df);
                parms.clareParameters();
            }
            // Stage two applies when stage one was skipped or found nobody. It widens the search
            // to operators assigned directly to PrecinctID.
            if ((df == null) || (df.Rows.Count == 0))
            {
                // The same three branches as stage one, but restricted to C.HouseID = @PrecinctID
                // with no ancestor walk. They are joined with UNION ALL, so a user reached both
                // through Business and through a department row can appear twice.
                strSQL = "   select A.UserID as BusinessId,B.UserID, B.UserName,B.Asign,A.UserType,p.ParamValueName " +
               ",  isnull(sus.ProcessingCount,0) as ProcessingCount,isnull(sus.WaitProcessCount,0) as WaitProcessCount, isnull(suds.ProcessedCount,0) as NowProcessedCount"+
                    ",sd.DepartmentID,sd.AncestorName as DepartmentName, p.ParamValueName as NameForUserType " +
                    "  from   CRM_OperatorHouse C   WITH(NOLOCK)  inner Join " +
                    " System_Users B    WITH(NOLOCK) on C.OperatorCode=B.UserID " +
                    "  inner join WF_StepUser A    WITH(NOLOCK) on B.Business=A.UserID " +
                    "  inner join System_ParamValue p   WITH(NOLOCK) on p.ParamTypeID='10400501' and  P.ParamValue = A.UserId " +
                    "  left join System_Department sd   WITH(NOLOCK) on sd.DepartmentID =B.DepartmentID " +
                    "  left join SR_UserWorkload_Summary sus   WITH(NOLOCK) on sus.UserID=b.UserID" +
                   "  left join SR_UserDayWorkload_Summary suds   WITH(NOLOCK) on suds.UserID=b.UserID  and SummaryDateTime>='" + strDate + "' and SummaryDateTime<'" + strDate1 + "'" +
                    " where  b.IsDifficulty!=3 and b.UserStatus!=2 and A.UserType=1 and A.FlowID=@FlowID and A.StepID=@StepID and C.HouseID=@PrecinctID" +
                     " Union all  select A.UserID as BusinessId,B.UserID, B.UserName,B.Asign,A.UserType,p.ParamValueName "+
                    ",  isnull(sus.ProcessingCount,0) as ProcessingCount,isnull(sus.WaitProcessCount,0) as WaitProcessCount, isnull(suds.ProcessedCount,0) as NowProcessedCount" +
                    ",sd.DepartmentID,sd.AncestorName as DepartmentName, p.ParamValueName as NameForUserType " +
                    "    from   CRM_OperatorHouse C   WITH(NOLOCK)  inner Join " +
                    " System_Users B    WITH(NOLOCK) on C.OperatorCode=B.UserID " +
                    "  inner join System_UserDepartment  sud  WITH(NOLOCK) on sud.UserID=B.UserID " +
                    "  inner join WF_StepUser A    WITH(NOLOCK) on sud.BusinessID=A.UserID " +
                    "  inner join System_ParamValue p   WITH(NOLOCK) on p.ParamTypeID='10400501' and  P.ParamValue = A.UserId " +
                    "  left join System_Department sd   WITH(NOLOCK) on sd.DepartmentID =B.DepartmentID " +
                    "  left join SR_UserWorkload_Summary sus   WITH(NOLOCK) on sus.UserID=b.UserID" +
                   "  left join SR_UserDayWorkload_Summary suds   WITH(NOLOCK) on suds.UserID=b.UserID  and SummaryDateTime>='" + strDate + "' and SummaryDateTime<'" + strDate1 + "'" +
                    " where  b.IsDifficulty!=3 and b.UserStatus!=2 and A.UserType=1 and A.FlowID=@FlowID and A.StepID=@StepID and C.HouseID=@PrecinctID";

                // Named-user branch for the precinct. Its order by applies to the whole union.
                strSQL = strSQL + " Union all select distinct A.UserID as BusinessId, B.UserID,B.UserName,B.Asign,A.UserType ,'其他' as ParamValueName " +
                    ",  isnull(sus.ProcessingCount,0) as ProcessingCount,isnull(sus.WaitProcessCount,0) as WaitProcessCount, isnull(suds.ProcessedCount,0) as NowProcessedCount" +
                    ",sd.DepartmentID,sd.AncestorName as DepartmentName,'' as NameForUserType"+
                    " from  " +
                    " (select OperatorCode from CRM_OperatorHouse c  WITH(NOLOCK) where  c.HouseID = @PrecinctID)  C  inner Join " +
                 "  System_Users B   WITH(NOLOCK) on C.OperatorCode=B.UserID " +
                 " inner Join WF_StepUser A   WITH(NOLOCK) on B.UserID=A.UserID " +
                    "  left join System_Department sd   WITH(NOLOCK) on sd.DepartmentID =B.DepartmentID " +
                   "  left join SR_UserWorkload_Summary sus   WITH(NOLOCK) on sus.UserID=b.UserID" +
                  "  left join SR_UserDayWorkload_Summary suds   WITH(NOLOCK) on suds.UserID=b.UserID  and SummaryDateTime>='" + strDate + "' and SummaryDateTime<'" + strDate1 + "'" +
                    " where  b.IsDifficulty!=3 and b.UserStatus!=2 and A.UserType=0  and A.FlowID=@FlowID and A.StepID=@StepID order by A.UserType desc ,A.UserID";
                df = new DataTable();
                parms = new ParameterList();
                parms.addParameter("@PrecinctID", SqlDbType.VarChar, 50, PrecinctID);
                parms.addParameter("@FlowID", SqlDbType.VarChar, 50, FlowID);
                parms.addParameter("@StepID", SqlDbType.VarChar, 50, StepID);
                DataSource.Query(strSQL, parms, df);
                parms.clareParameters();
            }


            // Stage three applies when neither house-based stage found anyone. It drops the house
            // restriction completely.
            if ((df == null) || (df.Rows.Count == 0))
            {
                // Returns every eligible named user (UserType 0) on the step, with BusinessId
                // fixed at 0. Position-based handlers are not offered at this stage.
                strSQL = " select 0 as BusinessId, B.UserID,B.UserName,B.Asign,A.UserType ,'其他' as ParamValueName " +
                    ",  isnull(sus.ProcessingCount,0) as ProcessingCount,isnull(sus.WaitProcessCount,0) as WaitProcessCount, isnull(suds.ProcessedCount,0) as NowProcessedCount" +
                    ",sd.DepartmentID,sd.AncestorName as DepartmentName,'' as NameForUserType" +
                    "  from  " +
                     " System_Users B   WITH(NOLOCK) inner Join " +
                 " WF_StepUser A   WITH(NOLOCK) on B.UserID=A.UserID " +
                    "  left join System_Department sd   WITH(NOLOCK) on sd.DepartmentID =B.DepartmentID " +
                   "  left join SR_UserWorkload_Summary sus   WITH(NOLOCK) on sus.UserID=b.UserID" +
                  "  left join SR_UserDayWorkload_Summary suds   WITH(NOLOCK) on suds.UserID=b.UserID  and SummaryDateTime>='" + strDate + "' and SummaryDateTime<'" + strDate1 + "'" +
                    " where  b.IsDifficulty!=3 and b.UserStatus!=2 and A.UserType=0  and A.FlowID=@FlowID and A.StepID=@StepID order by A.UserType desc ,A.UserID";
                df = new DataTable();
                parms = new ParameterList();
                parms.addParameter("@FlowID", SqlDbType.VarChar, 50, FlowID);
                parms.addParameter("@StepID", SqlDbType.VarChar, 50, StepID);
                DataSource.Query(strSQL, parms, df);
                parms.clareParameters();
            }

            // The table returned may still be empty if the step has no eligible named users.
            return df;
        }
        //设置人
        public int batchSet( string flowID, string stepID, ArrayList userList)
        {
            // Counts only the inserts whose submit result is greater than 0.
            int iLoc = 0;
            

            // 设置查询条件
            this.Parameters.addParameter("@flowID", SqlDbType.VarChar, 50, flowID);
            // These parameters and conditions select the step's existing rows for the delete that
            // follows.
            this.Parameters.addParameter("@stepID", SqlDbType.VarChar, 50, stepID);
            this.Parameters.addConditions("AND","flowID=@flowID");
            this.Parameters.addConditions("AND","stepID=@stepID");
            // 删除原有的记录
            this.submit(OperatorType.Delete,LoggerType.Operator);

            // An empty list leaves the step with no handlers and reports 0 in the message.
            for (int i=0;i<userList.Count;i++)
            {
                // Every element must be a string, otherwise the cast throws InvalidCastException
                // partway through, after earlier rows have been inserted.
                string userID = (string)userList[i];
                
                //插入新记录
                this.Parameters.addParameter("@flowID",flowID);
                this.Parameters.addParameter("@stepID",stepID);
                this.Parameters.addParameter("@userID",userID);

                // Each insert is given its own flow, step and user parameters, so the parameters
                // must be re-added on every pass before submit.
                if(this.submit(OperatorType.Insert,LoggerType.Operator)>0) iLoc++;
            }
            // 发布提示信息
            PublicFuction.PopMsg("成功设置" + iLoc + "个人员!");

            // The return value is 100 whatever the number of inserts; the success count reaches
            // the user only through the message shown above.
            return 100;
        }
		
		/// <summary>
		/// 删除步骤中的操作人员
		/// </summary>
		/// <param name="flowID">流程ID</param>
		/// <param name="stepID">流程步骤ID</param>
		/// <param name="userID">用户ID</param>
		/// <returns>操作结果,包括代码和消息</returns>
		public ReturnCode DeleteUser(long flowID, long stepID,long userID )
		{
			// Code 100 stands for success and is changed to -1 only when submit reports a negative
			// result.
			ReturnCode returnCode = new ReturnCode();
			returnCode.Code = 100;		

			// 设置要更新的条件
			this.Parameters.addConditions("AND","flowID=" + flowID);
			// The long IDs are written into the conditions as numbers, so all three must match for
			// a row to be deleted.
			this.Parameters.addConditions("AND","stepID=" + stepID);
			this.Parameters.addConditions("AND","UserID=" + userID);

			// 在记录日志的情况下删除一条记录
			if (this.submit(OperatorType.Delete, LoggerType.Operator) < 0)
			{
				returnCode.Code = -1;
				returnCode.Summary = "删除失败,数据库异常";
			}			
			
			return returnCode;
		}
        //删除人员根据ＩＤ
        public ReturnCode DeleteUserByID(string ID)
        {
            // Code 100 stands for success, and -1 marks a failed submit.
            ReturnCode returnCode = new ReturnCode();
            returnCode.Code = 100;

            // 设置要更新的条件
            string[] IDs = ID.Split(',');
            // Each comma-separated value is bound as its own parameter, and its slot in the array
            // is replaced by the parameter name. For example, "12,15" binds @ID0 = "12" and @ID1 =
            // "15". An empty string still yields one element, binding @ID0 to "".
            for (int i = 0; i < IDs.Length; i++)
            {
                this.Parameters.addParameter("@ID" + i, SqlDbType.VarChar, 50, IDs[i]);
                IDs[i] = "@ID" + i;
            }
            // Continuing the example, the condition becomes "ID in (@ID0,@ID1)". A null ID throws
            // at Split before anything is added.
            this.Parameters.addConditions("AND", "ID  in  (" + string.Join(",", IDs) + ") ");

            // 在记录日志的情况下删除一条记录
            if (this.submit(OperatorType.Delete, LoggerType.Operator) < 0)
            {
                returnCode.Code = -1;
                returnCode.Summary = "删除失败,数据库异常";
            }

            return returnCode;
        }
		
		/// <summary>
		/// 增加步骤中的操作人员
		/// </summary>
		/// <param name="flowID">流程ID</param>
		/// <param name="stepID">流程步骤ID</param>
		/// <param name="userID">用户ID</param>
		/// <returns>操作结果,包括代码和消息</returns>
		public  ReturnCode AddUser(long flowID, long stepID,long userID)
		{
			// Same result convention as DeleteUser: 100 unless submit returns a negative value.
			ReturnCode returnCode = new ReturnCode();
			returnCode.Code = 100;	

			// 设置要增加的数据
			this.Parameters.addParameter("@flowID",flowID.ToString());
			this.Parameters.addParameter("@stepID",stepID.ToString());
			this.Parameters.addParameter("@userID",userID.ToString());


			// 在记录日志的情况下增加一条记录
			if (this.submit(OperatorType.Insert, LoggerType.Operator) < 0)
			{
				returnCode.Code = -1;
				returnCode.Summary = "新增失败,数据库异常";
			}	
			
			return returnCode;
		}
        /// <summary>
        /// 新增加操作人
        /// </summary>
        /// <param name="flowID">流程ID</param>
        /// <param name="stepID">流程步骤ID</param>
        /// <param name="CreateUserID">创建人</param>
        /// <param name="userList">用户列表</param>
        /// <param name="userTypeList">用户类型列表</param>
        /// <param name="userRangeList">用户范围列表</param>
        /// <returns>记成功录数</returns>
        public int AddUserNew(string flowID, string stepID, string CreateUserID, ArrayList userList, ArrayList userTypeList, ArrayList userRangeList)
        {
            // Unlike batchSet, nothing is deleted first, so rows already on the step stay and new
            // ones are added next to them.
            int iLoc = 0;
            for (int i = 0; i < userList.Count; i++)
            {
                string userID = (string)userList[i];
                // The three lists are read in parallel by index. userTypeList and userRangeList
                // must be at least as long as userList, or indexing throws
                // ArgumentOutOfRangeException.
                string userType = (string)userTypeList[i];
                string userRange = (string)userRangeList[i];

                //插入新记录
                this.Parameters.addParameter("@flowID", flowID);
                this.Parameters.addParameter("@stepID", stepID);
                this.Parameters.addParameter("@userID", userID);
                this.Parameters.addParameter("@CreateUserID", CreateUserID);
                this.Parameters.addParameter("@userType", userType);
                this.Parameters.addParameter("@userRange", userRange);


                // All six values are re-added before each submit, since every insert takes its
                // parameters from the shared Parameters object.
                if (this.submit(OperatorType.Insert, LoggerType.Operator) > 0) iLoc++;
            }
            // Returns how many inserts succeeded; 0 means none did, or that the list was empty.
            return iLoc;
        }
    }
}
