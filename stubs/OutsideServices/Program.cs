// Stand-in for the outside services that the staff site calls, for tests and local runs only (not part of the product):
// - /sso: single sign-on. A login page checks an account and password against the users file
//   (account,password,staff id,name,is super) and sends the browser back to its service with a ticket;
//   /sso/Ticket/Check answers the AjaxResult JSON with the signed-in operator; /sso/Ticket/Clear forgets a ticket.
// Arguments: --port N (default 8090), --users FILE (default users.txt).
using System.Collections.Concurrent;
using System.Net;

var settings = new Dictionary<string, string> { ["port"] = "8090", ["users"] = "users.txt" };
for (int i = 0; i + 1 < args.Length; i += 2)
    settings[args[i].TrimStart('-')] = args[i + 1];

var builder = WebApplication.CreateBuilder();
builder.WebHost.UseUrls("http://127.0.0.1:" + settings["port"]);
builder.Logging.ClearProviders();
var app = builder.Build();

var tickets = new ConcurrentDictionary<string, object>();

IResult LoginPage(string service, string error) => Results.Content($@"<!DOCTYPE html>
<html><head><meta charset=""utf-8""><title>统一登录</title></head><body>
<h1>统一登录</h1><p style=""color:red"">{WebUtility.HtmlEncode(error)}</p>
<form method=""post"" action=""/sso/Login/Index"">
<input type=""hidden"" name=""service"" value=""{WebUtility.HtmlEncode(service)}"">
<p>账号 <input name=""account""></p><p>密码 <input name=""password"" type=""password""></p>
<p><button type=""submit"">登录</button></p>
</form></body></html>", "text/html; charset=utf-8");

app.MapGet("/sso/Login/Index", (string service) => LoginPage(service, ""));

app.MapPost("/sso/Login/Index", async (HttpRequest request) =>
{
    var form = await request.ReadFormAsync();
    string service = form["service"];
    var user = File.ReadAllLines(settings["users"]).Select(line => line.Split(','))
        .FirstOrDefault(f => f.Length == 5 && f[0] == form["account"] && f[1] == form["password"]);
    if (user == null) return LoginPage(service, "账号或密码错误");
    string ticket = Guid.NewGuid().ToString("N");
    tickets[ticket] = new { UserId = user[2], UserCode = user[0], UserName = user[3], IsSuper = bool.Parse(user[4]) };
    return Results.Redirect(service + (service.Contains('?') ? "&" : "?") + "ticket=" + ticket);
});

app.MapGet("/sso/Ticket/Check", (string ticket) => tickets.TryGetValue(ticket, out object user)
    ? Results.Json(new { type = 1, message = "票据有效", data = user })
    : Results.Json(new { type = 3, message = "票据无效" }));

app.MapGet("/sso/Ticket/Clear", (string ticket) =>
{
    tickets.TryRemove(ticket ?? "", out _);
    return Results.Json(new { type = 1, message = "已注销" });
});

app.Run();
