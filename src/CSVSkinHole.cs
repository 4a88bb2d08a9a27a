/// <summary>
/// One row of the skin table, filled by GameData from the header names in its CSV.
/// </summary>
[System.Serializable]
public class CSVSkinHole
{
    public int ID;
    public string URL_Prefab;
}
