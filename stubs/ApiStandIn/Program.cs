// Stand-in for the AltaVik plug-in web API. It serves the five calls that TalraVan's
// BoostApiService makes, searching its own data file (data.json), and keeps what it receives in a
// folder. Every call must carry the Basic credentials "USER:APIID" that it was started with.
// Usage: dotnet run --project stubs/ApiStandIn -- --urls http://127.0.0.1:5080 --user USER --api APIID --folder DIR
using System.Text;
using System.Text.Json.Nodes;

const int PageSize = 3;

var app = WebApplication.CreateBuilder(args).Build();
string user = app.Configuration["user"] ?? "", apiId = app.Configuration["api"] ?? "";
string folder = Path.GetFullPath(app.Configuration["folder"] ?? "received");
Directory.CreateDirectory(folder);
var data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")))!;

app.Use(async (context, next) =>
{
    var expected = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + apiId));
    if (context.Request.Headers.Authorization != expected)
    {
        context.Response.StatusCode = 401;
        await context.Response.WriteAsync("The User ID or API ID is not valid.");
        return;
    }
    await next();
});

app.MapGet("/plugin/verify", () => Results.Json(new JsonObject { ["AccountName"] = (string?)data["AccountName"], ["UserName"] = user }));

app.MapPost("/desktop/customers", (JsonObject query) =>
{
    var text = (string?)query["searchValue"] ?? "";
    var fields = new[] { "Name", "FirstName", "City", "Phone", "Email" };
    var matches = data["Customers"]!.AsArray()
        .Where(c => fields.Any(f => ((string?)c![f] ?? "").Contains(text, StringComparison.OrdinalIgnoreCase)));
    return Page("Customers", matches, (int?)query["pageIndex"] ?? 0);
});

app.MapPost("/desktop/products", (JsonObject query) =>
{
    var text = (string?)query["text"] ?? "";
    var subtype = (string?)query["productSubtype"] ?? "";
    var matches = data["Products"]!.AsArray()
        .Where(p => ((string?)p!["StyleName"] ?? "").Contains(text, StringComparison.OrdinalIgnoreCase)
                 || ((string?)p["number"] ?? "").Contains(text, StringComparison.OrdinalIgnoreCase))
        .Where(p => subtype == "" || (string?)p!["code"] == subtype);
    return Page("Products", matches, (int?)query["pageIndex"] ?? 0);
});

app.MapPost("/desktop/attachment", async (HttpRequest request) =>
{
    var file = (await request.ReadFormAsync()).Files["file"]!;
    var id = Guid.NewGuid().ToString("N");
    using (var stream = File.Create(Path.Combine(folder, id + "-" + Path.GetFileName(file.FileName))))
        await file.CopyToAsync(stream);
    return Results.Json(new JsonObject { ["Id"] = id });
});

app.MapPost("/desktop/worksheet", async (HttpRequest request) =>
{
    var body = await new StreamReader(request.Body).ReadToEndAsync();
    await File.WriteAllTextAsync(Path.Combine(folder, "worksheet-" + DateTime.Now.ToString("yyyyMMdd-HHmmss-fff") + ".xml"), body);
    return Results.Ok();
});

app.Run();

static IResult Page(string name, IEnumerable<JsonNode?> matches, int pageIndex)
{
    var all = matches.ToList();
    var page = all.Skip(pageIndex * PageSize).Take(PageSize).Select(n => n!.DeepClone()).ToArray();
    return Results.Json(new JsonObject { [name] = new JsonArray(page), ["MoreAvailable"] = all.Count > (pageIndex + 1) * PageSize });
}
