/// <summary>
/// The saved daily-reward state, whose event claim count is copied from the gameplay popup.
/// </summary>
[System.Serializable]
public class DailyRewardData
{
    public int m_EventClaim;
}
