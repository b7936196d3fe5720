public class RandomGenTests
{
    /// <summary>
    /// Networked peers seed RandomGenConst with the lobby's number and must draw the same level;
    /// the local streams drawn in between must not disturb it.
    /// </summary>
    [Fact]
    public void ConstStreamRepeatsForTheSameSeedWhateverTheLocalStreamsDo()
    {
        RandomGenIncon.Init();
        RandomGenOther.Init();
        RandomGenConst.Init(1234);
        float[] first = { RandomGenConst.GetRand(), RandomGenConst.GetRand(0f, 10f), RandomGenConst.GetRandInt(0, 1000) };

        RandomGenConst.Init(1234);
        float a = RandomGenConst.GetRand();
        RandomGenIncon.GetRand(0f, 1f);
        RandomGenOther.GetRandInt(0, 5);
        float b = RandomGenConst.GetRand(0f, 10f);
        RandomGenIncon.GetRandInt(0, 5);
        float c = RandomGenConst.GetRandInt(0, 1000);

        Assert.Equal(first, new[] { a, b, c });
    }
}
