// Stand-in for the IndiaMart and TradeIndia lead APIs: answers /indiamart and /tradeindia on
// 127.0.0.1:8089 from the keys and leads of indiamart.json and tradeindia.json beside this file,
// with the leads whose date lies in the asked range.
using System.Globalization;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

string folder = args.Length > 0 ? args[0] : AppContext.BaseDirectory;
var listener = new HttpListener();
listener.Prefixes.Add("http://127.0.0.1:8089/");
listener.Start();
Console.WriteLine("Portal stand-in listening on http://127.0.0.1:8089/");
while (true)
{
    var context = listener.GetContext();
    var query = context.Request.QueryString;
    JsonNode answer;
    try
    {
        answer = context.Request.Url.AbsolutePath.ToLowerInvariant() switch
        {
            "/indiamart" => IndiaMart(query["glusr_crm_key"], query["start_time"], query["end_time"]),
            "/tradeindia" => TradeIndia(query["userid"], query["profile_id"], query["key"], query["from_date"], query["to_date"]),
            _ => new JsonObject { ["error"] = "Unknown path " + context.Request.Url.AbsolutePath }
        };
    }
    catch (FormatException ex)
    {
        answer = new JsonObject { ["error"] = ex.Message };
    }
    byte[] body = Encoding.UTF8.GetBytes(answer.ToJsonString());
    context.Response.ContentType = "application/json";
    context.Response.OutputStream.Write(body);
    context.Response.Close();
}

JsonObject Load(string file) => JsonNode.Parse(File.ReadAllText(Path.Combine(folder, file))).AsObject();

// The leads whose date key, cut to its day, lies from start to end.
JsonArray LeadsBetween(JsonObject data, string dateKey, DateTime start, DateTime end) =>
    new(data["leads"].AsArray()
        .Where(l => DateTime.ParseExact(l[dateKey].GetValue<string>()[..10], "yyyy-MM-dd", CultureInfo.InvariantCulture) is var d && d >= start.Date && d <= end.Date)
        .Select(l => l.DeepClone()).ToArray());

JsonNode IndiaMart(string key, string startTime, string endTime)
{
    var data = Load("indiamart.json");
    if (!data["keys"].AsArray().Any(k => k.GetValue<string>() == key))
        return new JsonObject { ["CODE"] = 401, ["STATUS"] = "FAILURE", ["MESSAGE"] = "Invalid glusr_crm_key." };
    var leads = LeadsBetween(data, "QUERY_TIME", IndiaMartTime(startTime), IndiaMartTime(endTime));
    return new JsonObject { ["CODE"] = 200, ["STATUS"] = "SUCCESS", ["TOTAL_RECORDS"] = leads.Count, ["RESPONSE"] = leads };
}

// d-M-yyyyHH:mm:ss, the year followed by the time with no separator.
static DateTime IndiaMartTime(string text)
{
    var m = Regex.Match(text ?? "", @"^(\d{1,2})-(\d{1,2})-(\d{4})(\d{2}):(\d{2}):(\d{2})$");
    if (!m.Success) throw new FormatException("Invalid time " + text);
    int Part(int i) => int.Parse(m.Groups[i].Value);
    return new DateTime(Part(3), Part(2), Part(1), Part(4), Part(5), Part(6));
}

JsonNode TradeIndia(string userId, string profileId, string key, string fromDate, string toDate)
{
    var data = Load("tradeindia.json");
    if (!data["accounts"].AsArray().Any(a => (string)a["userid"] == userId && (string)a["profile_id"] == profileId && (string)a["key"] == key))
        return new JsonObject { ["error"] = "Invalid userid, profile_id or key." };
    DateTime Day(string text) => DateTime.ParseExact(text ?? "", "yyyy-M-d", CultureInfo.InvariantCulture);
    return LeadsBetween(data, "generated_date", Day(fromDate), Day(toDate));
}
