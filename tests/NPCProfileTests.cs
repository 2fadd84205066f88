/*
 * Builds a scene holding one NPCController whose profile JSON is set in the build step, before the
 * scene loads, and checks which fields the JSON replaces.
 */
using UnityEngine;
using Xunit;

public class NPCProfileTests : EngineTest
{
    private static NPCController Child(string json)
    {
        NPCController npc = null;
        BuildScene(() =>
        {
            npc = new GameObject("Anak").AddComponent<NPCController>();
            npc.rawProfileJson = json;
        });
        return npc;
    }

    [Fact]
    public void ProfileJsonFillsTheFieldsItHoldsAndKeepsTheOthers()
    {
        NPCController npc = Child("{\"npcName\":\"Sari\",\"age\":9,\"initialGreeting\":\"Halo kak!\"}");

        Assert.Equal("Sari", npc.npcName);
        Assert.Equal(9, npc.age);
        Assert.Equal("Halo kak!", npc.initialGreeting);
        Assert.Equal("Alergi kacang tanah.", npc.allergies);
    }

    [Fact]
    public void MalformedProfileJsonIsLoggedAndDefaultsStay()
    {
        // The JSON is cut off, so even its npcName is not applied: the defaults Budi and 25 stay.
        NPCController npc = Child("{\"npcName\": \"Sari\", ");

        Assert.True(Logged("[NPCController] Gagal mem-parse JSON profil"));
        Assert.Equal("Budi", npc.npcName);
        Assert.Equal(25, npc.age);
    }
}
