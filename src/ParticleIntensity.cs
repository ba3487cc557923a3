/// <summary>
/// Particle amount levels, lowest first.
/// </summary>
public enum ParticleIntensity
{
	Low,
	Medium,
	Yolo
}
