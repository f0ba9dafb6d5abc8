using System.IO;
using System.Net;
using System.Net.Sockets;
using Xunit;

// Job 16: AnalyticsProcessor.PostData uploads to the receiver standing in for the analytics server.
public class UploadTests
{
    static string FreeUrl()
    {
        TcpListener free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        int port = ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        return "http://127.0.0.1:" + port + "/";
    }

    // The scene as the host starts it with --analytics-url URL.
    static Play At(string url)
    {
        Play p = new Play();
        p.scene.analyticsProcessor.analyticsUrl = url;
        p.Do();
        return p;
    }

    [Fact]
    public void PostAppendsTheCsvAtTheReceiver()
    {
        string url = FreeUrl(), file = Path.GetTempFileName();
        HttpListener server = AnalyticsServer.Start(url, file);
        using (Play p = At(url))
        {
            Assert.Contains("Analytics upload complete!", p.Do("post level,score"));
            Assert.Contains("Analytics upload complete!", p.Do("post 3,\"120\""));
        }
        server.Stop();
        Assert.Equal("level,score\n3,\"120\"\n", File.ReadAllText(file));
        File.Delete(file);
    }

    // No connection logs code 0 and the error.
    [Fact]
    public void AFailureLogsTheCodeAndError()
    {
        using (Play p = At(FreeUrl()))
        {
            Assert.Matches("^0\n.+\n$", p.Do("post a"));
        }
    }
}
