/*
 * Shared helpers that turn database values into text and show a message in the page; the message
 * helper needs HttpContext.Current to be set first.
 */
using System;
using System.Web;

namespace COSystemLib
{
	/// <summary>
	/// 公共函数
	/// </summary>
	public class PublicFuction
	{
		/// <summary>
		/// 转为字符串,null和DBNull为""
		/// </summary>
		public static string CNullToStr(object value)
		{
			return (value == null || value == DBNull.Value) ? "" : value.ToString();
		}

		/// <summary>
		/// 在当前页面弹出提示信息
		/// </summary>
		public static void PopMsg(string msg)
		{
			HttpContext.Current.Response.Write("<script language='javascript'>alert('" + msg + "');</script>");
		}
	}
}
