// Part of the server stand-in: the content storage. Each manifest lists a posting per file with
// a FileHash computed from that file, so a changed file shows as changed.
using System.Text;
using System.Text.Json.Nodes;

namespace MimeTor.Server;

static class Storage
{
    public static void Map(WebApplication app, Data data)
    {
        app.MapGet("/services/manifest.json", (HttpRequest request) =>
            Manifest(data, Origin(request) + "/services/{SERVICEID}.json{SAS}", "services", "ServiceId"));
        app.MapGet("/notices/manifest.json", (HttpRequest request) =>
            Manifest(data, Origin(request) + "/notices/{PAGEID}.json{SAS}", "notices", "PageId"));
        app.MapGet("/services/{id:int}.json", (int id) => File(data, "services", id));
        app.MapGet("/notices/{id:int}.json", (int id) => File(data, "notices", id));
        app.MapGet("/audio/{service:int}-{part:int}.wav", (int service, int part) =>
            Results.File(Wav(TimeSpan.FromSeconds(2 + part), 220 * part), "audio/wav"));
    }

    static string Origin(HttpRequest request) => request.Scheme + "://" + request.Host;

    static IResult Manifest(Data data, string baseUrl, string kind, string idName)
    {
        var postings = new JsonArray();
        foreach (var id in data.Ids(kind))
            postings.Add(new JsonObject { [idName] = id, ["FileHash"] = Data.Hash(data.Read($"{kind}/{id}.json")) });
        return Results.Text(new JsonObject { ["BaseUrl"] = baseUrl, ["Postings"] = postings }.ToJsonString(), "application/json");
    }

    static IResult File(Data data, string kind, int id) =>
        data.Ids(kind).Contains(id) ? Results.Text(data.Read($"{kind}/{id}.json"), "application/json") : Results.NotFound();

    /// <summary>
    /// A tone of the given length: 8 kHz, 16-bit mono PCM in a RIFF WAVE file.
    /// </summary>
    static byte[] Wav(TimeSpan length, int frequency)
    {
        const int rate = 8000;
        var samples = (int)(rate * length.TotalSeconds);
        using var stream = new MemoryStream();
        using var writer = new BinaryWriter(stream, Encoding.ASCII);
        writer.Write(Encoding.ASCII.GetBytes("RIFF"));
        writer.Write(36 + samples * 2);
        writer.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
        writer.Write(16);
        writer.Write((short)1);
        writer.Write((short)1);
        writer.Write(rate);
        writer.Write(rate * 2);
        writer.Write((short)2);
        writer.Write((short)16);
        writer.Write(Encoding.ASCII.GetBytes("data"));
        writer.Write(samples * 2);
        for (var i = 0; i < samples; i++)
            writer.Write((short)(8000 * Math.Sin(2 * Math.PI * frequency * i / rate)));
        writer.Flush();
        return stream.ToArray();
    }
}
