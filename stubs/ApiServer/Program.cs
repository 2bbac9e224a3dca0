// Stand-in for the backend API that the app's clients call (LoginModuleApiClient, ApiClient, GuestModuleApiClient):
// accounts, bearer tokens, push devices, API version, stations (from stations.json beside the program), their PDF
// menus and guest check-ins, all kept in memory. Listens on 127.0.0.1 only; the port comes from --urls or
// ASPNETCORE_URLS (default 5080).
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

var builder = WebApplication.CreateBuilder(args);
var urls = builder.Configuration["urls"];
var port = string.IsNullOrEmpty(urls) ? 5080 : new Uri(urls.Split(';')[0].Replace("*", "localhost").Replace("+", "localhost")).Port;
builder.WebHost.UseUrls($"http://{IPAddress.Loopback}:{port}");
// A null naming policy keeps JSON property names exactly as declared (UserId, Message), unlike the
// ASP.NET Core default, which writes them in camelCase.
builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null);
var app = builder.Build();

var data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "stations.json")));
var stations = data["Stations"].AsArray().Select(s => s.AsObject()).ToList();
var accounts = data["Users"].AsArray().Select(u => new Account
{
    Login = (string)u["Email"], Email = (string)u["Email"], Password = (string)u["Password"],
    Firstname = (string)u["Firstname"], Lastname = (string)u["Lastname"], Phone = (string)u["Phone"], IsBetaTester = (bool?)u["IsBetaTester"] == true
}).ToList();
// Menus are not stored files here. Each station with a Menu array gets a PDF built once at startup
// from its string arrays, keyed by the station's RegistrationId.
var menus = stations.Where(s => s["Menu"] != null).ToDictionary(Sid, s => Pdf(s["Menu"].AsArray().Select(p => p.AsArray().Select(l => (string)l).ToArray())));
var tokens = new Dictionary<string, (Account Account, DateTime Expires)>();
var checkIns = new List<CheckIn>();
var gate = new object();

Account Auth(HttpRequest r)
{
    var h = r.Headers.Authorization.ToString();
    lock (gate)
        return h.StartsWith("Bearer ") && tokens.TryGetValue(h[7..], out var t) && t.Expires > DateTime.UtcNow ? t.Account : null;
}
Account ByLogin(string login) => accounts.FirstOrDefault(a => string.Equals(a.Login, login?.Trim(), StringComparison.OrdinalIgnoreCase));
IResult Denied() => Results.Json(new { Message = "Authorization has been denied for this request." }, statusCode: 401);
IResult Bad(string message, int status = 400) => Results.Json(new { Message = message }, statusCode: status);
IResult Done(string message) => Results.Ok(new { Message = message });
IResult OAuthError(string error, string description) => Results.Json(new Dictionary<string, string> { ["error"] = error, ["error_description"] = description }, statusCode: 400);
object UserInfo(Account a) => new { a.UserId, a.Email, a.Firstname, a.Lastname, a.Phone, HasRegistered = !a.IsAnonymous, a.IsAnonymous, IsPasswordChangeSupported = !a.IsAnonymous, a.IsBetaTester };

IResult Station(JsonObject s, HttpRequest r)
{
    if (s == null)
        return Bad("Station not found.", 404);
    var dto = s.DeepClone().AsObject();
    dto.Remove("Hash");
    dto.Remove("Tables");
    dto.Remove("Menu");
    dto["Url1"] = menus.ContainsKey(Sid(s)) ? $"{r.Scheme}://{r.Host}/api/Guest/Stations/{Sid(s)}/Menu.pdf" : null;
    return Results.Ok(dto);
}

