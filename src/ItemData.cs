/*
 * Holds a box's ID, name, colour label and weight as inspector-set values.
 */
using UnityEngine;

public class ItemData : MonoBehaviour
{
    [Header("Informasi Barang")]
    public string boxID = "BOX-000";
    public string boxName = "Nama Barang";
    public string boxColor = "Default";
    public float weight = 1f;
}
