using System;

/// <summary>
/// One random stream per type argument: RandomGen, RandomGenConst, RandomGenIncon and
/// RandomGenOther each draw from their own.
/// </summary>
public class RandomGen<T>
{
    /// <summary>
    /// Null until Init is called, so both getters fail before that.
    /// </summary>
    static Random sm_rand;

    /// <summary>
    /// Init
    /// 
    /// Have to seed with a recorded number if we later want repeatability.
    /// </summary>
    public static void Init()
    {
        sm_rand = new Random();
    }
    public static void Init(int i)
    {
        // Negative seeds fall back to a time-based seed, so such runs cannot be repeated.
        if (i < 0)
        {
            sm_rand = new Random();
        }
        else
        {
            sm_rand = new Random(i);
        }
    }

    /// <summary>
    /// GetRand
    /// 
    /// startRange inclusive
    /// endRange exclusive
    /// </summary>
    public static float GetRand(float startRange, float endRange)
    {
        // Scales [0,1) onto the range, e.g. 0.5 with 2..5 gives 3.5.
        float tempRand = (float)sm_rand.NextDouble();

        // add delta
        tempRand = (tempRand * (endRange - startRange) + startRange);

        return tempRand;
    }

    /// <summary>
    /// A value in [0,1).
    /// </summary>
    public static float GetRand()
    {
        return (float)sm_rand.NextDouble();
    }

    /// <summary>
    /// GetRandInt
    /// 
    /// minVal inclusive
    /// maxVal exclusive
    /// to include max in Next() ask for (max+1)
    /// </summary>
    public static int GetRandInt(int minVal, int maxVal)
    {
        // Returns minVal when both are equal; throws if minVal exceeds maxVal.
        return sm_rand.Next(minVal, maxVal);
    }
}

public class RandomGen : RandomGen<RandomGen> { }