IResult StoreCheckIn(JsonObject s, CheckIn c, Account a, bool byHash)
{
    if (a == null)
        return Denied();
    if (s == null)
        return Bad("Station not found.", 404);
    if (!(bool)s["IsActive"])
        return Bad($"{s["Name"]} is not active.");
    if (c.TableId != null && s["Tables"]?.AsArray().Any(t => (int)t == c.TableId) != true)
        return Bad($"Table {c.TableId} does not exist at {s["Name"]}.");
    if (c.NumberOfGuests < 1)
        return Bad("The number of guests must be at least 1.");
    var settings = s["Guest1StationSettings"];
    var missing = new[] { ("Firstname", "first name", c.Firstname), ("Lastname", "last name", c.Lastname), ("PostAddress", "address", c.PostAddress), ("PhoneNumber", "phone", c.Phone), ("Email", "e-mail", c.Email) }
        .Where(f => (bool?)settings?[$"Is{f.Item1}Required"] == true && string.IsNullOrWhiteSpace(f.Item3)).Select(f => f.Item2).ToList();
    if (missing.Count > 0)
        return Bad($"Please enter your {string.Join(", ", missing)}.");
    lock (gate)
    {
        c.CheckInId = checkIns.Count + 1;
        c.Identifier = Guid.NewGuid().ToString("N");
        c.StationId = Sid(s);
        c.UserId = a.UserId;
        c.CheckedInOn = DateTime.UtcNow;
        checkIns.Add(c);
    }
    return byHash ? Results.Ok(new { CheckInId = c.Identifier }) : Results.Ok(new { c.CheckInId });
}

IResult CheckOut(CheckIn c, Account a)
{
    if (a == null)
        return Denied();
    if (c == null)
        return Bad("Check-in not found.", 404);
    lock (gate)
    {
        if (c.CheckedOutOn != null)
            return Bad("This check-in has already been ended.");
        c.CheckedOutOn = DateTime.UtcNow;
    }
    return Done("Checked out.");
}

app.MapPost("/Token", async (HttpRequest r) =>
{
    if (!r.HasFormContentType)
        return OAuthError("invalid_request", "The request must be form encoded.");
    var f = await r.ReadFormAsync();
    if (f["grant_type"] != "password")
        return OAuthError("unsupported_grant_type", "Only grant_type=password is supported.");
    lock (gate)
    {
        var a = ByLogin(f["username"]);
        if (a == null || a.Password != f["password"])
            return OAuthError("invalid_grant", "The user name or password is incorrect.");
        var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(32));
        var issued = DateTime.UtcNow;
        tokens[token] = (a, issued.AddDays(14));
        return Results.Ok(new Dictionary<string, object>
        {
            ["access_token"] = token, ["token_type"] = "bearer", ["expires_in"] = (int)TimeSpan.FromDays(14).TotalSeconds,
            ["userName"] = a.Login, [".issued"] = issued, [".expires"] = issued.AddDays(14)
        });
    }
});

app.MapPost("/api/Account/Register", (RegisterRequest q) =>
{
    if (string.IsNullOrWhiteSpace(q.Email) || !q.Email.Contains('@'))
        return Bad("Please enter a valid e-mail address.");
    if (string.IsNullOrEmpty(q.Password) || q.Password.Length < 6)
        return Bad("The password must be at least 6 characters long.");
    if (q.Password != q.ConfirmPassword)
        return Bad("The password and confirmation password do not match.");
    lock (gate)
    {
        if (ByLogin(q.Email) != null)
            return Bad($"The e-mail address {q.Email.Trim()} is already taken.");
        // an anonymous user who registers keeps his account and stops being anonymous
        var a = accounts.FirstOrDefault(x => x.IsAnonymous && Guid.TryParse(q.AnonymousUserId, out var id) && x.UserId == id);
        if (a == null)
            accounts.Add(a = new Account());
        var name = (q.Name ?? "").Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        a.Login = a.Email = q.Email.Trim();
        a.Password = q.Password;
        a.IsAnonymous = false;
        a.Firstname = name.FirstOrDefault();
        a.Lastname = name.Skip(1).FirstOrDefault();
    }
    return Done("Registration successful.");
});

app.MapPost("/api/Account/RegisterAnonymous", (AnonymousRequest q) =>
{
    if (string.IsNullOrWhiteSpace(q.AppUserId))
        return Bad("The device id is missing.");
    lock (gate)
    {
        var a = accounts.FirstOrDefault(x => x.IsAnonymous && x.Login == q.AppUserId);
        if (a == null)
            accounts.Add(a = new Account { Login = q.AppUserId, Password = q.AppUserId, IsAnonymous = true });
        return Results.Ok(new { UserId = a.UserId.ToString() });
    }
});

app.MapGet("/api/Account/UserInfo", (HttpRequest r) => Auth(r) is { } a ? Results.Ok(UserInfo(a)) : Denied());

