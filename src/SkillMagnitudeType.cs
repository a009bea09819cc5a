// The server sends the number (Ratio 0, Fixed 1 per ActiveSkillManager); the codenames are skill type ids.
public enum SkillMagnitudeType
{
	Ratio, Fixed, MaxRatio, Gravity, Accel, Concuss, CosmicSword, CursedArrow, Doom, GeminigLust,
	ShadowPreY29,
}
