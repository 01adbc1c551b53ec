// Stands in for the first app's web backend: the state it holds (accounts, sessions, backups,
// shared keys, in-app messages) and the messages it would send by e-mail or SMS, in memory.
using System.Security.Cryptography;

namespace Backend;

public sealed class BackendStore
{
    public TimeSpan AccessTokenLifetime { get; init; }
    public TimeSpan ShareTokenLifetime { get; init; }
    public ILogger Logger { get; set; }

    public Dictionary<string, Account> Accounts { get; } = new(StringComparer.OrdinalIgnoreCase);
    public Dictionary<string, (Account Account, DateTimeOffset ValidUntil)> Sessions { get; } = new();
    public Dictionary<string, SharedKey> SharedKeys { get; } = new();
    /// <summary>In-app messages served to the apps; those of the InAppMessages file at start.</summary>
    public List<InAppMessage> InAppMessages { get; } = new();
    /// <summary>What the backend sent by e-mail or SMS (password resets, key passwords).</summary>
    public List<SentMessage> Outbox { get; } = new();

    /// <summary>One session an account: a login elsewhere ends the one before.</summary>
    public string Login(Account account)
    {
        Logout(account);
        var token = NewToken();
        Sessions[token] = (account, DateTimeOffset.UtcNow + AccessTokenLifetime);
        return token;
    }

    public void Logout(Account account)
    {
        foreach (var token in Sessions.Where(s => s.Value.Account == account).Select(s => s.Key).ToList())
            Sessions.Remove(token);
    }

    public Account AccountFor(string token) =>
        token != null && Sessions.TryGetValue(token, out var session) && session.ValidUntil > DateTimeOffset.UtcNow ? session.Account : null;

    public string Share(string payload, string sendType, string contact)
    {
        var token = NewToken();
        var key = SharedKeys[token] = new SharedKey { Payload = payload, ValidUntil = DateTimeOffset.UtcNow + ShareTokenLifetime, SendType = sendType, Contact = contact };
        if (sendType != null)
        {
            key.Password = RandomNumberGenerator.GetInt32(1_000_000).ToString("D6");
            SendKeyPassword(key);
        }
        return token;
    }

    /// <summary>
    /// The answer for a token whose key can't be handed out (404, 204, 423), else null and the key.
    /// </summary>
    public IResult KeyState(string token, out SharedKey key)
    {
        if (!SharedKeys.TryGetValue(token, out key)) return Results.NotFound();
        if (key.Retrieved) return Results.NoContent();
        if (key.ValidUntil <= DateTimeOffset.UtcNow) return Results.StatusCode(StatusCodes.Status423Locked);
        return null;
    }

    public IResult HandOut(SharedKey key)
    {
        key.Retrieved = true;
        return Results.Text(key.Payload, "application/json");
    }

    public void SendKeyPassword(SharedKey key) => Send(key.SendType, key.Contact, $"Password of the shared key: {key.Password}");

    public void Send(string channel, string to, string text)
    {
        Outbox.Add(new SentMessage(channel, to, text));
        Logger?.LogInformation("{Channel} to {To}: {Text}", channel, to, text);
    }

    private static string NewToken() => Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
}

public sealed class Account
{
    public string Email { get; set; }
    public string Password { get; set; }
    public string MobileNumber { get; set; }
    public Backup Backup { get; set; }
}

public sealed record Backup(string DeviceId, string DeviceName, long Timestamp, string Data);

public sealed class SharedKey
{
    public string Payload { get; set; }
    public string Password { get; set; }
    public string SendType { get; set; }
    public string Contact { get; set; }
    public DateTimeOffset ValidUntil { get; init; }
    public bool Retrieved { get; set; }
}

public sealed record SentMessage(string Channel, string To, string Text);

public sealed record InAppMessage(int Id, string App, string Type, string Title, string Content, string Language, int CampaignId,
    DateTime? BackendCreationTimestamp = null, DateTime? BackendUpdateTimestamp = null, DateTime? BackendDeletionTimestamp = null);