app.MapPut("/api/Account/UserInfo", (HttpRequest r, UserInfoRequest q) =>
{
    if (Auth(r) is not { } a)
        return Denied();
    lock (gate)
    {
        a.Firstname = q.Firstname;
        a.Lastname = q.Lastname;
        a.Phone = q.Phone;
        return Results.Ok(UserInfo(a));
    }
});

app.MapPost("/api/Account/ChangePassword", (HttpRequest r, ChangePasswordRequest q) =>
{
    if (Auth(r) is not { } a)
        return Denied();
    lock (gate)
    {
        if (a.IsAnonymous)
            return Bad("An anonymous user has no password to change.");
        if (a.Password != q.OldPassword)
            return Bad("The current password is incorrect.");
        if (string.IsNullOrEmpty(q.NewPassword) || q.NewPassword.Length < 6)
            return Bad("The password must be at least 6 characters long.");
        if (q.NewPassword != q.ConfirmPassword)
            return Bad("The new password and confirmation password do not match.");
        a.Password = q.NewPassword;
    }
    return Done("Password changed.");
});

app.MapPost("/api/Account/ForgotPassword", (ForgotPasswordRequest q) =>
{
    lock (gate)
        if (ByLogin(q.Email) is not { IsAnonymous: false })
            return Bad($"No account is registered for the e-mail address {q.Email}.");
    // No e-mail is sent in this stub: the request is only written to the log, though the reply
    // says a message went out.
    app.Logger.LogInformation("Password reset mail for {Email} (vendor {Vendor})", q.Email.Trim(), q.VendorApiKey);
    return Done($"An e-mail with instructions to reset your password has been sent to {q.Email.Trim()}.");
});

app.MapPost("/api/Account/Logout", (HttpRequest r) =>
{
    if (Auth(r) == null)
        return Denied();
    lock (gate)
        tokens.Remove(r.Headers.Authorization.ToString()[7..]);
    return Done("Logged out.");
});

app.MapPost("/api/App/RegisterPushDevice", (HttpRequest r, PushDevice q) =>
{
    if (Auth(r) is not { } a)
        return Denied();
    if (string.IsNullOrWhiteSpace(q.DeviceId))
        return Bad("The device id is missing.");
    lock (gate)
    {
        // a push token belongs to one device, and so to the user who signed in last
        foreach (var x in accounts)
            x.PushDevices.RemoveWhere(d => d.DeviceId == q.DeviceId);
        a.PushDevices.Add(q);
    }
    return Done("Push device registered.");
});

app.MapGet("/api/App/PushDevices", (HttpRequest r) =>
{
    if (Auth(r) is not { } a)
        return Denied();
    lock (gate)
        return Results.Ok(a.PushDevices.ToList());
});

app.MapGet("/api/System/Version", (HttpRequest r) =>
{
    var v = typeof(Account).Assembly.GetName().Version;
    return Results.Ok(new { Major = v.Major, Minor = v.Minor, Hotfix = v.Build, Build = v.Revision, Host = r.Host.ToString(), Version = v.ToString() });
});

app.MapGet("/api/Guest/Stations/{stationId:guid}", (Guid stationId, HttpRequest r) => Station(stations.FirstOrDefault(s => Sid(s) == stationId), r));

app.MapGet("/api/Guest/Stations/{stationId:guid}/Menu.pdf", (Guid stationId) =>
    menus.TryGetValue(stationId, out var pdf) ? Results.File(pdf, "application/pdf") : Bad("This station has no menu.", 404));

app.MapPost("/api/Guest/v2/Station/DecodeHash", (StationInfoRequest q, HttpRequest r) =>
    string.IsNullOrWhiteSpace(q.Identifier)
        ? Bad("The QR code carries no station identifier.")
        : Station(stations.FirstOrDefault(s => (string)s["Hash"] == q.Identifier), r));

app.MapPost("/api/Guest/v2/Station/{stationId:guid}/CheckIn", (Guid stationId, CheckIn q, HttpRequest r) =>
    StoreCheckIn(stations.FirstOrDefault(s => Sid(s) == stationId), q, Auth(r), false));

