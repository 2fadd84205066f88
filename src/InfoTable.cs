/*
 * Tracks the FoodItemData components inside a trigger collider and shows them, with summed
 * nutrition totals, on whichever of a screen-space and a world-space TextMeshPro label is
 * assigned. Enter and exit events check the collider's object and its children, so a tray carrying
 * several foods adds or removes them all at once. Every change rebuilds the whole text through
 * UpdateTableDisplay. GetMenuSummaryForAI turns the same list into one sentence for a prompt.
 * ClearAndDestroyAllItems and RemoveItemsManually change the list without waiting for trigger
 * events.
 */
using UnityEngine;
using TMPro;
using System.Collections.Generic;

public class InfoTable : MonoBehaviour
{
    [Header("UI Reference")]
    [Tooltip("Untuk UI Canvas biasa (Screen Space)")]
    public TextMeshProUGUI displayLabel;
    
    [Tooltip("Untuk Objek Teks 3D langsung di game world (World Space Text)")]
    public TextMeshPro displayLabel3D;

    [Header("Default Settings")]
    public string idleMessage = "Silakan letakkan barang di area sensor...";

    /// <summary>
    /// Each component appears at most once, because the code adds an entry only when it is absent.
    /// </summary>
    [Header("Data Terdeteksi")]
    public List<FoodItemData> itemsOnTable = new List<FoodItemData>();

    // Dipanggil otomatis saat apa pun memasuki zona trigger meja
    void OnTriggerEnter(Collider other)
    {
        // changed prevents a rebuild when the collider brings no new food, for example a second
        // collider of an item already listed.
        bool changed = false;

        // Cek objek itu sendiri
        FoodItemData food = other.GetComponent<FoodItemData>();
        if (food != null && !itemsOnTable.Contains(food))
        {
            itemsOnTable.Add(food);
            changed = true;
        }

        // Cek objek anak-anaknya jika ada
        var allFoodInChildren = other.GetComponentsInChildren<FoodItemData>();
        foreach (var f in allFoodInChildren)
        {
            if (f != null && !itemsOnTable.Contains(f))
            {
                itemsOnTable.Add(f);
                changed = true;
            }
        }

        if (changed)
        {
            UpdateTableDisplay();
        }
    }

    // Dipanggil otomatis saat apa pun keluar dari zona trigger meja
    void OnTriggerExit(Collider other)
    {
        // An item leaves the list as soon as any collider carrying it exits, even if another of
        // its colliders is still inside the zone.
        bool changed = false;

        // Cek objek itu sendiri
        FoodItemData food = other.GetComponent<FoodItemData>();
        if (food != null && itemsOnTable.Contains(food))
        {
            itemsOnTable.Remove(food);
            changed = true;
        }

        // Cek objek anak-anaknya jika ada
        var allFoodInChildren = other.GetComponentsInChildren<FoodItemData>();
        foreach (var f in allFoodInChildren)
        {
            if (f != null && itemsOnTable.Contains(f))
            {
                itemsOnTable.Remove(f);
                changed = true;
            }
        }

        if (changed)
        {
            UpdateTableDisplay();
        }
    }

    /// <summary>
    /// Shows idleMessage at start. The list is not drawn until a trigger or manual change calls
    /// UpdateTableDisplay.
    /// </summary>
    void Start()
    {
        if (displayLabel != null)
            displayLabel.text = idleMessage;
        if (displayLabel3D != null)
            displayLabel3D.text = idleMessage;
    }

