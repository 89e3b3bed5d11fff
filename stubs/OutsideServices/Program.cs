// Stand-in for the outside services that the staff site calls, for tests and local runs only (not part of the product):
// - /sso: single sign-on. A login page checks an account and password against the users file
//   (account,password,staff id,name,is super) and sends the browser back to its service with a ticket;
//   /sso/Ticket/Check answers the AjaxResult JSON with the signed-in operator; /sso/Ticket/Clear forgets a ticket.
// - /wechat: WeChat's official-account API. /cgi-bin/token hands out an access token for the configured app id and
//   secret; /cgi-bin/message/template/send takes a template message sent with a valid token and keeps it;
//   /messages?touser=OPENID lists the kept messages.
// - /api/apply: the business system behind a category's API_URL. It takes the form post data=<application JSON>
//   and answers the AjaxResult, refusing data that holds no application (no TASK_ID or no TASK_NO).
// Arguments: --port N (default 8090), --users FILE (default users.txt), --appid ID, --secret SECRET (WeChat app).
using System.Collections.Concurrent;
using System.Net;

var settings = new Dictionary<string, string> { ["port"] = "8090", ["users"] = "users.txt", ["appid"] = "wx-galtatix", ["secret"] = "galtatix-secret" };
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

var accessTokens = new ConcurrentDictionary<string, bool>();
var messages = new ConcurrentQueue<System.Text.Json.Nodes.JsonNode>();

app.MapGet("/wechat/cgi-bin/token", (string appid, string secret) =>
{
    if (appid != settings["appid"] || secret != settings["secret"])
        return Results.Json(new { errcode = 40013, errmsg = "invalid appid or secret" });
    string token = Guid.NewGuid().ToString("N");
    accessTokens[token] = true;
    return Results.Json(new { access_token = token, expires_in = 7200 });
});

app.MapPost("/wechat/cgi-bin/message/template/send", async (HttpRequest request, string access_token) =>
{
    if (access_token == null || !accessTokens.ContainsKey(access_token))
        return Results.Json(new { errcode = 40001, errmsg = "invalid credential" });
    var message = await System.Text.Json.Nodes.JsonNode.ParseAsync(request.Body);
    if (string.IsNullOrEmpty((string)message?["touser"]) || string.IsNullOrEmpty((string)message["template_id"]))
        return Results.Json(new { errcode = 40003, errmsg = "invalid openid or template_id" });
    messages.Enqueue(message);
    return Results.Json(new { errcode = 0, errmsg = "ok", msgid = messages.Count });
});

app.MapGet("/wechat/messages", (string touser) => Results.Json(messages.Where(m => (string)m["touser"] == touser)));

app.MapPost("/api/apply", async (HttpRequest request) =>
{
    var form = await request.ReadFormAsync();
    System.Text.Json.Nodes.JsonNode apply = null;
    try { apply = System.Text.Json.Nodes.JsonNode.Parse(form["data"].ToString()); } catch (System.Text.Json.JsonException) { }
    string taskId = (string)apply?["TASK_ID"], taskNo = (string)apply?["TASK_NO"];
    if (string.IsNullOrEmpty(taskId) || taskId == Guid.Empty.ToString() || string.IsNullOrEmpty(taskNo))
        return Results.Json(new { type = 3, message = "没有申请数据" });
    return Results.Json(new { type = 1, message = "已受理:" + taskNo });
});

app.Run();
