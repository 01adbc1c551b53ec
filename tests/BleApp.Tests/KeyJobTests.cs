using Torvitec.BleApp.Core.ViewModels;
using Torvitec.BleApp.Core.ViewModels.TabOverview;

namespace BleApp.Tests;

[Collection("DependencyService")]
public class KeyJobTests
{
    private static async Task<CreateUserKeyViewModel> OpenUserKeyCreation(ApplianceDetailViewModel detail, string name)
    {
        await detail.TriggerAddNewUserKeyCommand.ExecuteAsync();
        var creation = await BleAppUnderTest.NextShown<CreateUserKeyViewModel>();
        creation.KeyNameEntry.Value = name;
        return creation;
    }

    [Fact]
    public async Task A_user_key_is_created_and_then_blocked()
    {
        var detail = await BleAppUnderTest.OpenApplianceDetail();
        var creation = await OpenUserKeyCreation(detail, "Neighbour");

        await creation.ShareLaterCommand.ExecuteAsync();
        await BleAppUnderTest.Until(() => detail.Keys.Any(k => k.Name == "Neighbour"), "the key page lists the new key");
        var key = detail.Keys.Single(k => k.Name == "Neighbour");
        Assert.True(key.CanBlockKey);

        await key.BlockKeyCommand.ExecuteAsync();

        await BleAppUnderTest.Until(() => detail.Keys.All(k => k.Name != "Neighbour"), "the blocked key is gone");
    }

    [Fact]
    public async Task Sharing_a_key_is_refused_without_key_contingent()
    {
        var detail = await BleAppUnderTest.OpenApplianceDetail();
        var creation = await OpenUserKeyCreation(detail, "Courier");
        var dialogs = new StringWriter();
        var console = Console.Out;
        Console.SetOut(dialogs);
        try
        {
            await creation.ShareNowCommand.ExecuteAsync();
        }
        finally
        {
            Console.SetOut(console);
        }

        Assert.Contains(Torvitec.BleApp.Core.Strings.KeycontingentInsufficient, dialogs.ToString());
        Assert.Null(creation.FailureMessage);
    }
}
