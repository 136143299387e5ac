// Stands in for the feedback web script (a Google Apps Script that stores feedback in a spreadsheet).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace FeedbackServer
{
    public class Program
    {
        static readonly object fileLock = new object();

        public static void Main(string[] args)
        {
            int port = 8085;
            string dir = "sheets";
            string pass = "passcodehere";
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port") port = int.Parse(args[i + 1]);
                else if (args[i] == "--dir") dir = args[i + 1];
                else if (args[i] == "--pass") pass = args[i + 1];
                else throw new ArgumentException("unknown option " + args[i] + " (use --port N --dir DIR --pass PASS)");
            }
            Start(port, dir, pass);
            Console.WriteLine("Feedback server on http://127.0.0.1:" + port + "/, sheets in " + Path.GetFullPath(dir));
            Thread.Sleep(Timeout.Infinite);
        }

        // Starts serving on 127.0.0.1:port in the background; call Close() on the result to stop.
        public static HttpListener Start(int port, string dir, string pass)
        {
            HttpListener listener = new HttpListener();
            // Only the loopback address is bound, so the server answers requests from this machine
            // alone.
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Thread thread = new Thread(() => Serve(listener, dir, pass));
            thread.IsBackground = true;
            thread.Start();
            return listener;
        }

        static void Serve(HttpListener listener, string dir, string pass)
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; } // stopped
                string answer;
                try { answer = Handle(context.Request.RawUrl, dir, pass); }
                catch (Exception e) { answer = "Error: " + e.Message; }
                Console.WriteLine(context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath + " -> " + answer);
                byte[] body = Encoding.UTF8.GetBytes(answer);
                try
                {
                    context.Response.ContentType = "text/plain; charset=utf-8";
                    context.Response.ContentLength64 = body.Length;
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
                catch (Exception) { } // the client went away
            }
        }

        static string Handle(string rawUrl, string dir, string pass)
        {
            Dictionary<string, string> query = new Dictionary<string, string>();
            int mark = rawUrl.IndexOf('?');
            string queryText = mark < 0 ? "" : rawUrl.Substring(mark + 1);
            foreach (string pair in queryText.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string key = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
                query[key] = WebUtility.UrlDecode(eq < 0 ? "" : pair.Substring(eq + 1));
            }
            string action = query.GetValueOrDefault("action", "");
            if (action != "SetData") return "Error: unknown action '" + action + "'";
            if (query.GetValueOrDefault("pass", "") != pass) return "Incorrect Password";
            string sheet = query.GetValueOrDefault("sheet", "");
            if (sheet == "" || sheet.Contains("..") || sheet.Contains('/') || sheet.Contains('\\')
                || sheet.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                return "Error: bad sheet name";
            }
            // One line per entry: line breaks in the text become spaces.
            string line = query.GetValueOrDefault("val1", "").Replace("\r\n", " ").Replace('\r', ' ').Replace('\n', ' ');
            lock (fileLock)
            {
                Directory.CreateDirectory(dir);
                // Each entry becomes one line appended to a local text file named after the sheet,
                // where the script it stands in for keeps a spreadsheet; only val1 is written.
                File.AppendAllText(Path.Combine(dir, sheet + ".txt"), line + "\n", new UTF8Encoding(false));
            }
            // Every reply is plain text.
            return "RCVD OK";
        }
    }
}
