/*
 * Reads and writes string values under one current-user registry key that all three methods share
 * through uvbase. Each method catches any exception and logs it to the console, and the getters
 * return an empty string when the key, the value or access is missing.
 */
using Microsoft.Win32;
using System;

namespace LoadBankUI.Trending
{
	public static class UView
	{
		public const string DownloadLink = "http://www.vendor.example/U-View.html";

		private const string uvbase = @"SOFTWARE\PrileVo.\SiteAnalyzer";
		public static void SetSitePath(string NewSitePath)
		{
			try
			{
				// Opening with writable true does not create a missing key, so when the key is
				// absent nothing is written.
				RegistryKey rowKeyCU = Registry.CurrentUser.OpenSubKey(uvbase, true);
				if (rowKeyCU != null)
				{
					rowKeyCU.SetValue("SitePath", NewSitePath);
				}
			}
			catch(Exception e)
			{
				Console.WriteLine(DateTime.Now.ToString() + " ::: SetSitePath() => " + e?.ToString());
			}
		}
		public static string GetSitePath()
		{
			string strSitePath = "";
			try
			{
				RegistryKey rowKeyCU = Registry.CurrentUser.OpenSubKey(uvbase, false);
				if (rowKeyCU != null)
				{
					// The empty default and the null fallback together make sure callers never get
					// null.
					strSitePath = rowKeyCU.GetValue("SitePath", "")?.ToString() ?? "";
				}
			}
			catch (Exception e)
			{
				Console.WriteLine(DateTime.Now.ToString() + " ::: GetSitePath() => " + e?.ToString());
			}

			return strSitePath;
		}
		public static string GetExePath()
		{
			string strSitePath = "";
			try
			{
				RegistryKey rowKeyCU = Registry.CurrentUser.OpenSubKey(uvbase, false);
				if (rowKeyCU != null)
				{
					// Reads another value from the same key.
					strSitePath = rowKeyCU.GetValue("ExePath", "")?.ToString() ?? "";
				}
			}
			catch (Exception e)
			{
				Console.WriteLine(DateTime.Now.ToString() + " ::: GetExePath() => " + e?.ToString());
			}

			return strSitePath;
		}
	}
}
