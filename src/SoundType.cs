/// <summary>
/// The sounds, each played from the clip of its name in Resources/Sounds.
/// </summary>
public enum SoundType
{
    FireWork,
    Eating_1,
    Bomb
}
