/// <summary>
/// A third local stream (gems, ClockCatcher).
/// </summary>
public class RandomGenOther : RandomGen<RandomGenOther> { }
