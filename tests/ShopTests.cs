/*
 * Checks the shop scene against accounts made in the demo panel. CreateInPanel loads the demo
 * scene to register a user, and OpenShop loads the shop scene and logs in with the password Create
 * sets. Coins come from a custom value saved in the panel, so tests switch scenes in that order.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ShopTests
{
    static string CreateInPanel()
    {
        Play.Load("demo");
        return PanelTests.Create("sam");
    }

    static void OpenShop(string username)
    {
        Play.Load("shop");
        Play.Type(username, "Username:");
        Play.Type("secret", "Password:");
        Play.Press("Login");
    }

    [Fact]
    public void LoginShowsTheItemsCoinsAndInventory()
    {
        string username = CreateInPanel();
        Play.Load("shop");
        Play.Press("Login");
        // An empty login is refused before the items, coins and inventory appear.
        Assert.True(Play.Shows("label", "Enter Username and Password"));
        OpenShop(username);
        Assert.True(Play.Shows("button", "Sword (Price: 50)"));
        Assert.True(Play.Shows("label", "You have 0 coins"));
        Assert.True(Play.Shows("label", "No items in your inventory"));
    }

    [Fact]
    public void BuyWithEnoughCoinsOnly()
    {
        string username = CreateInPanel();
        OpenShop(username);
        Play.Press("Potion (Price: 10)");
        Assert.True(Play.Shows("label", "You haven't enough coins to purchase this item"));

        Play.Load("demo");
        PanelTests.Login(username);
        Play.Press("Custom");
        // Saving Coins as 100 funds the shop: two potions at 10 and a shield at 30 leave 50.
        Play.Type("Coins", "Data Key:");
        Play.Type("100", "Data Value:");
        Play.Press("Save");

        OpenShop(username);
        Play.Press("Potion (Price: 10)");
        Play.Press("Potion (Price: 10)");
        Play.Press("Shield (Price: 30)");
        Assert.True(Play.Shows("label", "You purchased Shield"));
        // Reopening the shop shows the same state, so purchases outlive the scene.
        foreach (int run in new[] { 1, 2 })
        {
            Assert.True(Play.Shows("label", "You have 50 coins"));
            Assert.True(Play.Shows("label", "x2 Potion"));
            Assert.True(Play.Shows("label", "x1 Shield"));
            OpenShop(username);
        }

        // With the account deleted, a purchase fails and the screen stays unchanged over 8 more
        // frames.
        PanelTests.DeleteElsewhere(username);
        Play.Press("Potion (Price: 10)");
        string[] shown = Engine.lastControls.Select(c => c[1]).ToArray();
        Play.Frames(8);
        Assert.Equal(shown, Engine.lastControls.Select(c => c[1]));
        Assert.True(Play.Shows("label", "Failed to purchase Potion"));
    }
}
