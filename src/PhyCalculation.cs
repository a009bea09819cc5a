using UnityEngine;

public class PhyCalculation
{
	public PhyCalculation ()
	{

	}

	/// <summary>
	/// Gets the linear impulse with distance.
	/// 
	/// 脉冲力 = (质量 * (2 * 距离 / 时间))
	/// </summary>
	/// <returns>The linear impulse with distance.</returns>
	/// <param name="mass">Mass.</param>
	/// <param name="distance">Distance.</param>
	/// <param name="time">Time.</param>
	public static float GetLinearImpulseWithDistance(float mass, float distance, float time)
	{
		// Example: mass 2, distance 0.5 and time 0.02 give 2 * (1 / 0.02) = 100. A time of 0
		// yields infinity, or NaN when distance is also 0.
		return mass * (2 * distance / time);
	}

	/// <summary>
	/// Spreads the impulse over one physics step.
	/// </summary>
	public static float GetLinearImpulse(float mass, float distance)
	{
		return GetLinearImpulseWithDistance(mass, distance, Time.fixedDeltaTime);
	}

	/// <summary>
	/// Gets the linear impulse wdith velocity.
	/// 
	/// 脉冲力 = (质量 * (速度 / 时间))
	/// </summary>
	/// <returns>The linear impulse wdith velocity.</returns>
	/// <param name="mass">Mass.</param>
	/// <param name="velocity">Velocity.</param>
	/// <param name="time">Time.</param>
	public static float GetLinearImpulseWdithVelocity(float mass, float velocity, float time)
	{
		return mass * (velocity / time);
	}

	public static float GetLinearImpulseWdithVelocity(float mass, float velocity)
	{
		// Uses one physics step as the time.
		return GetLinearImpulseWdithVelocity(mass, velocity, Time.fixedDeltaTime);
	}

	/// <summary>
	/// Gets the angular impulse.
	/// 
	/// 角脉冲 = 转动惯量 * (2 * 度数 / 时间)
	/// </summary>
	/// <returns>The angular impulse.</returns>
	/// <param name="inertia">Inertia.</param>
	/// <param name="dergee">Dergee.</param>
	/// <param name="time">Time.</param>
	public static float GetAngularImpulse(float inertia, float dergee, float time)
	{
		// dergee is used in whatever unit the caller passes; no degree-to-radian conversion
		// happens here.
		return inertia * (2 * dergee / time);
	}
}