    void UpdateTableDisplay()
    {
        // An empty list shows idleMessage instead of a table with zero totals.
        if (itemsOnTable.Count == 0)
        {
            if (displayLabel != null)
                displayLabel.text = idleMessage;
            if (displayLabel3D != null)
                displayLabel3D.text = idleMessage;
            return;
        }

        string tableText = "<b>DAFTAR MENU DI MEJA:</b>\n";
        tableText += "--------------------------------\n";

        float totalKalori = 0f;
        float totalProtein = 0f;
        float totalKarbohidrat = 0f;
        float totalLemak = 0f;
        float totalGula = 0f;
        float totalSerat = 0f;
        float totalGaram = 0f;

        foreach (var item in itemsOnTable)
        {
            // An item without nutrisi or kalori is listed as 0 kcal. Each nutrient is summed on
            // its own, so a missing one skips only that total. Example: items of 200 and 150 kcal
            // give a Kalori total of 350.
            string calories = (item.nutrisi != null && item.nutrisi.kalori != null) ? item.nutrisi.kalori.nilai + " kcal" : "0 kcal";
            tableText += $"- {item.nama} ({calories})\n";

            if (item.nutrisi != null)
            {
                if (item.nutrisi.kalori != null) totalKalori += item.nutrisi.kalori.nilai;
                if (item.nutrisi.protein != null) totalProtein += item.nutrisi.protein.nilai;
                if (item.nutrisi.karbohidrat != null) totalKarbohidrat += item.nutrisi.karbohidrat.nilai;
                if (item.nutrisi.lemak != null) totalLemak += item.nutrisi.lemak.nilai;
                if (item.nutrisi.gula != null) totalGula += item.nutrisi.gula.nilai;
                if (item.nutrisi.serat != null) totalSerat += item.nutrisi.serat.nilai;
                if (item.nutrisi.garam != null) totalGaram += item.nutrisi.garam.nilai;
            }
        }

        tableText += "--------------------------------\n";
        tableText += "<b>TOTAL KANDUNGAN NUTRISI:</b>\n";
        // Totals use default float formatting and fixed units, not each nutrient's own satuan.
        tableText += $"- Kalori: {totalKalori} kcal\n";
        tableText += $"- Protein: {totalProtein} g\n";
        tableText += $"- Karbohidrat: {totalKarbohidrat} g\n";
        tableText += $"- Lemak: {totalLemak} g\n";
        tableText += $"- Gula: {totalGula} g\n";
        tableText += $"- Serat: {totalSerat} g\n";
        tableText += $"- Garam: {totalGaram} g";

        if (displayLabel != null)
            displayLabel.text = tableText;
        if (displayLabel3D != null)
            displayLabel3D.text = tableText;
    }

    public string GetMenuSummaryForAI()
    {
        if (itemsOnTable.Count == 0)
            return "Meja kosong, tidak ada makanan.";

        string summary = "Daftar makanan yang ada di atas meja saat ini adalah: ";
        foreach (var item in itemsOnTable)
        {
            // Unlike the table, calories here use the item's own satuan, and every entry is
            // followed by a comma and a space.
            string kalori = (item.nutrisi != null && item.nutrisi.kalori != null) ? $"{item.nutrisi.kalori.nilai} {item.nutrisi.kalori.satuan}" : "0 kcal";
            summary += $"{item.nama} (Kategori: {item.kategori}, Kalori: {kalori}), ";
        }
        return summary;
    }

    public void ClearAndDestroyAllItems()
    {
        // The loop runs over a copy, so later changes to itemsOnTable cannot affect it. Destroy
        // takes effect later in the frame, while the display refreshes right away from the cleared
        // list.
        List<FoodItemData> itemsCopy = new List<FoodItemData>(itemsOnTable);
        itemsOnTable.Clear();

        foreach (var food in itemsCopy)
        {
            if (food != null)
            {
                Destroy(food.gameObject);
            }
        }
        UpdateTableDisplay();
    }

    /// <summary>
    /// Applies the same removal as OnTriggerExit for callers that take an object off the table
    /// directly; a null object is ignored.
    /// </summary>
    public void RemoveItemsManually(GameObject obj)
    {
        if (obj == null) return;

        bool changed = false;

        // Cek itself
        FoodItemData food = obj.GetComponent<FoodItemData>();
        if (food != null && itemsOnTable.Contains(food))
        {
            itemsOnTable.Remove(food);
            changed = true;
        }

        // Cek children
        var allFoodInChildren = obj.GetComponentsInChildren<FoodItemData>();
        foreach (var f in allFoodInChildren)
        {
            if (f != null && itemsOnTable.Contains(f))
            {
                itemsOnTable.Remove(f);
                changed = true;
            }
        }

        if (changed)
        {
            UpdateTableDisplay();
        }
    }
}