app.MapPost("/api/Guest/v2/Station/CheckIn", (CheckIn q, HttpRequest r) =>
    StoreCheckIn(string.IsNullOrEmpty(q.QrCodeIdentifier) ? null : stations.FirstOrDefault(s => (string)s["Hash"] == q.QrCodeIdentifier), q, Auth(r), true));

app.MapPost("/api/Guest/v2/Station/{stationId:guid}/CheckIn/{checkInId:long}/CheckOut", (Guid stationId, long checkInId, HttpRequest r) =>
    CheckOut(checkIns.FirstOrDefault(c => c.CheckInId == checkInId && c.StationId == stationId), Auth(r)));

app.MapPost("/api/Guest/v2/Station/CheckOut", (CheckOutRequest q, HttpRequest r) =>
    CheckOut(checkIns.FirstOrDefault(c => c.Identifier == q.CheckInId), Auth(r)));

app.MapFallback(() => Bad("Unknown address.", 404));

app.Run();

static Guid Sid(JsonObject s) => Guid.Parse((string)s["RegistrationId"]);

// A small PDF with one page per string array: the first string is the page's title, the others its lines.
static byte[] Pdf(IEnumerable<string[]> pages)
{
    static string Esc(string t) => t.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)");
    var objects = new List<string> { "<</Type/Catalog/Pages 2 0 R>>", null, "<</Type/Font/Subtype/Type1/BaseFont/Helvetica/Encoding/WinAnsiEncoding>>" };
    var kids = new List<string>();
    foreach (var lines in pages)
    {
        var text = $"BT /F1 18 Tf 50 780 Td ({Esc(lines[0])}) Tj /F1 12 Tf" + string.Concat(lines.Skip(1).Select(l => $" 0 -22 Td ({Esc(l)}) Tj")) + " ET";
        objects.Add($"<</Type/Page/Parent 2 0 R/MediaBox[0 0 595 842]/Resources<</Font<</F1 3 0 R>>>>/Contents {objects.Count + 2} 0 R>>");
        kids.Add($"{objects.Count} 0 R");
        objects.Add($"<</Length {text.Length}>>\nstream\n{text}\nendstream");
    }
    objects[1] = $"<</Type/Pages/Kids[{string.Join(" ", kids)}]/Count {kids.Count}>>";
    var pdf = new StringBuilder("%PDF-1.4\n");
    var offsets = new List<int>();
    for (var i = 0; i < objects.Count; i++)
    {
        offsets.Add(pdf.Length);
        pdf.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
    }
    var xref = pdf.Length;
    pdf.Append($"xref\n0 {objects.Count + 1}\n0000000000 65535 f \n");
    offsets.ForEach(o => pdf.Append($"{o:D10} 00000 n \n"));
    pdf.Append($"trailer\n<</Size {objects.Count + 1}/Root 1 0 R>>\nstartxref\n{xref}\n%%EOF\n");
    return Encoding.Latin1.GetBytes(pdf.ToString());
}

class Account
{
    public Guid UserId = Guid.NewGuid();
    public string Login, Email, Password, Firstname, Lastname, Phone;
    public bool IsAnonymous, IsBetaTester;
    public HashSet<PushDevice> PushDevices = new();
}

class CheckIn
{
    public long CheckInId { get; set; }
    public string Identifier { get; set; }
    public Guid StationId { get; set; }
    public Guid UserId { get; set; }
    public string QrCodeIdentifier { get; set; }
    public int? TableId { get; set; }
    public int NumberOfGuests { get; set; }
    public string Firstname { get; set; }
    public string Lastname { get; set; }
    public string PostAddress { get; set; }
    public string Email { get; set; }
    public string Phone { get; set; }
    public string Notes { get; set; }
    public DateTime CheckedInOn { get; set; }
    public DateTime? CheckedOutOn { get; set; }
}

record PushDevice(string DeviceId, int DeviceType, int AppType);
record RegisterRequest(string Name, string Email, string Password, string ConfirmPassword, Guid VendorApiKey, string AnonymousUserId);
record AnonymousRequest(Guid VendorApiKey, string AppUserId);
record UserInfoRequest(string Firstname, string Lastname, string Phone);
record ChangePasswordRequest(string OldPassword, string NewPassword, string ConfirmPassword);
record ForgotPasswordRequest(string Email, Guid VendorApiKey);
record StationInfoRequest(string Identifier);
record CheckOutRequest(string CheckInId);
