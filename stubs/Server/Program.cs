// Stand-in for the servers the app talks to, on 127.0.0.1: the content storage (service and
// notice files with their manifests, and the services' audio), the church API (events and
// registrations, kept in memory) and the sign-in provider of both accounts (OpenID Connect).
// Its data is in data/; its dates are given relative to the moment it starts.
namespace MimeTor.Server;

public static class StubServer
{
    /// <summary>
    /// Serves on http://127.0.0.1:PORT; the port is MIMETOR_SERVER_PORT, 5080 by default.
    /// </summary>
    public static async Task Main()
    {
        var port = int.Parse(Environment.GetEnvironmentVariable("MIMETOR_SERVER_PORT") ?? "5080");
        var app = Build(port);
        await app.StartAsync();
        Console.WriteLine("stub server on " + app.Urls.First());
        await app.WaitForShutdownAsync();
    }

    public static WebApplication Build(int port)
    {
        var builder = WebApplication.CreateSlimBuilder();
        builder.Logging.ClearProviders();
        var baseUrl = "http://127.0.0.1:" + port;
        builder.WebHost.UseUrls(baseUrl);
        var app = builder.Build();
        var data = new Data(Path.Combine(AppContext.BaseDirectory, "data"), baseUrl, DateTime.Now);
        Storage.Map(app, data);
        ChurchApi.Map(app, data);
        SignIn.Map(app, data, baseUrl + "/sso");
        return app;
    }
}
