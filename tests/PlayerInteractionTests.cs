/*
 * In Level1, checks moving items between the player's hold point and the table, whose itemsOnTable
 * list keeps the order items were placed in, and the interaction cooldown.
 */
using UnityEngine;
using Xunit;

public class PlayerInteractionTests : EngineTest
{
    public PlayerInteractionTests()
    {
        Load("Level1");
    }

    [Fact]
    public void TakingAnItemOffTheTableUnlistsItAndPlacingItListsItUpright()
    {
        InfoTable table = Find<InfoTable>("Table");
        FoodItemData milk = Find<FoodItemData>("susu1");
        FoodItemData rice = Find<FoodItemData>("nasi_putih1");
        Interact("susu1");
        Interact("Table");
        Interact("nasi_putih1");
        Interact("Table");
        Engine.Step();
        Assert.Equal(new[] { milk, rice }, table.itemsOnTable);

        // Picking an item up removes it from the list and makes it kinematic without gravity while
        // held; placing it back appends it after the milk and restores physics.
        Interact("nasi_putih1");
        Assert.Equal(new[] { milk }, table.itemsOnTable);
        Assert.Equal("HoldPoint", rice.transform.parent.name);
        Assert.True(rice.GetComponent<Rigidbody>().isKinematic);
        Assert.False(rice.GetComponent<Rigidbody>().useGravity);

        Interact("Table");
        Engine.Step();
        Assert.Null(rice.transform.parent);
        Assert.Equal(new[] { milk, rice }, table.itemsOnTable);
        Assert.False(rice.GetComponent<Rigidbody>().isKinematic);
        Assert.True(rice.GetComponent<Rigidbody>().useGravity);
        Assert.Equal(0f, milk.transform.eulerAngles.x, 2);
        Assert.NotEqual(0f, rice.transform.eulerAngles.x, 2);
    }

    [Fact]
    public void CooldownBlocksInteractionForItsGameSeconds()
    {
        // A 0.3 second cooldown ignores the first interaction; after 0.3 game seconds the same
        // press, still aimed at the banana, picks it up.
        Find<PlayerInteraction>("PlayerCamera").SetCooldown(0.3f);
        Interact("pisang1");
        Assert.Null(Engine.Find("pisang1").transform.parent);

        Engine.Run(0.3f);
        Host("press Interact");
        Assert.Equal("HoldPoint", Engine.Find("pisang1").transform.parent.name);
    }
}
