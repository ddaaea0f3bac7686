/*
 * Checks WorkFlowSubProgress and WorkFlowStepUser against a database file that is rebuilt before
 * each test from WorkFlowLib.sql and fixed seed rows: flow 7 with steps 1 and 2, position 300, one
 * department and seven users. The file path comes from the COSystem connection string and is read
 * once, before any test sets HttpContext.Current. Parallel runs are turned off because every test
 * uses that one file. Column joins a column's values with commas, writing null as empty, so the
 * assertions also check row order.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Web;
using COSystemLib;
using COSystemLib.Base;
using WorkFlowLib;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WorkFlowLib.Tests
{
	public class WorkFlowLibTests
	{
		/// <summary>
		/// 数据库文件:在设置HttpContext之前读取(Mono此后按web.config读取配置)
		/// </summary>
		private static readonly string DatabaseFile = (string)new DbConnectionStringBuilder { ConnectionString = ConfigurationManager.ConnectionStrings["COSystem"].ConnectionString }["Data Source"];

		/// <summary>
		/// 每个测试按脚本重建数据库:流程7的两个步骤,职位300(客服),人员
		/// </summary>
		public WorkFlowLibTests()
		{
			// xUnit creates a new instance for each test, so this rebuild runs before every test
			// and each one starts from the same rows.
			File.Delete(DatabaseFile);
			Sql(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WorkFlowLib.sql")));
			// Step 1 carries 11 and 0 and step 2 carries 12 and 1, which the history test reads
			// back as InterfaceID and StepFlag.
			Sql("INSERT INTO WF_FlowStep VALUES (7, 1, '申请', 11, 0), (7, 2, '审批', 12, 1)");
			Sql("INSERT INTO System_ParamValue VALUES ('10400501', '300', '客服')");
			Sql("INSERT INTO System_Department VALUES (1, '客服部', '公司/客服部')");
			// User 23 has 3 in the sixth column and user 24 has 2 in the last, where 21 and 22
			// have 0 and 1; the house test expects both left out of the room list, and 31 and 32
			// hold position 0.
			Sql("INSERT INTO System_Users VALUES (21, '张三', 1, 'A', 300, 0, 1), (22, '李四', 1, 'B', 300, 0, 1), (23, '王五', 1, 'C', 300, 3, 1), "
				+ "(24, '赵六', 1, 'D', 300, 0, 2), (25, '钱七', 1, 'E', 300, 0, 1), (31, '孙八', 1, 'F', 0, 0, 1), (32, '周九', 1, 'G', 0, 0, 2)");
		}

		private static void Sql(string sql)
		{
			DataSource.Execute(sql, null);
		}

		private static string Column(DataTable table, string column)
		{
			return string.Join(",", table.Rows.Cast<DataRow>().Select(row => PublicFuction.CNullToStr(row[column])));
		}

		[Fact]
		public void AddRecordsStepsNumberedPerProgress()
		{
			WorkFlowSubProgress subProgress = new WorkFlowSubProgress();
			Assert.Equal(1, subProgress.add("500", "7", "1", "21", "1", "2026-12-01", null, "提交", null));
			Assert.Equal(1, subProgress.add("500", "7", "2", "22", "4", "2026-12-02", "2026-12-03", "同意", "9"));

			DataTable history = subProgress.queryHistory(500);
			Assert.Equal("1,2", Column(history, "SubProgressID"));
			Assert.Equal("申请,审批", Column(history, "StepName"));
		}

		[Fact]
		public void AddCountsPerProgressUpdateChangesOnlyGivenFieldsDeleteRemovesByID()
		{
			WorkFlowSubProgress subProgress = new WorkFlowSubProgress();
			subProgress.add("500", "7", "1", "21", "1", "2026-12-01", null, "提交", null);
			subProgress.add("500", "7", "2", "22", "1", "2026-12-02", null, null, null);
			subProgress.add("501", "7", "1", "23", "1", "2026-12-03", null, null, null);
			Assert.Equal("1", Column(subProgress.queryHistory(501), "SubProgressID"));
			// Conditions put straight into the shared Parameters are used, and then cleared, by
			// the next submit, which returns the selected row count.
			subProgress.Parameters.addConditions("AND", "ProgressID=501");
			Assert.Equal(1, subProgress.submit(OperatorType.Select));
			Assert.Equal("23", Column(subProgress.ResultTable, "UserID"));

			// Arguments given as null leave their fields alone: only status and deal date change,
			// while start date and advice stay as added.
			Assert.Equal(1, subProgress.update("4", null, "2026-12-05", null, null, 1));
			DataTable row = subProgress.getInfo("500", "1", "21");
			Assert.Equal("4", Column(row, "OperatorStatus"));
			Assert.Equal(new DateTime(2026, 12, 5), row.Rows[0]["DealDate"]);
			Assert.Equal(new DateTime(2026, 12, 1), row.Rows[0]["StartDate"]);
			Assert.Equal("提交", Column(row, "Advice"));

			// The 1 here is the row's own key, meaning the first row added, not its SubProgressID,
			// since progress 501's row numbered 1 is still there afterwards.
			Assert.Equal(1, subProgress.delete(1));
			Assert.Equal("22", Column(subProgress.queryHistory(500), "UserID"));
			Assert.Equal("23", Column(subProgress.queryHistory(501), "UserID"));
		}

		[Fact]
		public void ReadsHistoryOfAProgress()
		{
			WorkFlowSubProgress subProgress = new WorkFlowSubProgress();
			subProgress.add("500", "7", "2", "22", "1", "2026-12-02", null, null, null);
			subProgress.add("500", "7", "1", "21", "4", "2026-12-01", null, null, null);
			subProgress.add("501", "7", "1", "23", "1", "2026-12-03", null, null, null);

			// With 2, only the step-2 row comes back; with 3, both rows come back, in the order
			// they were added.
			Assert.Equal("审批", Column(subProgress.queryHistory(500, 2), "StepName"));
			DataTable history = subProgress.queryHistory(500, 3);
			Assert.Equal("审批,申请", Column(history, "StepName"));
			Assert.Equal("12,11", Column(history, "InterfaceID"));
			Assert.Equal("1,0", Column(history, "StepFlag"));

			DataTable query = subProgress.Query(" AND A.ProgressID=500 ");
			Assert.Equal("李四,张三", Column(query, "UserName"));
			Assert.Equal("客服部,客服部", Column(query, "DepartmentName"));

			// The middle argument matches SubProgressID, not StepID: row 2 of progress 500 is user
			// 21's step-1 row, so user 22 has no row 2.
			Assert.Equal("21", Column(subProgress.getInfo("500", "2", "21"), "UserID"));
			Assert.Equal(0, subProgress.getInfo("500", "2", "22").Rows.Count);

			Assert.Equal(2, subProgress.find("500"));
			Assert.Equal("22,21", Column(subProgress.ResultTable, "UserID"));
		}

		[Fact]
		public void IsAttendOnlyForThatUsersRowWithStatus4()
		{
			WorkFlowSubProgress subProgress = new WorkFlowSubProgress();
			subProgress.add("500", "7", "1", "21", "4", "2026-12-01", null, null, null);
			subProgress.add("500", "7", "2", "22", "1", "2026-12-02", null, null, null);

			Assert.True(subProgress.IsAttend(500, 21));
			Assert.False(subProgress.IsAttend(500, 22));
			Assert.False(subProgress.IsAttend(500, 23));
			Assert.False(subProgress.IsAttend(501, 21));
		}

		[Fact]
		public void ListsTheHandlersOfAStep()
		{
			// UserType 1 makes UserID a position, so 300 lists as 客服; UserRange 1 reads 全部 and 0
			// an empty name, and creator 25 resolves to 钱七.
			Sql("INSERT INTO WF_StepUser (FlowID, StepID, UserID, UserType, UserRange, CreateUserID) VALUES (7, 2, 21, 0, 0, 25), (7, 2, 300, 1, 1, 25), (7, 1, 22, 0, 0, 25)");
			WorkFlowStepUser stepUser = new WorkFlowStepUser();

			Assert.Equal(2, stepUser.find("7", "2"));
			Assert.Equal("张三,客服", Column(stepUser.ResultTable, "UserName"));
			Assert.Equal("特定处理人,特定职位", Column(stepUser.ResultTable, "UserTypeName"));
			Assert.Equal(",全部", Column(stepUser.ResultTable, "UserRangeName"));
			Assert.Equal("钱七,钱七", Column(stepUser.ResultTable, "CreateUserName"));

			Assert.Equal("张三,客服", Column(stepUser.findUser("7", "2"), "UserName"));
		}

		[Fact]
		public void SetsTheHandlersOfAStep()
		{
			WorkFlowStepUser stepUser = new WorkFlowStepUser();
			Assert.Equal(100, stepUser.AddUser(7, 2, 21).Code);
			Assert.Equal(100, stepUser.AddUser(7, 1, 21).Code);

			StringWriter page = new StringWriter();
			HttpContext.Current = new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(page));
			// batchSet replaces step 2's handlers: 21 is gone and 22 and 25 remain, while step 1
			// keeps 21.
			Assert.Equal(100, stepUser.batchSet("7", "2", new ArrayList { "22", "25" }));
			Assert.Contains("alert('成功设置2个人员!')", page.ToString());
			Assert.Equal("22,25", Column(stepUser.findUser("7", "2"), "UserID"));
			Assert.Equal("21", Column(stepUser.findUser("7", "1"), "UserID"));

			// Each list position gives one row, 300 as a position with range 1 and 31 as a user
			// with range 0. Both are added beside the existing 21, so step 1 ends with three rows.
			Assert.Equal(2, stepUser.AddUserNew("7", "1", "25", new ArrayList { "300", "31" }, new ArrayList { "1", "0" }, new ArrayList { "1", "0" }));
			stepUser.find("7", "1");
			Assert.Equal("0,1,0", Column(stepUser.ResultTable, "UserType"));
			Assert.Equal("0,1,0", Column(stepUser.ResultTable, "UserRange"));
			Assert.Equal("张三,客服,孙八", Column(stepUser.ResultTable, "UserName"));
		}

		[Fact]
		public void RemovesOnlyTheNamedHandlersAndReportsDatabaseErrors()
		{
			WorkFlowStepUser stepUser = new WorkFlowStepUser();
			stepUser.AddUser(7, 2, 21);
			stepUser.AddUser(7, 2, 22);
			stepUser.AddUser(7, 1, 21);
			stepUser.AddUser(7, 2, 25);

			Assert.Equal(100, stepUser.DeleteUser(7, 2, 21).Code);
			Assert.Equal("22,25", Column(stepUser.findUser("7", "2"), "UserID"));
			Assert.Equal("21", Column(stepUser.findUser("7", "1"), "UserID"));
			// Rows got keys 1 to 4 in the order added. Row 1 went with DeleteUser, so deleting 2
			// and 3 removes 22 from step 2 and 21 from step 1, leaving only 25.
			Assert.Equal(100, stepUser.DeleteUserByID("2,3").Code);
			Assert.Equal("25", Column(stepUser.findUser("7", "2"), "UserID"));
			Assert.Equal("", Column(stepUser.findUser("7", "1"), "UserID"));

			// Without the table every statement fails, so the -1 codes and failure messages are
			// checked.
			Sql("DROP TABLE WF_StepUser");
			ReturnCode deleted = stepUser.DeleteUser(7, 2, 25);
			Assert.Equal(-1, deleted.Code);
			Assert.Equal("删除失败,数据库异常", deleted.Summary);
			Assert.Equal(-1, stepUser.DeleteUserByID("4").Code);
			ReturnCode added = stepUser.AddUser(7, 2, 21);
			Assert.Equal(-1, added.Code);
			Assert.Equal("新增失败,数据库异常", added.Summary);
		}

		[Fact]
		public void BindUserTakesSubProgressElseStepUsersElseProgressUsers()
		{
			Sql("INSERT INTO WF_StepUser (FlowID, StepID, UserID, UserType) VALUES (7, 2, 31, 0), (7, 2, 32, 0), (7, 2, 300, 1)");
			Sql("INSERT INTO WF_ProgressUser VALUES (600, 7, 2, 23), (600, 7, 2, 23), (600, 7, 2, 24), (700, 7, 1, 25)");
			WorkFlowSubProgress subProgress = new WorkFlowSubProgress();
			subProgress.add("500", "7", "2", "22", "1", "2026-12-02", null, null, null);
			subProgress.add("500", "7", "2", "21", "1", "2026-12-02", null, null, null);
			subProgress.add("600", "7", "1", "25", "1", "2026-12-02", null, null, null);
			WorkFlowStepUser stepUser = new WorkFlowStepUser();

			Assert.Equal("李四,张三", Column(stepUser.BindUser("500", "7", "2"), "UserName"));
			// Progress 600 has a sub-progress row only at step 1, so its progress users for step 2
			// come back ahead of the step's own handlers, with 23 listed once despite two rows.
			Assert.Equal("王五,赵六", Column(stepUser.BindUser("600", "7", "2"), "UserName"));
			// Progress 700 has neither sub-progress rows nor progress users at step 2, so step 2's
			// handlers return: user 31 and position 300, without 32.
			Assert.Equal("孙八,客服", Column(stepUser.BindUser("700", "7", "2"), "UserName"));
		}

		[Fact]
		public void BindHouseUserTakesRoomElsePrecinctElseStepPeople()
		{
			string today = DateTime.Now.ToString("yyyy-MM-dd");
			string yesterday = DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd");
			Sql("INSERT INTO WF_StepUser (FlowID, StepID, UserID, UserType) VALUES (7, 2, 300, 1), (7, 2, 31, 0), (7, 2, 32, 0)");
			Sql("INSERT INTO CRM_HouseInfo VALUES (1001, '|5|100|'), (100, '|5|')");
			// The room list expects 21 on house 1001 and 22 on house 100, whose id appears in
			// 1001's path |5|100|; 25 on house 1 is not included.
			Sql("INSERT INTO CRM_OperatorHouse VALUES (21, 1001, '|5|100|'), (23, 1001, '|5|100|'), (24, 1001, '|5|100|'), (22, 100, '|5|'), (25, 1, '|')");
			Sql("INSERT INTO SR_UserWorkload_Summary VALUES (21, 3, 4)");
			// The dates are built from today, so the day count for user 21 should be 5, not 9 or
			// 14.
			Sql("INSERT INTO SR_UserDayWorkload_Summary VALUES (21, '" + today + " 10:00:00', 5), (21, '" + yesterday + " 10:00:00', 9)");
			WorkFlowStepUser stepUser = new WorkFlowStepUser();

			DataTable room = stepUser.BindHouseUser("1", "1001", "7", "2");
			Assert.Equal("21,22", Column(room, "UserID"));
			Assert.Equal("客服,客服", Column(room, "ParamValueName"));
			Assert.Equal("3,0", Column(room, "ProcessingCount"));
			Assert.Equal("4,0", Column(room, "WaitProcessCount"));
			Assert.Equal("5,0", Column(room, "NowProcessedCount"));
			Assert.Equal("公司/客服部,公司/客服部", Column(room, "DepartmentName"));

			Assert.Equal("25", Column(stepUser.BindHouseUser("1", "0", "7", "2"), "UserID"));
			Assert.Equal("25", Column(stepUser.BindHouseUser("1", "9999", "7", "2"), "UserID"));

			// With first argument 2, the step's handlers come back: only 31, whose ParamValueName
			// is 其他, while 32 and the position row 300 are left out.
			DataTable step = stepUser.BindHouseUser("2", "0", "7", "2");
			Assert.Equal("31", Column(step, "UserID"));
			Assert.Equal("其他", Column(step, "ParamValueName"));
		}
	}
}
