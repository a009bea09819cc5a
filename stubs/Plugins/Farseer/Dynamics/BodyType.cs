// Farseer replacement: how a body moves (FarseerPhysics.Dynamics.BodyType).
namespace FarseerPhysics.Dynamics
{
    public enum BodyType
    {
        Static,
        Kinematic,
        Dynamic,
    }
}
