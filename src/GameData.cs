using System;
using System.Globalization;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The game's tables, read from the CSV files in Resources/Data.
/// </summary>
public class GameData : MonoBehaviour
{
    public CSVHoleData[] cSVHoleDatas;
    public CSVSkinHole[] cSVSkinHoles;

    void Awake()
    {
        cSVHoleDatas = ReadCSV<CSVHoleData>("Data/HoleData");
        cSVSkinHoles = ReadCSV<CSVSkinHole>("Data/SkinHole");
    }

    // A row a line after the header, which names the row's fields.
    static T[] ReadCSV<T>(string path) where T : new()
    {
        string[] lines = Resources.Load<TextAsset>(path).text.Trim().Split('\n');
        string[] header = lines[0].Trim().Split(',');
        T[] rows = new T[lines.Length - 1];
        for (int i = 0; i < rows.Length; i++)
        {
            string[] cells = lines[i + 1].Trim().Split(',');
            rows[i] = new T();
            for (int j = 0; j < header.Length; j++)
            {
                FieldInfo field = typeof(T).GetField(header[j]);
                field.SetValue(rows[i], Convert.ChangeType(cells[j], field.FieldType, CultureInfo.InvariantCulture));
            }
        }
        return rows;
    }
}
