using System.Collections.Generic;

/// <summary>
/// Stars by play time, and the best star count per grade, stage and level.
/// </summary>
public class StarDataManager : SingletonDonDestoryMono<StarDataManager>
{
    private const int ThreeStarSeconds = 60;
    private const int TwoStarSeconds = 120;

    private readonly Dictionary<(int grade, int stage, int level), int> _bestStars = new Dictionary<(int grade, int stage, int level), int>();

    public static int CheckStarCount(int elapsedSeconds)
    {
        if (elapsedSeconds <= ThreeStarSeconds)
            return 3;
        if (elapsedSeconds <= TwoStarSeconds)
            return 2;
        return 1;
    }

    /// <summary>
    /// True when starCount beats the best so far for that level, which it then becomes.
    /// </summary>
    public bool CheckNewRecord(int grade, int stage, int levelIndex, int starCount)
    {
        var key = (grade, stage, levelIndex);
        if (_bestStars.TryGetValue(key, out int best) && best >= starCount)
            return false;
        _bestStars[key] = starCount;
        return true;
    }
}
