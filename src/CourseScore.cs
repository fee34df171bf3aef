/*
 * Holds one hole's shot and pickup counts against its par and turns them into a result text key
 * and points: a par-based result, 50 per small pickup, and 3000 extra for a hole in one.
 */
using UnityEngine;

public class CourseScore
{
    public int par;
    public int numShots;
    public int numPickUpSmall;
    public int numGeneratedTickets;

    public CourseScore(int par)
    {
        this.par = par;
        this.numShots = 0;
        this.numPickUpSmall = 0;
        this.numGeneratedTickets = 0;
    }

    public string GetParHeaderStringId()
    {
        // A single shot always maps to the hole-in-one key, whatever the par.
        if (numShots == 1)
            return "Golf/HoleInOne";
        int scoreRelativeToPar = numShots - par;
        if (scoreRelativeToPar >= -4 && scoreRelativeToPar <= 3)
        {
            // Par 3 in two shots gives "Golf/Score-1"; results outside -4 to 3 use ScoreOther.
            return "Golf/Score" + scoreRelativeToPar;
        }
        return "Golf/ScoreOther";

    }

    public int GetSmallPickupScore()
    {
        return 50 * numPickUpSmall;
    }

    public int GetParHeaderScore()
    {
        int scoreRelativeToPar = numShots - par;
        // 5000 at par, 1000 more per stroke under and 1000 less per stroke over, within -4 to 3;
        // anything else gives 500.
        switch (scoreRelativeToPar)
        {
            case -4:
                return 9000;
            case -3:
                return 8000;
            case -2:
                return 7000;
            case -1:
                return 6000;
            case 0:
                return 5000;
            case 1:
                return 4000;
            case 2:
                return 3000;
            case 3:
                return 2000;
            default:
                return 500;
        }
    }

    public int GetHoleInOneScore()
    {
        if (numShots == 1)
            return 3000;

        return 0;
    }

    public int GetTotalScore()
    {
        // Par 3, one shot, two pickups: 7000 + 100 + 3000 = 10100.
        return GetParHeaderScore() + GetSmallPickupScore() + GetHoleInOneScore();
    }
}
