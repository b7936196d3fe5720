/// <summary>
/// The stream that networked peers share: the lobby seeds it with Init(int), so level and
/// cloud generation agree on every machine.
/// </summary>
public class RandomGenConst : RandomGen<RandomGenConst> { }
