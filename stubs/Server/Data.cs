// Part of the server stand-in: its data files, with {{base}} and relative dates filled in.
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace MimeTor.Server;

public sealed class Data
{
    readonly string folder;
    readonly string baseUrl;
    readonly DateTime localStart;
    readonly DateTime jeffersonvilleStart;

    public Data(string folder, string baseUrl, DateTime start)
    {
        this.folder = folder;
        this.baseUrl = baseUrl;
        localStart = start;
        var eastern = TimeZoneInfo.FindSystemTimeZoneById("America/New_York");
        jeffersonvilleStart = TimeZoneInfo.ConvertTime(start, eastern);
        Events = JsonNode.Parse(Read("events.json")).AsArray();
        Members = JsonNode.Parse(Read("members.json")).AsArray();
    }

    /// <summary>
    /// The events of the church API with their slots; registration totals change in memory.
    /// </summary>
    public JsonArray Events { get; }

    public JsonArray Members { get; }

    /// <summary>
    /// The ids of the files in a folder of the data (services, notices).
    /// </summary>
    public IEnumerable<int> Ids(string kind) =>
        Directory.GetFiles(Path.Combine(folder, kind), "*.json").Select(f => int.Parse(Path.GetFileNameWithoutExtension(f))).Order();

    /// <summary>
    /// A data file as served: {{base}} is this server's address; {{local+31m}} and
    /// {{jeff-1d}} are times after or before the start, on this machine's clock or on
    /// Jeffersonville's.
    /// </summary>
    public string Read(string path)
    {
        var text = File.ReadAllText(Path.Combine(folder, path));
        text = text.Replace("{{base}}", baseUrl);
        return Regex.Replace(text, @"\{\{(local|jeff)([+-]\d+)([mhd])\}\}", m =>
        {
            var amount = int.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture);
            var offset = m.Groups[3].Value switch
            {
                "m" => TimeSpan.FromMinutes(amount),
                "h" => TimeSpan.FromHours(amount),
                _ => TimeSpan.FromDays(amount)
            };
            var start = m.Groups[1].Value == "local" ? localStart : jeffersonvilleStart;
            return (start + offset).ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture);
        });
    }

    public static string Hash(string text) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
}
