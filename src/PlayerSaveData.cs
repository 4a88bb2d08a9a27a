/// <summary>
/// The saved player data: the chosen hole skin id and the coins.
/// </summary>
[System.Serializable]
public class PlayerSaveData
{
    public int idChosen_skinhole;
    public int m_coin;
}
