using System;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.IO;
using COSystemLib.Base;
using WorkFlowLib;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WorkFlowLib.Tests
{
	public class WorkFlowSubProgressTests
	{
		/// <summary>
		/// 每个测试按脚本重建数据库
		/// </summary>
		public WorkFlowSubProgressTests()
		{
			DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
			builder.ConnectionString = ConfigurationManager.ConnectionStrings["COSystem"].ConnectionString;
			File.Delete((string)builder["Data Source"]);
			DataSource.Execute(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WorkFlowLib.sql")), null);
			DataSource.Execute("INSERT INTO WF_FlowStep (FlowID, StepID, StepName, InterfaceID, StepFlag) VALUES (7, 1, '申请', 11, 0); INSERT INTO WF_FlowStep (FlowID, StepID, StepName, InterfaceID, StepFlag) VALUES (7, 2, '审批', 12, 1)", null);
		}

		[Fact]
		public void AddRecordsStepsNumberedPerProgress()
		{
			WorkFlowSubProgress subProgress = new WorkFlowSubProgress();
			Assert.Equal(1, subProgress.add("500", "7", "1", "21", "1", "2026-12-01", null, "提交", null));
			Assert.Equal(1, subProgress.add("500", "7", "2", "22", "4", "2026-12-02", "2026-12-03", "同意", "9"));

			DataTable history = subProgress.queryHistory(500);
			Assert.Equal(2, history.Rows.Count);
			Assert.Equal(1L, Convert.ToInt64(history.Rows[0]["SubProgressID"]));
			Assert.Equal("申请", history.Rows[0]["StepName"]);
			Assert.Equal(2L, Convert.ToInt64(history.Rows[1]["SubProgressID"]));
			Assert.Equal("审批", history.Rows[1]["StepName"]);
		}
	}
}
