/*
 * Builds a fresh database from the WorkFlowLib.sql script and seeds one position, three users and
 * the two steps of flow 7. It then records two handling rows for progress 500, sets step 2's
 * handlers, and prints the bound users, the history and one attendance check. The seeding and both
 * add calls run before HttpContext.Current is set. batchSet runs after it because it writes its
 * prompt into the current response, which here is the console.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Web;
using COSystemLib.Base;
using WorkFlowLib;

namespace WorkFlowExample
{
	/// <summary>
	/// 示例:设置步骤的处理人并绑定,记录两个办理步骤并查询
	/// </summary>
	class Program
	{
		static void Main()
		{
			string folder = AppDomain.CurrentDomain.BaseDirectory;
			// File.Delete does not throw when the file is absent, so a first run works as well.
			File.Delete(Path.Combine(folder, "WorkFlowExample.db"));
			DataSource.Execute(File.ReadAllText(Path.Combine(folder, "WorkFlowLib.sql")), null);
			DataSource.Execute("INSERT INTO System_ParamValue VALUES ('10400501', '300', '客服');"
				+ "INSERT INTO System_Users (UserID, UserName, Business, UserStatus) VALUES (21, '张三', 300, 1), (22, '李四', 300, 1), (23, '王五', 300, 2);"
				+ "INSERT INTO WF_FlowStep (FlowID, StepID, StepName) VALUES (7, 1, '申请'), (7, 2, '审批')", null);

			WorkFlowSubProgress subProgress = new WorkFlowSubProgress();
			subProgress.add("500", "7", "1", "21", "1", "2026-12-01", null, "提交", null);
			subProgress.add("500", "7", "2", "22", "4", "2026-12-02", "2026-12-02", "同意", null);

			// 页面的部分:提示信息写到控制台(Mono 此后按 web.config 读取配置,故放在首次读取配置和日志之后)
			HttpContext.Current = new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(Console.Out));
			WorkFlowStepUser stepUser = new WorkFlowStepUser();
			stepUser.batchSet("7", "2", new ArrayList { "21", "22", "23" });
			Console.WriteLine();
			Print("BindUser(600, 7, 2)", stepUser.BindUser("600", "7", "2"), "UserID", "UserName");
			Print("queryHistory(500)", subProgress.queryHistory(500), "SubProgressID", "StepName", "UserID", "OperatorStatus", "Advice");
			// User 22's row above has status 4, which the tests show IsAttend needs, so this
			// prints True.
			Console.WriteLine("IsAttend(500, 22): " + subProgress.IsAttend(500, 22));
		}

		static void Print(string title, DataTable table, params string[] columns)
		{
			Console.WriteLine(title + ":");
			foreach (DataRow row in table.Rows)
			{
				foreach (string column in columns) Console.Write("  " + column + "=" + row[column]);
				Console.WriteLine();
			}
		}
	}
}
