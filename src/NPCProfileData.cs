/// <summary>
/// Struktur data profil anak sekolah (NPC) dalam bentuk JSON.
/// Dibaca oleh NPCController.LoadProfileFromJson lewat JsonUtility.FromJson.
/// </summary>
[System.Serializable]
public class NPCProfileData
{
    public string npcName;
    public int age;
    public string npcIdentity;
    public string initialGreeting;
    public string allergies;
    public string foodPreferences;
}
