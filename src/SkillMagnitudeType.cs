// The server sends the number.
public enum SkillMagnitudeType
{
	Ratio, Fixed, MaxRatio, Gravity, Accel, Concuss, CosmicSword, CursedArrow, Doom, GeminigLust,
	ShadowPreY29,
}
