/// <summary>
/// P2P message bytes. Odd bytes are 1 plus one flag bit, like P2PNetworking's 3, 5, 9, 17 and
/// 33, so FINISHED_SCENE carries the LAST_PACKET bit that GameOver tests for.
/// </summary>
public enum NETWORK_MESSAGES : byte
{
    LAST_PACKET = 64,
    FINISHED_SCENE = 1 | LAST_PACKET,
}
