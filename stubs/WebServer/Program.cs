// Stand-in for the web server that commands the process systems; not the real server.
// It prints each state that a WebserviceComunicator posts, and answers every post with the last
// whole number typed on its standard input as the new process input (0 until one is typed).
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace WebServer
{
    class Program
    {
        private static volatile int input = 0;

        static void Main(string[] args)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(args.Length > 0 ? args[0] : "http://localhost:8080/");
            listener.Start();
            Thread inputThread = new Thread(ReadInputs);
            inputThread.IsBackground = true;
            inputThread.Start();
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                using (StreamReader reader = new StreamReader(context.Request.InputStream))
                {
                    Console.WriteLine(reader.ReadToEnd());
                }
                byte[] answer = Encoding.UTF8.GetBytes("{\"input\":" + input + "}");
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(answer, 0, answer.Length);
                context.Response.Close();
            }
        }

        private static void ReadInputs()
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                int value;
                if (int.TryParse(line.Trim(), out value)) input = value;
            }
        }
    }
}
