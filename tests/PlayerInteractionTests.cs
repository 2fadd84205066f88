using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

public class PlayerInteractionTests : EngineTest
{
    private PlayerInteraction hand;
    private InfoTable table;
    private FoodItemData apple;

    public PlayerInteractionTests()
    {
        BuildScene(() =>
        {
            GameObject cam = new GameObject("PlayerCamera");
            cam.transform.position = new Vector3(0f, 1f, 0f);
            hand = cam.AddComponent<PlayerInteraction>();
            hand.interactAction = InputActionReference.Create(new InputAction("Interact"));
            hand.holdPoint = new GameObject("HoldPoint").transform;
            hand.holdPoint.SetParent(cam.transform);
            hand.holdPoint.localPosition = new Vector3(0.5f, -0.5f, 0.5f);

            GameObject tableObj = new GameObject("Table");
            tableObj.transform.position = new Vector3(0f, 0f, 2f);
            tableObj.AddComponent<BoxCollider>().size = new Vector3(2f, 1f, 1f);
            BoxCollider zone = tableObj.AddComponent<BoxCollider>();
            zone.isTrigger = true;
            zone.center = new Vector3(0f, 0.75f, 0f);
            zone.size = new Vector3(2f, 0.5f, 1f);
            table = tableObj.AddComponent<InfoTable>();

            GameObject food = new GameObject("Apel");
            food.tag = "Pickup";
            food.transform.position = new Vector3(0f, 1f, 2f);
            food.transform.rotation = Quaternion.Euler(30f, 45f, 10f);
            food.AddComponent<BoxCollider>().size = new Vector3(0.3f, 0.3f, 0.3f);
            food.AddComponent<Rigidbody>();
            apple = food.AddComponent<FoodItemData>();
            apple.jsonInput = "{\"id\":\"apel\",\"nama\":\"Apel\",\"kategori\":\"Buah\"}";
        });
        Engine.Step();
    }

    private static void Interact()
    {
        Engine.Press("Interact");
        Engine.Step();
    }

    [Fact]
    public void TakingAnItemRemovesItFromTheTableAndPlacingItListsItAgainUpright()
    {
        Assert.Contains(apple, table.itemsOnTable);

        Interact();
        Assert.DoesNotContain(apple, table.itemsOnTable);
        Assert.Equal(hand.holdPoint, apple.transform.parent);
        Assert.True(apple.GetComponent<Rigidbody>().isKinematic);

        apple.keepUpright = true;
        hand.transform.rotation = Quaternion.Euler(14f, 0f, 0f);
        Interact();
        Engine.Step();

        Assert.Null(apple.transform.parent);
        Assert.Contains(apple, table.itemsOnTable);
        Rigidbody rb = apple.GetComponent<Rigidbody>();
        Assert.False(rb.isKinematic);
        Assert.True(rb.useGravity);
        Vector3 euler = apple.transform.eulerAngles;
        Assert.Equal(0f, euler.x, 2);
        Assert.Equal(0f, euler.z, 2);
    }

    [Fact]
    public void CooldownBlocksInteractionForItsGameSeconds()
    {
        hand.SetCooldown(0.3f);
        Interact();
        Assert.Null(apple.transform.parent);

        Engine.Run(0.3f);
        Interact();
        Assert.Equal(hand.holdPoint, apple.transform.parent);
    }
}
