/// <summary>
/// Game1 initialises a second, layered particle system that no screen uses; all particles go
/// through ParticleManager, so there is nothing to set up.
/// </summary>
public static class LayeredParticleManager
{
    public static void Init()
    {
    }
}
