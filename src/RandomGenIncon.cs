/// <summary>
/// A local stream (particles, sounds, stars), which may differ between peers.
/// </summary>
public class RandomGenIncon : RandomGen<RandomGenIncon> { }
