// Stands in for the first app's web backend (account, key sharing, backup, receipt verification,
// in-app messages): only the routes the app's Refit clients call, everything held in memory.
// Start: dotnet run --project stubs/Backend [-- --urls http://127.0.0.1:5080]
using System.Net;
using System.Text.Json;
using Microsoft.AspNetCore.Mvc;

namespace Backend;

public static class Program
{
    public const string DefaultUrl = "http://127.0.0.1:5080";

    public static void Main(string[] args) => Build(args).Run();

    /// <summary>
    /// Settings (command line, environment or appsettings): urls, AccessTokenLifetime, ShareTokenLifetime,
    /// InAppMessages (a JSON file: an array of the in-app messages to serve).
    /// </summary>
    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ApplicationName = typeof(Program).Assembly.GetName().Name });
        if (string.IsNullOrEmpty(builder.Configuration["urls"]))
            builder.WebHost.UseUrls(DefaultUrl);
        builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
        var store = new BackendStore
        {
            AccessTokenLifetime = builder.Configuration.GetValue("AccessTokenLifetime", TimeSpan.FromHours(1)),
            ShareTokenLifetime = builder.Configuration.GetValue("ShareTokenLifetime", TimeSpan.FromDays(2)),
        };
        var messages = builder.Configuration["InAppMessages"];
        if (!string.IsNullOrEmpty(messages))
            store.InAppMessages.AddRange(JsonSerializer.Deserialize<List<InAppMessage>>(File.ReadAllText(messages), JsonSerializerOptions.Web));
        builder.Services.AddSingleton(store);
        var app = builder.Build();
        store.Logger = app.Logger;
        MapAuthentication(app, store);
        MapKeyExchange(app, store);
        MapBackup(app, store);
        app.MapPost("/verifyReceipt/{platform}", (string platform) => Results.Json(new { status = "invalid", purchase_id = (string)null }));
        app.MapGet("/api/notifications/{appName}/{languageId}", (string appName, string languageId) =>
        {
            lock (store) return Results.Json(store.InAppMessages.Where(m => m.App == appName && string.Equals(m.Language, languageId, StringComparison.OrdinalIgnoreCase)).ToList());
        });
        return app;
    }

    private static void MapAuthentication(WebApplication app, BackendStore store)
    {
        app.MapPost("/register", (AuthBody b) =>
        {
            lock (store)
            {
                if (string.IsNullOrEmpty(b.Email) || string.IsNullOrEmpty(b.Password))
                    return Error(HttpStatusCode.BadRequest, Code.MandatoryCredentialsAreMissing);
                if (store.Accounts.ContainsKey(b.Email))
                    return Error(HttpStatusCode.Conflict, Code.UserExists);
                var account = store.Accounts[b.Email] = new Account { Email = b.Email, Password = b.Password, MobileNumber = b.MobileNumber };
                return Success(Code.RegistrationSucceeded, ("data", store.Login(account)), ("ttl", (int)store.AccessTokenLifetime.TotalSeconds), ("mobilenumber", account.MobileNumber));
            }
        });
        app.MapPost("/login", (AuthBody b) =>
        {
            lock (store)
            {
                if (!store.Accounts.TryGetValue(b.Email ?? "", out var account))
                    return Error(HttpStatusCode.NotFound, Code.NoUserFoundForLogin);
                if (account.Password != b.Password)
                    return Error(HttpStatusCode.Unauthorized, Code.UsernameOrPasswordWrong);
                return Success(Code.LoginSucceeded, ("data", store.Login(account)), ("ttl", (int)store.AccessTokenLifetime.TotalSeconds), ("mobilenumber", account.MobileNumber));
            }
        });
        app.MapPost("/logout", (AuthBody b) =>
        {
            lock (store)
                return store.Sessions.Remove(b.Token ?? "") ? Success(Code.RequestSucceeded) : Error(HttpStatusCode.Unauthorized, Code.AccesstokenInvalid);
        });
        app.MapPost("/deleteAccount", (AuthBody b) =>
        {
            lock (store)
            {
                var account = store.AccountFor(b.Token);
                if (account == null || !string.Equals(account.Email, b.Email, StringComparison.OrdinalIgnoreCase))
                    return Error(HttpStatusCode.Unauthorized, Code.AccesstokenInvalid);
                store.Accounts.Remove(account.Email);
                store.Logout(account);
                return Success(Code.RequestSucceeded);
            }
        });
        app.MapPost("/requestPasswordReset", (ResetBody b) =>
        {
            lock (store)
            {
                if (!store.Accounts.TryGetValue(b.Email ?? "", out var account))
                    return Error(HttpStatusCode.NotFound, Code.NoUserFoundForReset);
                if (b.MobileNumber && string.IsNullOrEmpty(account.MobileNumber))
                    return Error(HttpStatusCode.BadRequest, Code.NoMobileNumber);
                store.Send(b.MobileNumber ? "SMS" : "E-MAIL", b.MobileNumber ? account.MobileNumber : account.Email, $"Password reset requested for {account.Email}");
                return Success(Code.ResetPasswordSucceeded);
            }
        });
        app.MapPost("/changePassword", (AuthBody b) =>
        {
            lock (store)
            {
                if (!store.Accounts.TryGetValue(b.Email ?? "", out var account))
                    return Error(HttpStatusCode.NotFound, Code.NoUserWithGivenMail);
                if (account.Password != b.OldPassword)
                    return Error(HttpStatusCode.Unauthorized, Code.OldPasswordWrong);
                account.Password = b.NewPassword;
                return Success(Code.ChangePasswordSucceeded, ("token", store.Login(account)));
            }
        });
        // Asked before a password reset (its only caller): an unknown address gets the reset's code.
        app.MapPost("/showMobileNumber", (AuthBody b) =>
        {
            lock (store)
            {
                if (!store.Accounts.TryGetValue(b.Email ?? "", out var account))
                    return Error(HttpStatusCode.NotFound, Code.NoUserFoundForReset);
                if (string.IsNullOrEmpty(account.MobileNumber))
                    return Error(HttpStatusCode.NotFound, Code.NoMobileNumber);
                return Success(Code.RequestSucceeded, ("mobilenumber", account.MobileNumber));
            }
        });
        app.MapPost("/changeMobileNumber", (AuthBody b) =>
        {
            lock (store)
            {
                if (!store.Accounts.TryGetValue(b.Email ?? "", out var account) || account.Password != b.Password)
                    return Error(HttpStatusCode.Unauthorized, Code.UsernameOrPasswordWrong);
                account.MobileNumber = b.MobileNumber;
                return Success(Code.RequestSucceeded);
            }
        });
        app.MapPost("/changeEmail", (AuthBody b) =>
        {
            lock (store)
            {
                if (!store.Accounts.TryGetValue(b.Email ?? "", out var account) || account.Password != b.Password)
                    return Error(HttpStatusCode.Unauthorized, Code.UsernameOrPasswordWrong);
                if (string.IsNullOrEmpty(b.NewEmail))
                    return Error(HttpStatusCode.BadRequest, Code.MandatoryCredentialsAreMissing);
                if (store.Accounts.ContainsKey(b.NewEmail) && !string.Equals(b.NewEmail, account.Email, StringComparison.OrdinalIgnoreCase))
                    return Error(HttpStatusCode.Conflict, Code.EmailAlreadyInUse);
                store.Accounts.Remove(account.Email);
                account.Email = b.NewEmail;
                store.Accounts[account.Email] = account;
                return Success(Code.ChangeEmailSuccess, ("data", store.Login(account)));
            }
        });
    }

    /// <summary>
    /// A shared key is handed out once (200, or 201 naming where its password went when a second
    /// factor secures it); afterwards 204, 423 once its time ran out unretrieved, 404 when deleted or unknown.
    /// </summary>
    private static void MapKeyExchange(WebApplication app, BackendStore store)
    {
        app.MapPost("/keyexchange", ([FromBody] JsonElement payload) =>
        {
            lock (store) return Success(store.Share(payload.GetRawText(), null, null));
        });
        app.MapPost("/keyexchange/2fa/{sendType}", (string sendType, [FromQuery] string contact, [FromBody] JsonElement payload) =>
        {
            lock (store) return Success(store.Share(payload.GetRawText(), sendType, contact));
        });
        app.MapGet("/keyexchange/{token}", (string token) =>
        {
            lock (store)
            {
                var state = store.KeyState(token, out var key);
                if (state != null) return state;
                if (key.Password != null) return Results.Json(new { sendType = key.SendType, contact = key.Contact }, statusCode: StatusCodes.Status201Created);
                return store.HandOut(key);
            }
        });
        app.MapGet("/keyexchange/{token}/secured", (string token, [FromHeader(Name = "X-Key-Password")] string password) =>
        {
            lock (store)
            {
                var state = store.KeyState(token, out var key);
                if (state != null) return state;
                if (key.Password != null && key.Password != password) return Results.StatusCode(StatusCodes.Status403Forbidden);
                return store.HandOut(key);
            }
        });
        app.MapPost("/keyexchange/{token}/resend", (string token) =>
        {
            lock (store)
            {
                var state = store.KeyState(token, out var key);
                if (state != null) return state;
                if (key.Password == null) return Results.StatusCode(StatusCodes.Status409Conflict);
                store.SendKeyPassword(key);
                return Results.Json(new { sendType = key.SendType, contact = key.Contact }, statusCode: StatusCodes.Status201Created);
            }
        });
        // The receiver frees the key after importing it: the token stays known as retrieved (204).
        app.MapDelete("/keyexchange/{token}", (string token) =>
        {
            lock (store)
            {
                if (!store.SharedKeys.TryGetValue(token, out var key)) return Results.NotFound();
                key.Payload = null;
                key.Retrieved = true;
                return Results.Ok();
            }
        });
        // The sharer withdraws the token: it is gone (404).
        app.MapDelete("/keyexchange/{token}/force", (string token) =>
        {
            lock (store) return store.SharedKeys.Remove(token) ? Results.Ok() : Results.NotFound();
        });
    }

    private static void MapBackup(WebApplication app, BackendStore store)
    {
        app.MapPost("/backup/save", (BackupBody b) =>
        {
            lock (store)
            {
                var account = store.AccountFor(b.Accesstoken);
                if (account == null) return Error(HttpStatusCode.Unauthorized, Code.AccesstokenInvalid);
                if (account.Backup != null) return Error(HttpStatusCode.Conflict, Code.DeviceMismatch);
                account.Backup = new Backup(b.DeviceId, b.DeviceName, DateTimeOffset.UtcNow.ToUnixTimeSeconds(), b.Data);
                return BackupResult(account.Backup, false);
            }
        });
        app.MapPost("/backup/update", (BackupBody b) =>
        {
            lock (store)
            {
                var account = store.AccountFor(b.Accesstoken);
                if (account == null) return Error(HttpStatusCode.Unauthorized, Code.AccesstokenInvalid);
                if (account.Backup == null) return Error(HttpStatusCode.NotFound, Code.NoBackupForUser);
                if (account.Backup.DeviceId != b.OldDeviceId) return Error(HttpStatusCode.Conflict, Code.OldDeviceIdMismatch);
                account.Backup = new Backup(b.DeviceId, b.DeviceName, DateTimeOffset.UtcNow.ToUnixTimeSeconds(), b.Data);
                return BackupResult(account.Backup, false);
            }
        });
        app.MapPost("/backup/load", (BackupBody b) => LoadBackup(store, b.Accesstoken, true));
        app.MapGet("/backup/check", ([FromHeader(Name = "X-Access-Token")] string token) => LoadBackup(store, token, false));
    }

    private static IResult LoadBackup(BackendStore store, string token, bool withData)
    {
        lock (store)
        {
            var account = store.AccountFor(token);
            if (account == null) return Error(HttpStatusCode.Unauthorized, Code.AccesstokenInvalid);
            return account.Backup == null ? Error(HttpStatusCode.NotFound, Code.NoBackupForUser) : BackupResult(account.Backup, withData);
        }
    }

    private static IResult BackupResult(Backup backup, bool withData) =>
        Results.Json(new { deviceId = backup.DeviceId, deviceName = backup.DeviceName, timestamp = backup.Timestamp, data = withData ? backup.Data : null });

    private static IResult Success(string shareToken) => Results.Json(new { success = new { token = shareToken } });

    private static IResult Success(Code code, params (string Key, object Value)[] fields)
    {
        var success = new Dictionary<string, object> { ["code"] = (int)code, ["message"] = code.ToString() };
        foreach (var (key, value) in fields)
            success[key] = value;
        return Results.Json(new { success });
    }

    private static IResult Error(HttpStatusCode status, Code code) =>
        Results.Json(new { error = new { code = (int)code, message = code.ToString() } }, statusCode: (int)status);

    /// <summary>
    /// The codes the app reads (its ApiResponseCode).
    /// </summary>
    private enum Code
    {
        RegistrationSucceeded = 21, LoginSucceeded = 22, ChangePasswordSucceeded = 23, ResetPasswordSucceeded = 24, ChangeEmailSuccess = 30,
        MandatoryCredentialsAreMissing = 51, UserExists = 52, UsernameOrPasswordWrong = 53, NoUserFoundForLogin = 54, OldPasswordWrong = 55,
        NoUserFoundForReset = 56, NoMobileNumber = 57, DeviceMismatch = 61, AccesstokenInvalid = 63, NoBackupForUser = 64, OldDeviceIdMismatch = 65,
        EmailAlreadyInUse = 70, RequestSucceeded = 200, NoUserWithGivenMail = 404,
    }

    private sealed record AuthBody(string Email, string Password, string MobileNumber, string Token, string OldPassword, string NewPassword, string NewEmail);

    private sealed record ResetBody(string Email, bool MobileNumber);

    private sealed record BackupBody(string Accesstoken, string DeviceId, string DeviceName, string Data, string OldDeviceId);
}
