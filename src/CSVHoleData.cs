/// <summary>
/// One hole size: the exp that grows it to the next size, its scale and its speed per physics tick.
/// </summary>
[System.Serializable]
public class CSVHoleData
{
    public int ExpToUpSize;
    public float Scale;
    public float Speed;
}
