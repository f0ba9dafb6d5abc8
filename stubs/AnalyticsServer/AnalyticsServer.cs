// Stand-in for the analytics server: listens at PREFIX, answers a POST of JSON by appending its
// csvString as one line to FILE (and printing it) with 200; anything else gets 400.
// dotnet run --project stubs/AnalyticsServer -- http://127.0.0.1:PORT/ FILE
using System;
using System.IO;
using System.Net;
using System.Text.Json;
using System.Threading;

public static class AnalyticsServer
{
    public static void Main(string[] args)
    {
        Start(args[0], args[1]);
        Console.WriteLine("listening at " + args[0] + ", writing to " + args[1]);
        Thread.Sleep(Timeout.Infinite);
    }

    // Serves on a background thread until the returned listener is stopped.
    public static HttpListener Start(string prefix, string file)
    {
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add(prefix);
        listener.Start();
        new Thread(() =>
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                context.Response.StatusCode = Answer(context.Request, file);
                context.Response.Close();
            }
        }) { IsBackground = true }.Start();
        return listener;
    }

    static int Answer(HttpListenerRequest request, string file)
    {
        if (request.HttpMethod != "POST" || request.ContentType != "application/json") return 400;
        string csv;
        try
        {
            using (StreamReader reader = new StreamReader(request.InputStream))
            {
                csv = JsonDocument.Parse(reader.ReadToEnd()).RootElement.GetProperty("csvString").GetString();
            }
        }
        catch (Exception)
        {
            return 400;
        }
        File.AppendAllText(file, csv + "\n");
        Console.WriteLine(csv);
        return 200;
    }
}
