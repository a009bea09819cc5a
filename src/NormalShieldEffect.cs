/*
 * Subclass of ShieldEffect that adds no members and inherits all its behaviour.
 */
using UnityEngine;

public class NormalShieldEffect : ShieldEffect {

}
