// Stand-in for the game's score server: a small HTTP server on 127.0.0.1 that keeps what it is sent in
// memory and answers the game's six addresses from it. Not the real server.
// Usage: ScoreServer [port=5080] [version=1.1] [download address] [about text]
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using System.Xml;
using System.Xml.Linq;

public class ScoreServer
{
	class Score
	{
		public string name, modeType, replayData;
		public int childModeType, keyCount, hits;
		public float totalTime;
		public bool runMinusTime;
		public Guid gui = Guid.NewGuid();
		public DateTime date = DateTime.Now;
	}

	readonly List<Score> scores = new List<Score>();
	readonly HttpListener listener = new HttpListener();
	public string version = "1.1", downloadAddress = "http://127.0.0.1:5080/download", about = "Hit, tap, swipe or shake as fast as you can.";

	static void Main(string[] args)
	{
		var server = new ScoreServer();
		if (args.Length > 1) server.version = args[1];
		if (args.Length > 2) server.downloadAddress = args[2];
		if (args.Length > 3) server.about = args[3];
		server.Start(args.Length > 0 ? int.Parse(args[0]) : 5080);
		Console.WriteLine("Score server stand-in listening on " + server.listener.Prefixes.First());
		Thread.Sleep(Timeout.Infinite);
	}

	public void Start(int port)
	{
		listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
		listener.Start();
		new Thread(() =>
		{
			while (listener.IsListening)
			{
				try
				{
					Answer(listener.GetContext());
				}
				catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException)
				{
				}
			}
		}) { IsBackground = true }.Start();
	}

	public void Stop()
	{
		listener.Close();
	}

	void Answer(HttpListenerContext context)
	{
		NameValueCollection form;
		using (var reader = new StreamReader(context.Request.InputStream))
			form = HttpUtility.ParseQueryString(reader.ReadToEnd());
		string answer;
		lock (scores)
			answer = Route(context.Request.Url.AbsolutePath.Trim('/'), context.Request.HttpMethod == "POST", form);
		context.Response.StatusCode = answer == null ? 404 : 200;
		var bytes = Encoding.UTF8.GetBytes(answer ?? "Not found");
		context.Response.OutputStream.Write(bytes, 0, bytes.Length);
		context.Response.Close();
	}

	string Route(string path, bool post, NameValueCollection form)
	{
		switch (path)
		{
			case "getVersion":
				return post && form["dlLink"] != null ? downloadAddress : version;
			case "getAbout":
				return about;
			case "getPlayerInfo":
				var players = scores.GroupBy(s => s.name).Select(g => g.Sum(s => s.hits)).ToList();
				var mine = scores.Where(s => s.name == form["name"]).ToList();
				int exp = mine.Sum(s => s.hits);
				return string.Format("{0}|{1}|{2}", players.Count(p => p > exp) + 1, mine.Count, exp);
			case "uploadScore":
				var score = new Score
				{
					name = form["name"],
					modeType = form["modeType"],
					childModeType = Number(form["childModeType"]),
					keyCount = Number(form["keyCount"]),
					hits = Number(form["hits"]),
					totalTime = float.Parse(form["totalTime"] ?? "0", CultureInfo.InvariantCulture),
					runMinusTime = form["runMinusTime"] == true.ToString(),
					replayData = form["replayData"],
				};
				scores.Add(score);
				return (Same(score.modeType, score.childModeType, score.keyCount, score.runMinusTime ? (float?)score.totalTime : null)
					.Count(s => s.hits > score.hits) + 1).ToString();
			case "getScoreList":
				var time = form["totalTime"] == null ? (float?)null : float.Parse(form["totalTime"], CultureInfo.InvariantCulture);
				var list = Same(form["modeType"], Number(form["childModeType"]), Number(form["keyCount"]), time).OrderByDescending(s => s.hits);
				return new XDocument(new XElement("ArrayOfSpeedup_record", list.Select(s => new XElement("Speedup_record",
					new XElement("name", s.name), new XElement("modeType", s.modeType), new XElement("childModeType", s.childModeType),
					new XElement("totalTime", XmlConvert.ToString(s.totalTime)), new XElement("keyCount", s.keyCount),
					new XElement("hits", s.hits), new XElement("date", s.date), new XElement("gui", s.gui))))).ToString();
			case "getReplay":
				var replay = scores.FirstOrDefault(s => s.gui.ToString() == form["gui"]);
				return replay == null ? string.Empty : replay.replayData ?? string.Empty;
		}
		return null;
	}

	IEnumerable<Score> Same(string modeType, int childModeType, int keyCount, float? totalTime)
	{
		return scores.Where(s => s.modeType == modeType && s.childModeType == childModeType && s.keyCount == keyCount
			&& (totalTime == null || s.totalTime == totalTime));
	}

	static int Number(string value)
	{
		int n;
		int.TryParse(value, out n);
		return n;
	}
}
