/*
 * Serves a web view of load bank state over HTTP using HttpListener. StartUp opens a wildcard
 * prefix on one port and runs TaskLoop on a worker thread, which blocks on GetContext and hands
 * each request to ProcessContext. KeepGoing and listener are the shared state that Stop clears to
 * end the loop. ProcessContext dispatches on the URL's local path. Fixed endpoints build JSON,
 * images or a manifest in memory, while the /Files/, /CustomHTML/, /Trending/, /Logs/ and /SysLog/
 * prefixes map onto directories through FigureOutWhat, which resolves and confines the path before
 * a file is read or a listing is rendered. Each branch only fills a content type, body and status,
 * and SendData writes them once at the end.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using LoadBankUI.LiveCharts;
using NorvoRo.Loadbank;

namespace LoadBankUI.Http {
	public static class TheHTTPServer {
		/// <summary>
		/// Returns the bytes of a named resource; GetSysLog is the one instance, and ProcessContext
		/// calls it with "syslog.txt".
		/// </summary>
		public delegate byte[] GetResource(string pathstr);

		/// <summary>
		/// Set to the current time at the start of every ProcessContext call; stays null until the
		/// first request is handled.
		/// </summary>
		public static DateTime? LastActivity = null;
		/// <summary>
		/// Loop condition for TaskLoop. StartUp sets it true before starting the listener; it is
		/// cleared by Stop, or by TaskLoop when an exception arrives after the listener has stopped
		/// listening.
		/// </summary>
		public static bool KeepGoing = false;

		/// <summary>
		/// Null whenever the server is stopped. StartUp creates a new listener only while this is
		/// null, and resets it to null when startup fails.
		/// </summary>
		public static HttpListener? listener = null;

		public const ushort Default_Port = 8001;

		/// <summary>
		/// Holds the exception from the most recent failed StartUp; cleared at the beginning of
		/// each attempt so a stale error does not linger after a successful restart.
		/// </summary>
		public static Exception? eeStartup = null;
		/// <summary>
		/// Must be assigned before a /syslog.txt request arrives; the null-forgiving initializer
		/// leaves it null until then.
		/// </summary>
		public static GetResource GetSysLog = null!;
		/// <summary>
		/// Epoch with an unspecified kind; subtracting it from DateTime.Now gives milliseconds of
		/// local wall-clock time since 1970, not true UTC milliseconds.
		/// </summary>
		public static DateTime dtEPOCH = new DateTime(1970, 1, 1);

		/// <summary>
		/// True only when both the flag is set and a listener object exists; it does not ask the
		/// listener whether it is actually listening.
		/// </summary>
		public static bool AmIRunning() {
			var bIs = KeepGoing;
			bIs &= listener != null;
			return bIs;
		}

		/// <summary>
		/// Reads the setting on each call, so a changed setting applies from the next 404 on.
		/// </summary>
		public static bool OPTION_404_Sends_Trace { get {
				return SettingsHandler.HttpServer.SendTraceOn404;
			} }
		/// <summary>
		/// Set by StartUp before the listener starts, and keeps the last port even after Stop.
		/// </summary>
		public static ushort ActivePort { get; private set; }
		/// <summary>
		/// Because this is async void, the caller cannot await it or see its exceptions. Control
		/// returns to the caller at the await, after the listener has started; any failure is kept
		/// in eeStartup instead. If KeepGoing is true and a listener exists, the call does nothing.
		/// </summary>
		public static async void StartUp(ushort ListenPort = Default_Port) {
			if(!HttpListener.IsSupported) {
				Trace.WriteLine(DateTime.Now.ToString() + " ::: Windows XP SP2 or Server 2003 is required to use the HttpListener class.");
				return;
			}
			// A listener left behind with KeepGoing false, for example after TaskLoop gave up, is
			// torn down first so a fresh one can be built below.
			if(!KeepGoing && listener != null) {
				Stop();
			}
			if(listener == null) {
				try {
					eeStartup = null;

					// The "*" host in the prefix accepts requests for any host name on the port.
					// On Windows such a prefix can require a URL reservation or elevated rights;
					// without them Start throws HttpListenerException, which ends up in eeStartup.
					listener = new HttpListener();
					// Add the prefixes.
					listener.Prefixes.Add("http://*:" + ListenPort.ToString() + "/");
					ActivePort = ListenPort;
					// Set before Start and before the loop is launched, so TaskLoop sees true on
					// its first check.
					KeepGoing = true;
					listener.Start();
					// Task.Run moves the blocking loop off the caller's thread; this await
					// completes only when the loop exits, which is when the exit message is
					// written.
					await Task.Run(() => TaskLoop());

					Console.WriteLine(DateTime.Now.ToString() + " ::: TheHTTPServer => Exiting");

				} catch(Exception ee) {
					// Any exception from Start or from the loop task is recorded, and listener is
					// nulled so the next StartUp builds a new one.
					eeStartup = ee;
					listener = null;
				}
			}
		}

		/// <summary>
		/// KeepGoing is cleared first. listener.Stop then makes the blocked GetContext throw;
		/// TaskLoop catches that, sees the flag false and exits. A second call finds listener null
		/// and does nothing.
		/// </summary>
		public static void Stop() {
			if(listener != null) {
				Console.WriteLine(DateTime.Now.ToString() + " ::: TheHTTPServer => Stop()");
				KeepGoing = false;
				listener.Stop();
				listener.Close();
				listener = null;
			}
		}

		/// <summary>
		/// Requests are served one at a time on this thread, so a slow reply, such as a large log
		/// file, delays every request queued behind it.
		/// </summary>
		private static void TaskLoop() {
			Console.WriteLine(DateTime.Now.ToString() + " ::: TheHTTPServer => Loop:Started");
			// Every reply is built on this thread; JSON numbers need a decimal point whatever the
			// host's locale.
			System.Threading.Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
			while(KeepGoing) {
				try {
					// The listener is read through ?. at each use because Stop, running on another
					// thread, can null it between checks.
					if(listener?.IsListening ?? false) {
						var ctx = listener?.GetContext();
						// The returned Task is ignored; all the work for a request happens
						// synchronously inside ProcessContext before the next GetContext.
						ProcessContext(ctx!);
					}
				} catch(Exception ee) {
					Console.WriteLine(DateTime.Now.ToString() + " ::: " + $"TheHTTPServer({KeepGoing})=>{ee}");
					// An exception while the listener is still listening, such as a client
					// dropping mid-reply, keeps the loop running; one after the listener stopped
					// ends it.
					if(!(listener?.IsListening ?? false)) { KeepGoing = false; }
				}
			}
			Console.WriteLine(DateTime.Now.ToString() + " ::: TheHTTPServer => Loop:Ended");
		}

		/// <summary>
		/// Copies only the top-level files, not subfolders, from the Http/Files folder two levels
		/// above the working directory into the working directory's Http/Files, overwriting
		/// existing copies. Reached through /DebugUpdate when Program.isDebug is set.
		/// </summary>
		public static void Debug_UpdateFiles() {
			string defPath1 = Path.GetFullPath(@"./../../Http/Files");
			string defPath2 = Path.GetFullPath(@"./Http/Files");

			DirectoryInfo di = new DirectoryInfo(defPath1);
			FileInfo[] files = di.GetFiles();

			foreach(FileInfo filename in files) {
				string path2 = Path.Combine(defPath2, filename.Name); 
				filename.CopyTo(path2, true);
			}
		}

		/// <summary>
		/// Icon(Stream, Size) picks the image in the icon data closest to the requested size, so
		/// saving to a stream and reloading is how a different size is chosen from an existing
		/// Icon.
		/// </summary>
		public static Icon GetIconSized(Icon icon, Size size) {
			using(var ms = new MemoryStream()) {
				icon.Save(ms);
				ms.Position = 0;
				return new Icon(ms, size);
			}
		}

		/// <summary>
		/// Produces ICO-format bytes for a 16x16 version of the LogoIcon resource.
		/// </summary>
		public static byte[] GetFavIcon() {
			byte[] abICOBytes = new byte[0];
			// Save to Bitmap to Stream and return byte array of the bitmap.
			using(Icon iCloned = GetIconSized(Properties.Resources.LogoIcon, new Size(16, 16))) {
				using(MemoryStream msT = new MemoryStream()) {
					iCloned.Save(msT);
					abICOBytes = msT.ToArray();
				}
			}
			return abICOBytes;
		}

		public static byte[] GetLogo() {
			byte[] abPNGBytes = new byte[0];
			// the left - top image may be null.
			using(Bitmap? bmpOrg = MainForm.DetermineLogo()) {
				if(bmpOrg == null) { return abPNGBytes; }
				using(MemoryStream msT = new MemoryStream()) {
					bmpOrg.Save(msT, System.Drawing.Imaging.ImageFormat.Png);
					abPNGBytes = msT.ToArray();
				}
			}
			return abPNGBytes;
		}

		/// <summary>
		/// Encodes the Warning3D resource as PNG bytes anew on each call.
		/// </summary>
		public static byte[] GetDisconnectedImage() {
			byte[] abPNGBytes = new byte[0];
			using(var bmpOrg = (Bitmap)Properties.Resources.Warning3D.Clone()) {
				//Bitmaps aren't thread-safe to cross-access. With one thread drawing to their object, it can't also draw to that same object in another thread while they're at it.
				//This function allows to copy a Bitmap object and return the copied object.Once done, free the copied object.
				using(MemoryStream msT = new MemoryStream()) {
					bmpOrg.Save(msT, System.Drawing.Imaging.ImageFormat.Png);
					abPNGBytes = msT.ToArray();
				}
			}
			return abPNGBytes;
		}

		/// <summary>
		/// Builds {"ServerInfo": {...}, "LiveChart": ...}. The chart string is inserted as it is,
		/// so ChartDataToJSON must return a complete JSON value.
		/// </summary>
		public static byte[] GetChartJSON(LiveChartType ChartType = LiveChartType.GroupStack) {
			StringBuilder sbJSON = new StringBuilder("{");
			sbJSON.AppendLine();
			ServerInfoJSON(sbJSON);
			sbJSON.AppendFormat(", \"LiveChart\": ").AppendLine();

			var jsonChartData = LiveChartHandler.ChartDataToJSON(ChartType);
			sbJSON.AppendLine(jsonChartData);

			sbJSON.AppendLine("}");
			return Encoding.UTF8.GetBytes(sbJSON.ToString());
		}

		/// <summary>
		/// Appends "ServerInfo": {...} with no leading comma, so it must be the first member after
		/// the opening brace; both callers add ", " before every later member.
		/// </summary>
		public static void ServerInfoJSON(StringBuilder sbJSON) {
			DateTime dtToday = DateTime.Now;
			// This value is local time. For example, at 12:00 local time in a UTC+2 zone,
			// DataTimestamp equals the Unix milliseconds of 12:00 UTC, 7,200,000 ms ahead of true
			// Unix time. TZOffset below carries 7200 seconds.
			UInt64 uMillisecondsTimeStamp = (ulong)dtToday.Subtract(dtEPOCH).TotalMilliseconds;

			// The offset is taken for the current moment, so daylight saving time in effect now is
			// included.
			TimeSpan tsLocalTimeZoneUTCOffset = TimeZone.CurrentTimeZone.GetUtcOffset(dtToday);
			var UTCOffsetInSeconds = ((int)tsLocalTimeZoneUTCOffset.TotalSeconds);

			var dtBuild = Program.LinkerTimeStamp;

			sbJSON.Append("\"ServerInfo\": ");
			sbJSON.AppendLine("{");
			// The "o" round-trip format writes the build time with full precision, for example
			// 2000-01-01T00:00:00.0000000 followed by any zone part.
			sbJSON.AppendFormat("\"BuildCode\":\"{0}\"", dtBuild.ToString("o")).AppendLine();
			sbJSON.AppendFormat(",\"DataTimestampHuman\": \"{0:yyyy-MM-dd HH:mm:ss}\"", dtToday).AppendLine(); //timestamp
			sbJSON.AppendFormat(",\"DataTimestamp\": {0}", uMillisecondsTimeStamp).AppendLine(); //timestamp
			sbJSON.AppendFormat(",\"TZOffset\": {0}", UTCOffsetInSeconds).AppendLine();
			// The cast to uint drops the fractional part, so 90.7 seconds since
			// Program.StartupTime is written as 90.
			sbJSON.AppendFormat(",\"Uptime\": {0}", (uint)(dtToday - Program.StartupTime).TotalSeconds).AppendLine();
			// String values are placed between quotes exactly as they are, so they must not
			// contain characters JSON would need escaped.
			sbJSON.AppendFormat(",\"ModbusAssignedID\": \"{0}\"", SettingsHandler.ModbusServer.User_AssignedID.TrimEnd()).AppendLine();

			sbJSON.AppendFormat(",\"vUI\": \"{0}\"", Program.vUI).AppendLine();
			
			sbJSON.AppendFormat(",\"vLoadbank_K64\": \"{0}\"", Program.vLoadbank_K64).AppendLine();
			sbJSON.AppendFormat(",\"vLoadbank_RT1024\": \"{0}\"", Program.vLoadbank_RT1024).AppendLine();
			sbJSON.AppendFormat(",\"vGateway_RT1024\": \"{0}\"", Program.vGateway_RT1024).AppendLine();
			sbJSON.AppendLine("}");
		}

		/// <summary>
		/// Each true flag adds one top-level member after ServerInfo, each prefixed with ", ". With
		/// every flag false, the object holds ServerInfo alone.
		/// </summary>
		public static byte[] GetDataJSON(bool includeGroups, bool includeLoadbanks, bool includeTemperatureDevices, bool includeModbusSettings) {

			var includeServerLog = false;

			StringBuilder sbJSON = new StringBuilder("{");
			sbJSON.AppendLine();
			ServerInfoJSON(sbJSON);

			if(includeLoadbanks) {
				sbJSON.AppendFormat(", \"Loadbanks\": ");
				// PollerDataToJSON appends the member's value itself; GroupsDataToJSON below does
				// the same for Groups.
				Nodes.Poller.PollerDataToJSON(sbJSON);
			}

			if(includeGroups) {
				sbJSON.AppendFormat(", \"Groups\": ");
				Nodes.Groups.GroupsDataToJSON(sbJSON);
			}

			if(includeTemperatureDevices) {
				sbJSON.AppendFormat(", \"TemperatureDevices\": [");
				sbJSON.AppendLine();
				// A beacon last heard more than 5000 ms ago gets both "_" and "COMM" members set
				// to "COMM". For example, one seen 6.2 s ago is flagged, while one seen 4.9 s ago
				// is not.
				var iMSTimeOut = 5000;
				var TDs = UDPLBNetworkScan.ReportAllTHBeacons();
				bool bNeedsComma = false;
				foreach(var TD in TDs) {
					if(bNeedsComma) { sbJSON.Append(", "); }
					sbJSON.Append("{");
					// The serial number is the probe ID with a "TD" prefix, so ProbeID 17 becomes
					// "TD17".
					sbJSON.AppendFormat("\"SerialNumber\": \"TD{0}\"", TD.ProbeID);
					sbJSON.AppendFormat(", \"ProbeID\": {0}", TD.ProbeID);
					sbJSON.AppendFormat(", \"IPAddress\":\"{0}\"", TD.IP);
					// Two fixed decimals, so 21.456 is written as 21.46.
					sbJSON.AppendFormat(", \"Temperature\": {0:0.00}", TD.Temperature);
					sbJSON.AppendFormat(", \"Timestamp\": {0}", (UInt64)TD.Timestamp.Subtract(dtEPOCH).TotalMilliseconds);
					var DirtyTimestamp = (DateTime.Now - TD.Timestamp).TotalMilliseconds > iMSTimeOut;
					if(DirtyTimestamp) {
						sbJSON.AppendFormat(", \"_\":\"COMM\"");
						sbJSON.AppendFormat(", \"COMM\":\"COMM\"");
					}
					sbJSON.Append("}");
					sbJSON.AppendLine();
					bNeedsComma = true;
				}
				sbJSON.AppendLine("]");
			}

			if(includeServerLog) {
				var myArray = Nodes.GetDeviceMessages();
				sbJSON.AppendFormat(", \"DeviceMessages\": ");
				sbJSON.AppendLine();
				sbJSON.AppendLine("{");
				sbJSON.AppendFormat("\"Count\": {0}", myArray.Length);
				sbJSON.AppendLine();
				sbJSON.AppendFormat(", \"Messages\": [");//newline
				sbJSON.AppendLine();
				for(var i = 0; i < myArray.Length; i++) {
					if(i > 0) { sbJSON.AppendFormat(", "); }
					sbJSON.AppendFormat("\"{0}\"", myArray[i] );
					sbJSON.AppendLine();
				}
				sbJSON.AppendLine("]");//newline
				sbJSON.AppendLine("}");
			}

			if(includeModbusSettings) {
				sbJSON.AppendFormat(", \"ModbusSettings\": ");
				sbJSON.AppendLine();
				sbJSON.AppendLine("{");
				sbJSON.AppendFormat("\"ModbusMapVersion\": {0}", 2);
				sbJSON.AppendLine();
												  
				sbJSON.AppendFormat(",\"UserAssignedID\": \"{0}\"", SettingsHandler.ModbusServer.User_AssignedID.TrimEnd()).AppendLine();
				// The format strings fix the decimals: two for frequency, three for voltage, kW
				// and kVAR.
				sbJSON.AppendFormat(",\"Frequency\": {0:0.00}", Nodes.F2J2(SettingsHandler.ModbusServer.User_Frequency)).AppendLine();
				sbJSON.AppendFormat(",\"RatedVoltage\": {0:0.000}", Nodes.F2J2(SettingsHandler.ModbusServer.User_RatedVoltage)).AppendLine();
				sbJSON.AppendFormat(",\"MaxAllowedKW\": {0:0.000}", Nodes.F2J2(SettingsHandler.ModbusServer.User_MaxAllowedKW)).AppendLine();
				sbJSON.AppendFormat(",\"MaxAllowedKVAR\": {0:0.000}", Nodes.F2J2(SettingsHandler.ModbusServer.User_MaxAllowedKVAR)).AppendLine();
				// The algorithm appears twice, once as its integer enum value and once as the
				// enum's name.
				sbJSON.AppendFormat(",\"iLoadSharingAlgorithm\": {0}", (int)SettingsHandler.ModbusServer.LoadSharingAlgorithm).AppendLine();
				sbJSON.AppendFormat(",\"LoadSharingAlgorithm\": \"{0}\"", (SettingsHandler.ModbusServer.LoadSharingAlgorithm)).AppendLine();
				sbJSON.AppendLine("}");
			}

			sbJSON.AppendLine("}");
			return Encoding.UTF8.GetBytes(sbJSON.ToString());
		}

		/// <summary>
		/// Returns a fixed manifest. Every value is an ASCII literal, so the ASCII encoding keeps
		/// all characters.
		/// </summary>
		public static byte[] GetWebManifest() {
			//appearance/behavior of the natively installed app
			//https://developer.mozilla.org/en-US/docs/Web/Manifest
			var sbJSON = new StringBuilder(@"");
			var strTitle = "Loadbank UI: WebView";
			var strShortName = "LoadbankUIWeb"; // must be <= 12 characters
			var strShortID = "loadbankuiweb"; // unique reference for app
			sbJSON.AppendLine("{")
						.Append(@"""lang"": ""en"", ""dir"": ""ltr"", ""scope"": ""/""") // ORDER MATTERS VERY MUCH
					.AppendLine();
			sbJSON.AppendFormat(@", ""name"": ""{0}""", strTitle).AppendLine(); // string - app name, but do not use single/double quote character
			sbJSON.AppendFormat(@", ""short_name"": ""{0}""", strShortName).AppendLine(); // string - string to display by launchers (12 chars max)
			sbJSON.AppendLine(@", ""display"": ""fullscreen"""); // minimal-ui, standalone, fullscreen, browser (this take precedence?)
			sbJSON.AppendLine(@", ""orientation"": ""landscape"""); // landscape-primary, landscape-secondary, landscape
			sbJSON.AppendLine(@", ""theme_color"": ""aliceblue"""); // named CSS theme color (to affect toolbar color)
			sbJSON.AppendLine(@", ""background_color"": ""red"""); // named CSS theme color (for above the HTML canvas)
			sbJSON.AppendFormat(@", ""id"": ""{0}""", strShortID).AppendLine(); // string -  (for app installation but not sure when this is really used/needed
			sbJSON.AppendLine(@", ""start_url"": ""/Files/index.html"""); // string - URL of the web site to start the web app
			sbJSON.AppendLine("}");



			return Encoding.ASCII.GetBytes(sbJSON.ToString());
		}

		/// <summary>
		/// Every branch sets only three locals: the content type (text/plain unless changed), the
		/// status (200 unless changed) and the body (empty unless changed). SendData then writes
		/// the response once. Paths are compared case-sensitively, and the order of the else-if
		/// chain decides which branch takes overlapping paths.
		/// </summary>
		public static Task ProcessContext(HttpListenerContext ctx) {
			LastActivity = DateTime.Now;

			var request = ctx?.Request;
			if(request != null) {
				string htmlPath = ctx!.Request.Url?.LocalPath ?? "";

				// Query begins with "?", and the appended space keeps Substring(1) valid for an
				// empty query. An empty query becomes one empty token. "?ALL&Type=Object" becomes
				// the tokens "ALL" and "Type=Object". Tokens are matched whole and
				// case-sensitively, without URL decoding.
				string[]? htmlArgs = ((ctx.Request.Url!.Query + " ").Substring(1)).Trim().Split('&');
				var isJSONRequest = htmlArgs.Contains("Type=Object");
				var showLoadbanks = false;
				var showGroups = false;
				var showTemperature = false;
				var showModbus = false;
				// ALL turns on all four sections; single tokens add sections, so "?GROUPS&MODBUS"
				// gives only groups and Modbus settings.
				if(htmlArgs.Contains("ALL")) {
					showLoadbanks = showGroups = showTemperature = showModbus = true;
				}
				if(htmlArgs.Contains("GROUPS")) { showGroups = true; }
				if(htmlArgs.Contains("LOADBANKS")) { showLoadbanks = true; }
				if(htmlArgs.Contains("TEMPERATURE")) { showTemperature = true; }
				if(htmlArgs.Contains("MODBUS")) { showModbus = true; }



				// Controls only the Content-Type of the JSON endpoints; the body is the same
				// either way.
				var BeObject = isJSONRequest;
				var sortColumn = "Name";
				var directionStr = "ASC";
				// The sort tokens come from the listing page's script, for example
				// "SORT=SIZE&DIR=DES". Any other value leaves the default of Name ascending, which
				// is also what SORT=NAME means.
				if(htmlArgs.Contains("DIR=DES")) {
					directionStr = "DES";
				}
				if(htmlArgs.Contains("SORT=MODIFIED")) {
					sortColumn = "Modified";
				} else if(htmlArgs.Contains("SORT=SIZE")) {
					sortColumn = "Size";
				}

				var strUser = "";
				var strPass = "";
				if(htmlArgs.Contains("USER=")) {
				}
				if(htmlArgs.Contains("PASS=")) {
				}

				// Index redirects apply only to /CustomHTML/; with case sensitivity off,
				// FigureOutWhat never calls CaseCheck.
				var optServeIndexHTMLinDir = true;
				var optCaseSensitive = false;

				var bShowHeaders = false && htmlPath.Equals("/Files/index.html");
				if(bShowHeaders) {
					Console.WriteLine("Headers:");
					var keys = request.Headers.AllKeys;
					foreach(var key in keys) {
						Console.WriteLine("\t{0} = {1}", key, request.Headers[key]);
					}
				}

				string contentContentType = "text/plain";
				HttpStatusCode hsc = HttpStatusCode.OK;
				byte[] contentData = new byte[0];
				// Answers with a 302 and an empty body. The custom index is chosen only when the
				// setting is on and its index.html exists.
				if(htmlPath.Equals("/")) {
					string redirectTo = "/Files/index.html";
					if(SettingsHandler.HttpServer.UserHTMLIsDefault) {
						var lookfor = Path.Combine(Nodes.Get_CustomHTML_Directory(), "index.html");
						if(File.Exists(lookfor)) {
							redirectTo = "/CustomHTML/index.html";
						}
					}
					hsc = HttpStatusCode.Found;
					ctx!.Response.Headers.Set("Location", redirectTo);
				} else if(htmlPath.Equals("/manifest.webmanifest")) {
					if(SettingsHandler.HttpServer.UserHTMLIsDefault) {
						var lookfor = Path.Combine(Nodes.Get_CustomHTML_Directory(), "manifest.webmanifest");
						if(File.Exists(lookfor)) {
							contentData = File.ReadAllBytes(lookfor);
							contentContentType = ContentTypeByExtension(lookfor);
						}
					}
					if(contentData.Length == 0) {
						contentData = GetWebManifest();
						contentContentType = "application/manifest+json";
					}
				} else if(htmlPath.Equals("/data.json")) {
					contentData = GetDataJSON(showGroups, showLoadbanks, showTemperature, showModbus);
					contentContentType = BeObject ? "application/json" : "text/plain";
				} else if(htmlPath.Equals("/livechart.json")) {
					contentData = GetChartJSON(LiveChartType.GroupStack);
					contentContentType = BeObject ? "application/json" : "text/plain";
				} else if(htmlPath.StartsWith("/logo.png")) {
					contentData = GetLogo();
					contentContentType = "image/png";
				} else if(htmlPath.Equals("/syslog.txt")) {
					// The content type stays text/plain.
					contentData = GetSysLog("syslog.txt");
				} else if(htmlPath.StartsWith("/disconnect.png")) {
					contentData = GetDisconnectedImage();
					contentContentType = "image/png";
				} else if(htmlPath.StartsWith("/favicon.ico")) {
					contentData = GetFavIcon();
					contentContentType = "image/png";
				} else if(htmlPath.Equals("/Files/")) {
					hsc = HttpStatusCode.Found;
					ctx!.Response.Headers.Set("Location", "/Files/index.html");
				} else if(htmlPath.Equals("/CustomHTML/")) {
					hsc = HttpStatusCode.Found;
					ctx!.Response.Headers.Set("Location", "/CustomHTML/index.html");
				} else if(htmlPath.Equals("/DebugUpdate")) { //LOCAL ONLY
					var bOK = false;
					if(Program.isDebug) {
						Debug_UpdateFiles();
						bOK = true;
					} else {
						hsc = HttpStatusCode.ServiceUnavailable;
					}
					contentData = Encoding.ASCII.GetBytes(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " ::: " + (bOK ? "Ok" : "Nope.") );
				} else if(htmlPath.StartsWith("/CustomHTML/" )) {
					string CustomHTMLDirectory = Nodes.Get_CustomHTML_Directory();
					// The leading slash is kept, so "/CustomHTML/a/b.html" gives "/a/b.html",
					// which FigureOutWhat appends to the base directory.
					var path2 = htmlPath.Substring("/CustomHTML".Length);
					try {
						string finalFilePath = "";
						var figured = FigureOutWhat(CustomHTMLDirectory, path2, optCaseSensitive, optServeIndexHTMLinDir, out finalFilePath);
						if(figured == "Dir") {

							contentData = Encoding.ASCII.GetBytes(GetHTMLDirectoryListing(finalFilePath, htmlPath, sortColumn, directionStr));
							contentContentType = "text/html";

						} else if(figured == "File") {

							contentData = File.ReadAllBytes(finalFilePath);
							contentContentType = ContentTypeByExtension(finalFilePath);

						} else if(figured == "Redirect") {
							hsc = HttpStatusCode.Found;
							// For a redirect, finalFilePath holds a URL path such as
							// "/sub/index.html" rather than a disk path, so only the route prefix
							// is added.
							ctx!.Response.Headers.Set("Location", "/CustomHTML" + finalFilePath);
						} else {
							contentData = Encoding.UTF8.GetBytes("404 - not found");
							hsc = HttpStatusCode.NotFound;
						}
					} catch(Exception ee) {
						// Any exception during resolution or reading, such as an access error,
						// becomes a 404 whose body names the exception type.
						contentData = Encoding.UTF8.GetBytes("404 - not found.\r\n" + ee!.GetType().Name);
						hsc = HttpStatusCode.NotFound;
					}
				} else if(htmlPath.StartsWith("/Trending/")) {
					string DirectoryParent = Nodes.GetTrendingLogsDirectory();
					var path2 = htmlPath.Substring("/Trending".Length);
					try {
						string finalFilePath = "";
						// Index redirects are off here, so a directory is always shown as a
						// listing.
						var figured = FigureOutWhat(DirectoryParent, path2, optCaseSensitive, false, out finalFilePath);
						if(figured == "Dir") {
							contentData = Encoding.ASCII.GetBytes(GetHTMLDirectoryListing(finalFilePath, htmlPath, sortColumn, directionStr));
							contentContentType = "text/html";
						} else if(figured == "File") {
							// ReadSharedFile is used for these folders so that files another
							// handle has open for writing can still be read.
							contentData = ReadSharedFile(finalFilePath);
							contentContentType = ContentTypeByExtension(finalFilePath);
						} else {
							contentData = Encoding.UTF8.GetBytes("404 - not found");
							hsc = HttpStatusCode.NotFound;
						}
					} catch(Exception ee) {
						contentData = Encoding.UTF8.GetBytes("404 - not found.\r\n" + ee!.GetType().Name);
						hsc = HttpStatusCode.NotFound;
					}
				} else if(htmlPath.StartsWith("/Logs/")) {
					// Same resolution and handling as the Trending branch, rooted at the load bank
					// log directory.
					string DirectoryParent = Nodes.Get_LBLogs_Directory();
					var path2 = htmlPath.Substring("/Logs".Length);
					try {
						string finalFilePath = "";
						var figured = FigureOutWhat(DirectoryParent, path2, optCaseSensitive, false, out finalFilePath);
						if(figured == "Dir") {
							contentData = Encoding.ASCII.GetBytes(GetHTMLDirectoryListing(finalFilePath, htmlPath, sortColumn, directionStr));
							contentContentType = "text/html";
						} else if(figured == "File") {
							contentData = ReadSharedFile(finalFilePath);
							contentContentType = ContentTypeByExtension(finalFilePath);
						} else {
							contentData = Encoding.UTF8.GetBytes("404 - not found");
							hsc = HttpStatusCode.NotFound;
						}
					} catch(Exception ee) {
						contentData = Encoding.UTF8.GetBytes("404 - not found.\r\n" + ee!.GetType().Name);
						hsc = HttpStatusCode.NotFound;
					}
				} else if(htmlPath.StartsWith("/SysLog/")) {
					// Same resolution and handling again, rooted at the system log directory.
					string DirectoryParent = Nodes.GetSysLogsDirectory();
					var path2 = htmlPath.Substring("/SysLog".Length);
					try {
						string finalFilePath = "";
						var figured = FigureOutWhat(DirectoryParent, path2, optCaseSensitive, false, out finalFilePath);
						if(figured == "Dir") {
							contentData = Encoding.ASCII.GetBytes(GetHTMLDirectoryListing(finalFilePath, htmlPath, sortColumn, directionStr));
							contentContentType = "text/html";
						} else if(figured == "File") {
							contentData = ReadSharedFile(finalFilePath);
							contentContentType = ContentTypeByExtension(finalFilePath);
						} else {
							contentData = Encoding.UTF8.GetBytes("404 - not found");
							hsc = HttpStatusCode.NotFound;
						}
					} catch(Exception ee) {
						contentData = Encoding.UTF8.GetBytes("404 - not found.\r\n" + ee!.GetType().Name);
						hsc = HttpStatusCode.NotFound;
					}


				} else if(htmlPath.StartsWith("/Files/")) {
					try {
						// The path is resolved against the current working directory, so
						// "/Files/css/a.css" becomes <cwd>/Http/Files/css/a.css. IsWithinBase then
						// confirms the result is still under Http/Files before anything is read.
						var fileToRead = Path.GetFullPath("Http" + htmlPath);
						var fileExists = IsWithinBase(Path.GetFullPath(Path.Combine("Http", "Files")), fileToRead) && File.Exists(fileToRead);
						if(fileExists) {
							contentData = File.ReadAllBytes(fileToRead);
							contentContentType = ContentTypeByExtension(fileToRead);
						} else {
							contentData = Encoding.UTF8.GetBytes("404 - not found");
							hsc = HttpStatusCode.NotFound;
						}
					} catch(Exception ee) {
						contentData = Encoding.UTF8.GetBytes("500 - not available.\r\n" + ee!.GetType().Name);
						hsc = HttpStatusCode.NotFound;
					}
				} else if(htmlPath.Equals("/control.cgi")) {
					hsc = HttpStatusCode.ServiceUnavailable;
					contentData = Encoding.UTF8.GetBytes(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " ::: Nope.");
					var bOk = false;
					var uSeconds = 0U;
					var uDefLocateTime = SettingsHandler.Connection.LocateTimeSeconds;
					var ssLocateUnit = "";
					foreach(var arg in htmlArgs) {
						// A token reaches parts[1] only after StartsWith matched "LocateUnit=" or
						// "Seconds=", so the split always has at least two parts. "LocateUnit=1=2"
						// yields "1".
						var parts = arg.Split('=');
						if(arg.StartsWith("LocateUnit=") ) {
							ssLocateUnit = parts[1];
						} else if(arg.StartsWith("Seconds=")) {
							// Seconds=0 or a non-numeric value keeps the configured
							// LocateTimeSeconds.
							if(uint.TryParse(parts[1], out uSeconds) && uSeconds != 0) {
								uDefLocateTime = uSeconds;
							}
						}
					}
					var sbRsp = new StringBuilder("");
					sbRsp.AppendLine("{")
						.AppendLine("\"Control.cgi\":1");
					if(ssLocateUnit != "") {
						bOk = true;
						string strLocateUnitSN = "";
						bool bLocateUnitIPIsConnected = false;
						uint uIPAddress = 0;
						// LocateUnit carries the IPv4 address as an integer in network byte order,
						// so 16777343 (0x0100007F) becomes 127.0.0.1.
						if(uint.TryParse(ssLocateUnit, out uIPAddress)) {
							var ip = new IPAddress(uIPAddress);
							// When no connection matches, or it is another type, the serial number
							// stays empty and Result is 0, but the reply is still 200 because bOk
							// is already true.
							var connLBToLocate = Nodes.LoadBanks.GetConnectionByIP(ip) as LoadbankTCPThreadConnection;
							if(connLBToLocate != null) {
								strLocateUnitSN = connLBToLocate.LastModel.SerialNumber;
								bLocateUnitIPIsConnected = connLBToLocate.SocketConnected;
								connLBToLocate.PageUnitQueued(uDefLocateTime);
							}
						}
						// The doubled braces are format escapes for literal braces, giving for
						// example , "LocateUnit":{ "ID":"16777343", "SerialNumber":"", "Seconds":
						// 30, "uIPAddress":16777343, "Result":0}.
						sbRsp.AppendFormat(", \"LocateUnit\":{{ \"ID\":\"{0}\", \"SerialNumber\":\"{1}\", \"Seconds\": {2}, \"uIPAddress\":{3}, \"Result\":{4}}}", ssLocateUnit, strLocateUnitSN, uDefLocateTime, uIPAddress, bLocateUnitIPIsConnected ? 1 : 0).AppendLine();
					}
					sbRsp.AppendLine("}");
					if(bOk) {
						hsc = HttpStatusCode.OK;
						contentContentType = BeObject ? "application/json" : "text/plain";
						contentData = Encoding.UTF8.GetBytes(sbRsp.ToString());
					}
				} else if(htmlPath.StartsWith("/REST/" )) {
					contentContentType = BeObject ? "application/json" : "text/plain";
					var parts = htmlPath.Substring("/REST".Length);
					var LoginOk = true;
					var PasswordOk = true;
					if(!string.IsNullOrEmpty(SettingsHandler.HttpServer.RESTUsername)) {
						LoginOk = SettingsHandler.HttpServer.RESTUsername.Equals(strUser);
					}
					if(!string.IsNullOrEmpty(SettingsHandler.HttpServer.RESTPassword)) {
						PasswordOk = SettingsHandler.HttpServer.RESTPassword.Equals(strPass);
					}

					// Only these two paths fill the body; any other REST path reaches the
					// empty-body check below and gets a 503 with "Nope.".
					if(parts.StartsWith("/Loadbanks/")) {
						contentData = GetDataJSON(false, true, false, false);
					} else if(parts.StartsWith("/Groups/")) {
						contentData = GetDataJSON(true, false, false, false);
					}
					if(LoginOk && PasswordOk) {
						if(parts.StartsWith("/ESTOP/")) {
						} else if(parts.StartsWith("/SetLoad/")
						|| parts.StartsWith("/SetFANS/")
						|| parts.StartsWith("/LocateUnit/")) {
						}
					}
					if(contentData.Length == 0) {
						hsc = HttpStatusCode.ServiceUnavailable;
						contentData = Encoding.ASCII.GetBytes(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " ::: " + "Nope.");
					}
				} else {
					contentData = Encoding.UTF8.GetBytes("404 - not found");
					hsc = HttpStatusCode.NotFound;
					// Unmatched paths are logged with the client endpoint, to Trace or the console
					// depending on the setting.
					var remoteEP = request?.RemoteEndPoint?.ToString()??"";
					var showmessage = DateTime.Now.ToString() + " ::: HttpServer.Request(" + remoteEP + ") => " + "[404] '" + htmlPath + "'";
					if(OPTION_404_Sends_Trace) {
						Trace.WriteLine(showmessage);
					} else {
						Console.WriteLine(showmessage);
					}
				}

				// Called exactly once per request, including redirects, which send an empty body
				// with the Location header.
				SendData(ctx!, contentContentType, contentData, hsc);
			}
			return (null)!;
		}

		/*
		 * https://github.com/dotnet/corefx/issues/2440
		 * Re: case sensitivity check Windows filenames.  
		 * With this, you cannot have a directory called NEW and another children called new.
		 */
		private static void CaseCheck(string strBaseDir, string path2, out DirectoryInfo? diCurrent, out FileInfo? fiCurrent) {
			// path2 must begin with strBaseDir, because its remainder is split into segments. Each
			// segment is looked up with GetDirectories or GetFiles, where name matching on Windows
			// ignores case, and then compared with exact case. For example, with base C:\web and
			// path C:\web\Docs\a.txt but a folder named docs on disk, diCurrent comes back null. A
			// mis-cased file sets fiCurrent to null the same way.
			var dirInfo = new DirectoryInfo( /*baseDir is case sensitive*/ strBaseDir);
			var strCompare = path2.Substring(strBaseDir.Length);
			var arrCompare = strCompare.Split(new[] { Path.DirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries);
			diCurrent = dirInfo;
			fiCurrent = null;
			for(int i = 0; i < arrCompare.Length; i++) {
				string segment = arrCompare[i];
				var directories = diCurrent.GetDirectories(segment);
				if(directories.Length != 0) {
					bool exactCase = directories[0].Name.Equals(segment, StringComparison.InvariantCulture);
					if(exactCase) {  diCurrent = directories[0]; } else {
						diCurrent = null; return;
					}
				} else {
					var fileinfos = diCurrent.GetFiles(segment);
					if(fileinfos.Length != 0) {
						bool exactCase = fileinfos[0].Name.Equals(segment, StringComparison.InvariantCulture);
						if(exactCase) {	fiCurrent = fileinfos[0]; } else {
							fiCurrent = null; return;
						}
					}
				}
			}
		}

		/// <summary>
		/// Reads a file that its writer may still hold open. A file cut short while it is read is
		/// returned as far as it goes.
		/// </summary>
		private static byte[] ReadSharedFile(string path) {
			byte[] contentData = new byte[0];
			// FileShare.ReadWrite lets the open succeed while another handle is writing. The
			// length is taken once at open, so bytes appended during the read are not included.
			using(var fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) {
				int ContentLengthBytes = (int)fs.Length;
				if(ContentLengthBytes > 0) {
					contentData = new byte[ContentLengthBytes];
					var iTotal = 0;
					while(iTotal < ContentLengthBytes) {
						// Read may return fewer bytes than requested, so the loop continues from
						// iTotal. For example, if a 10,000-byte file shrinks to 6,000, Read
						// returns 0 at 6,000 and the array is trimmed to 6,000.
						var iReadActual = fs.Read(contentData, iTotal, contentData.Length - iTotal);
						if(iReadActual <= 0) {
							Array.Resize(ref contentData, iTotal);
							break;
						}
						iTotal += iReadActual;
					}
				}
			}
			return contentData;
		}

		/// <summary>
		/// The prefix test ignores case, and the character right after the prefix must be a
		/// separator. So C:\logs2\x is rejected for base C:\logs, while the base itself, or a base
		/// ending in a separator, passes on the prefix alone.
		/// </summary>
		private static bool IsWithinBase(string strBaseDir, string path) {
			if(!path.StartsWith(strBaseDir, StringComparison.InvariantCultureIgnoreCase)) { return false; }
			if(path.Length == strBaseDir.Length || strBaseDir.EndsWith("\\") || strBaseDir.EndsWith("/")) { return true; }
			var c = path[strBaseDir.Length];
			return c == Path.DirectorySeparatorChar || c == Path.AltDirectorySeparatorChar;
		}

		/// <summary>
		/// The base and URL path are joined and parsed as an absolute Uri; LocalPath removes "."
		/// and ".." segments and converts slashes. C:\data with "/a/../b.csv" becomes
		/// C:\data\b.csv, while "/../x" becomes C:\x, which fails IsWithinBase and returns "Error".
		/// The result is "Dir", "File", "Redirect", "Missing" or "Error". path2 holds a disk path
		/// for the first two and a URL path for "Redirect".
		/// </summary>
		private static string FigureOutWhat(string strBaseDir, string strAdjPath, bool CaseSensitive, bool CheckForIndexHTML, out string path2) {
			string ret = "Error";
			Uri path;
			bool b = Uri.TryCreate(strBaseDir + strAdjPath, UriKind.Absolute, out path);
			path2 = path.LocalPath;
			if(IsWithinBase(strBaseDir, path2)) {
				if(Directory.Exists(path2)) {

					if(CaseSensitive) {
						DirectoryInfo? diCurrent;
						FileInfo? fiCurrent;
						CaseCheck(strBaseDir, path2, out diCurrent, out fiCurrent);
						ret = diCurrent != null ? "Dir" : "Missing";
					} else {
						ret = "Dir";
					}
					// The redirect path is built from the URL path, so "/docs" becomes
					// "/docs/index.html" and "/" becomes "/index.html".
					if(CheckForIndexHTML && ret=="Dir") {
						var indexHTML = Path.Combine(path2, "index.html");
						if(File.Exists(indexHTML)) {
							var strIndexHTML = strAdjPath;
							if(!strIndexHTML.EndsWith("/")) { strIndexHTML += "/"; }
							strIndexHTML += "index.html";
							path2 = strIndexHTML;
							ret = "Redirect";
						}
					}
				} else if(File.Exists(path2)) {
					if(CaseSensitive) {
						DirectoryInfo? diCurrent;
						FileInfo? fiCurrent;
						CaseCheck(strBaseDir, path2, out diCurrent, out fiCurrent);
						// If the case check rejects the file, ret keeps its initial "Error", which
						// callers answer with a 404 just like "Missing".
						if(fiCurrent != null) { ret = "File"; }
					} else {
						ret = "File";
					}
				} else {
					ret = "Missing";
				}
			} else {
				ret = "Error";
			}
			return ret;
		}

		/// <summary>
		/// Content-Type, status and length are all set before the first write, because HttpListener
		/// sends headers with the first body bytes. Write failures, such as a client that has
		/// disconnected, are swallowed so the loop keeps serving.
		/// </summary>
		private static void SendData(HttpListenerContext ctx, string ContentType, byte[] Data, HttpStatusCode hsc = HttpStatusCode.OK) {
			// Closing the body ends the response. Disposing the response as well would, on Mono,
			// answer the kept-alive connection's next request with an empty reply.
			var resp = ctx!.Response!;
			if(!string.IsNullOrEmpty(ContentType)) {
				resp.Headers.Set("Content-Type", ContentType);
			}

			try {
				using(var body = resp.OutputStream) {
					ctx.Response.StatusCode = (int)hsc;
					resp.ContentLength64 = (long)Data.Length;
					body.Write(Data, 0, Data.Length);
				}
			} catch(Exception ee) {
				int xyz = ee.Message.Length;
			}
		}

		/// <summary>
		/// .csv and .log map to text/plain unless BeObject is true, and every call in this class
		/// passes only the filename. Extensions are compared case-sensitively, so ".CSV" goes to
		/// MimeMapping like any other extension.
		/// </summary>
		public static string ContentTypeByExtension(string filename, bool BeObject = false) {
			var strExt = "text/plain";
			var ext = Path.GetExtension(filename);
			if(ext.Equals(".csv")) {
				strExt = BeObject ? "text/csv" : "text/plain";
			} else if(ext.Equals(".log")) {
				strExt = BeObject ? "text/csv" : "text/plain";
			} else if(ext.Equals(".webmanifest")) {
				strExt = "application/manifest+json";
			} else {
				strExt = MimeMapping.GetMimeMapping(filename);
			}


			if(string.IsNullOrEmpty(strExt)) {
				if(ext.Equals("html")) {
					strExt = "text/html";
				} else if(ext.Equals("js")) {
					strExt = "text/javascript";
				}
			}
			return strExt;
		}

		/// <summary>
		/// Builds a page that embeds the JSON listing as the script variable oData and logs it on
		/// load; the file table body is left empty in the markup.
		/// </summary>
		public static string GetMixedDirectoryListing(string strDirectory, string htmlDirectoryStart) {
			var sbHTML = new StringBuilder("");
			sbHTML.AppendLine("<!DOCTYPE html>");
			sbHTML.AppendLine("<html lang=\"en\" xmlns=\"http://www.w3.org/1999/xhtml\">");
			sbHTML.AppendLine("<head>");
			sbHTML.AppendLine("<meta charset=\"utf-8\" />");
			sbHTML.AppendFormat("<title>Directory: {0}</title>", htmlDirectoryStart).AppendLine();
			sbHTML.AppendLine("<script type=\"text/javascript\">");
			sbHTML.AppendFormat("oData = {0}", GetJSONDirectoryListing(strDirectory, htmlDirectoryStart)).AppendLine();
			sbHTML.AppendLine("function body_onload(e) {");
			sbHTML.AppendLine("console.log(oData);");
			sbHTML.AppendLine("}");
			sbHTML.AppendLine("</script>");
			sbHTML.AppendLine("</head>");
			sbHTML.AppendLine("<body onload=\"body_onload(this);\">");
			sbHTML.AppendFormat("<h2 id=\"lblTitle\">Directory: {0}</h2>", htmlDirectoryStart).AppendLine();
			sbHTML.AppendLine("<table cellpadding=\"10\" cellspacing=\"2\" border=\"1\">");
			sbHTML.AppendLine("<thead><tr><th> Name </th> <th> Size </th> <th> Modified </th> </tr></thead>");
			sbHTML.AppendLine("<tbody id=\"tblFiles\"></tbody>");
			sbHTML.AppendLine("</table>");
			sbHTML.AppendLine("</body>");
			sbHTML.AppendLine("</html>");
			return sbHTML.ToString();
		}

		/// <summary>
		/// Lists subdirectories first, then files, each sorted on its own; directories have no
		/// size, so a Size sort orders them by name. Descending order reverses an ascending sort. A
		/// missing directory yields an empty string, and any exception replaces the page with
		/// "Error: " plus the exception type name.
		/// </summary>
		public static string GetHTMLDirectoryListing(string strDirectory, string htmlDirectoryStart, string SortName, string strDirection) {
			var sbHTML = new StringBuilder("");
			bool desc = strDirection == "DES";

			try {
				DirectoryInfo di = new DirectoryInfo(strDirectory);
				if(di.Exists) {

					sbHTML.AppendLine("<!DOCTYPE html>");
					sbHTML.AppendLine("<html lang=\"en\" xmlns=\"http://www.w3.org/1999/xhtml\">");
					sbHTML.AppendLine("<head>");
					sbHTML.AppendLine("<meta charset=\"utf-8\" />");
					sbHTML.AppendFormat("<title>Directory: {0}</title>", htmlDirectoryStart).AppendLine();
					sbHTML.AppendLine("<script type=\"text/javascript\">");
					// Clicking the active column flips DIR; clicking another column keeps the
					// current DIR. Since SORT defaults to NAME, the first click on Name on a bare
					// URL gives SORT=NAME&DIR=DES. location.assign(url.search) keeps the path and
					// replaces only the query.
					sbHTML.AppendLine("function SetSort(SortName){");
					sbHTML.AppendLine("\turl = new URL(location.href);");
					sbHTML.AppendLine("\tvar PrevSortName = url.searchParams.get('SORT')||'NAME';");
					sbHTML.AppendLine("\tvar SortDir = url.searchParams.get('DIR')||'ASC';");
					sbHTML.AppendLine("\tif(PrevSortName == SortName) {\tSortDir = (SortDir=='ASC')?'DES':'ASC';\t}");
					sbHTML.AppendLine("\turl.searchParams.set('SORT', SortName);");
					sbHTML.AppendLine("\turl.searchParams.set('DIR', SortDir);");
					sbHTML.AppendLine("\tlocation.assign(url.search); ");
					sbHTML.AppendLine("}");
					sbHTML.AppendLine("</script>");
					sbHTML.AppendLine("</head>");
					sbHTML.AppendLine("<body>");

					sbHTML.AppendFormat("<h2 id=\"lblTitle\">Directory: {0}</h2>", htmlDirectoryStart).AppendLine();

					sbHTML.AppendLine("<table cellpadding=\"10\" cellspacing=\"2\" border=\"1\">");
					sbHTML.AppendLine("<thead><tr style=\" cursor: pointer;\">");

					// The down arrow marks ascending order and the up arrow descending, shown only
					// on the column being sorted.
					string uarrow = (desc ? " &uarr; " : " &darr; ");
					string arrowName = "";
					string arrowSize = "";
					string arrowModified = "";
					if(SortName == "Name") {
						arrowName = uarrow;
					} else if(SortName == "Size") {
						arrowSize = uarrow;
					} else if(SortName == "Modified") {
						arrowModified = uarrow;
					}

					sbHTML.AppendLine("<th onclick=\"SetSort('NAME');return false;\"> Name " + arrowName + "</th> ");
					sbHTML.AppendLine("<th onclick=\"SetSort('SIZE');return false;\"> Size " + arrowSize + "</th> ");
					sbHTML.AppendLine("<th onclick=\"SetSort('MODIFIED');return false;\"> Modified " + arrowModified + "</th> ");
					sbHTML.AppendLine("</tr></thead>");

					var arrSubDirectories = di.GetDirectories();
					if(SortName == "Modified") {
						Array.Sort(arrSubDirectories, (DirectoryInfo f1, DirectoryInfo f2) => f1.LastWriteTime.CompareTo(f2.LastWriteTime));
					} else {
						// string.CompareTo is a culture-aware comparison, here under the loop
						// thread's invariant culture, not an ordinal one.
						Array.Sort(arrSubDirectories, (DirectoryInfo f1, DirectoryInfo f2) => f1.Name.CompareTo(f2.Name));
					}
					if( desc) {
						Array.Reverse(arrSubDirectories);
					}
					sbHTML.AppendLine("<tbody id=\"tblDirectories\">");
					foreach(var t in arrSubDirectories) {
						var strName = t.Name + "/";
						// Links are formed by appending the entry name to the request path, which
						// relies on htmlDirectoryStart ending in "/".
						var pathLocal = htmlDirectoryStart + strName;
						sbHTML.AppendLine("<tr>");
						sbHTML.Append("<td>");
						sbHTML.AppendFormat("<a href=\"{0}\">{1}</a><br/>", pathLocal, strName).AppendLine();
						sbHTML.Append("</td>");
						sbHTML.Append("<td>");
						sbHTML.Append("</td>");
						sbHTML.Append("<td>");
						sbHTML.Append(t.LastWriteTime.ToString("yyyy-MM-dd HH:mm:ss"));
						sbHTML.AppendLine("</td>");
						sbHTML.AppendLine("</tr>");
					}
					sbHTML.AppendLine("</tbody>");

					var arrFilesInfo = di.GetFiles();
					if(SortName == "Modified") {
						Array.Sort(arrFilesInfo, (FileInfo f1, FileInfo f2) => f1.LastWriteTime.CompareTo(f2.LastWriteTime));
					} else if(SortName =="Size") {
						Array.Sort(arrFilesInfo, (FileInfo f1, FileInfo f2) => f1.Length.CompareTo(f2.Length));
					} else {
						Array.Sort(arrFilesInfo, (FileInfo f1, FileInfo f2) => f1.Name.CompareTo(f2.Name));
					}

					if(desc) {
						Array.Reverse(arrFilesInfo);
					}
					sbHTML.AppendLine("<tbody id=\"tblFiles\">");
					foreach(var fi in arrFilesInfo) {
						string ssName = fi.Name;
						string pathLocal = htmlDirectoryStart + ssName;

						sbHTML.AppendLine("<tr>");
						sbHTML.AppendFormat("<td><a href=\"{0}\">{1}</a><br/></td>", pathLocal, ssName).AppendLine();

						var strUnit = "bytes";
						double len = fi.Length;
						// Sizes under 1024 are shown as whole bytes; larger ones are shown in KB
						// with N2 formatting. So 1536 becomes "1.50 KB" and 5,000,000 becomes
						// "4,882.81 KB".
						if(len < 1024) {
							sbHTML.Append("<td> " + ((long)len).ToString() + " " + strUnit + " </td>");
						} else {
							if(len >= 1024) {
								len = len / 1024.0;
								strUnit = "KB";
							}
							sbHTML.Append( "<td> " + len.ToString("N2") + " " + strUnit + " </td>");
						}
						sbHTML.Append("<td>");
						sbHTML.Append(fi.LastWriteTime.ToString("yyyy-MM-dd HH:mm:ss"));
						sbHTML.AppendLine("</td>");
						sbHTML.AppendLine("</tr>");
					}
					sbHTML.AppendLine("</tbody>");
					sbHTML.AppendLine("</table>");
					sbHTML.AppendLine("</body>");
					sbHTML.AppendLine("</html>");
				}
			} catch(Exception ee) {
				sbHTML.Clear();
				sbHTML.AppendLine("Error: " + ee.GetType().Name);
			}
			return sbHTML.ToString();
		}

		/// <summary>
		/// Lists files only, not subdirectories. Size and Modified are written as quoted strings,
		/// and Modified is local wall-clock milliseconds since 1970. A missing directory gives an
		/// empty Files array.
		/// </summary>
		public static string GetJSONDirectoryListing(string strDirectory, string htmlDirectoryStart) {
			var sbJSON = new StringBuilder("");
			try {
				var dtEPOCH = new DateTime(1970, 1, 1);
				sbJSON.AppendLine("{");
				sbJSON.AppendFormat("\"Directory\": \"{0}\"", htmlDirectoryStart).AppendLine();
				sbJSON.AppendLine(", \"Files\": [");
				DirectoryInfo di = new DirectoryInfo(strDirectory);
				if(di.Exists) {
					var arrFilesInfo = di.GetFiles();
					var bNeedsComma = false;
					foreach(var t in arrFilesInfo) {
						UInt64 LastWriteTime = (ulong)t.LastWriteTime.Subtract(dtEPOCH).TotalMilliseconds;
						var strName = t.Name;
						string pathLocal = htmlDirectoryStart + strName;
						if(bNeedsComma) { sbJSON.Append(", "); }
						sbJSON.Append("{");
						sbJSON.AppendFormat("\"Name\": \"{0}\"", t.Name);
						sbJSON.AppendFormat(",\"Size\": \"{0}\"", t.Length);
						sbJSON.AppendFormat(",\"Modified\": \"{0}\"", LastWriteTime);
						sbJSON.AppendFormat(",\"ModifiedHuman\": \"{0:yyyy-MM-dd HH:mm:ss}\"", t.LastWriteTime);
						sbJSON.AppendLine("}");
						bNeedsComma = true;
					}
				}
				sbJSON.AppendLine("]");
				sbJSON.AppendLine("}");
			} catch(Exception ee) {
				sbJSON.Clear();
				sbJSON.AppendLine("{ Error: \"" + ee.GetType().Name + "\"}");
			}
			return sbJSON.ToString();
		}


	}  // class
}
