// Stand-in for the A.U.R.A. web portal (http://portal.example/Aura), which can't be had here. It
// answers on this machine, also as the HTTP proxy for portal.example, from a catalog file of
// codes and descriptions (one "code,description" a line):
//   mono out/stubs/portal.exe PORT CATALOG
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security;
using System.Text;

class Portal
{
	static Dictionary<string, string> catalog = new Dictionary<string, string>();
	static List<string> uploaded = new List<string>();

	static void Main(string[] args)
	{
		foreach (string line in File.ReadAllLines(args[1]))
		{
			int comma = line.IndexOf(',');
			if (comma > 0)
				catalog[line.Substring(0, comma).Trim()] = line.Substring(comma + 1).Trim();
		}
		HttpListener listener = new HttpListener();
		listener.Prefixes.Add("http://*:" + args[0] + "/");
		listener.Start();
		Console.WriteLine("portal: listening on port {0} with {1} catalog items", args[0], catalog.Count);
		while (true)
		{
			HttpListenerContext context = listener.GetContext();
			Console.WriteLine("portal: {0}", context.Request.Url);
			Answer(context.Request, context.Response);
			context.Response.Close();
		}
	}

	static string[] Codes(string list)
	{
		return (list ?? string.Empty).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
	}

	static string Describe(string code)
	{
		string description;
		return catalog.TryGetValue(code, out description) ? description : "Unknown";
	}

	static void Answer(HttpListenerRequest request, HttpListenerResponse response)
	{
		string page = request.Url.AbsolutePath.TrimEnd('/');
		StringBuilder body = new StringBuilder();
		response.ContentType = "text/html; charset=utf-8";
		if (page.EndsWith("/ItemDescriptions.aspx"))
		{
			// The root must be the document's first child: no XML declaration.
			response.ContentType = "text/xml; charset=utf-8";
			body.Append("<AURA:ItemDescriptions xmlns:AURA=\"http://portal.example/Aura/ItemDescriptions\">");
			foreach (string code in Codes(request.QueryString["Barcodes"]))
				body.AppendFormat("<AURA:ItemDescription BarCode=\"{0}\" Description=\"{1}\"/>", SecurityElement.Escape(code), SecurityElement.Escape(Describe(code)));
			body.Append("</AURA:ItemDescriptions>");
		}
		else if (page.EndsWith("/BatchUpload.aspx"))
		{
			lock (uploaded)
			{
				uploaded.AddRange(Codes(request.QueryString["Barcodes"]));
				body.AppendFormat("<html><body><h1>Uploaded items</h1><p>{0} items</p><ul>", uploaded.Count);
				foreach (string code in uploaded)
					body.AppendFormat("<li>{0}: {1}</li>", SecurityElement.Escape(code), SecurityElement.Escape(Describe(code)));
				body.Append("</ul></body></html>");
			}
		}
		else if (page.EndsWith("/ItemDetails_mobile.aspx"))
		{
			string code = request.QueryString["Barcode"] ?? string.Empty;
			body.AppendFormat("<html><body><h1>Item {0}</h1><p>{1}</p></body></html>", SecurityElement.Escape(code), SecurityElement.Escape(Describe(code)));
		}
		else if (page == "/Aura")
		{
			body.Append("<html><body><h1>A.U.R.A. Home Page</h1><p>Scan, look up and upload item codes.</p></body></html>");
		}
		else
		{
			response.StatusCode = 404;
			body.Append("<html><body><h1>Not found</h1></body></html>");
		}
		byte[] data = Encoding.UTF8.GetBytes(body.ToString());
		response.ContentLength64 = data.Length;
		response.OutputStream.Write(data, 0, data.Length);
	}
}
