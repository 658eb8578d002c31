// Stand-in for the engine's joints: they hold their settings and connected body; there is no joint solver.
namespace UnityEngine
{
    public enum ConfigurableJointMotion { Locked, Limited, Free }
    public enum JointProjectionMode { None, PositionAndRotation }

    public struct SoftJointLimit { public float limit, bounciness; }
    public struct SoftJointLimitSpring { public float spring, damper; }

    public class Joint : Component
    {
        public Rigidbody connectedBody;
        public float breakForce = float.PositiveInfinity, breakTorque = float.PositiveInfinity;
        /// <summary>
        /// connectedAnchor stays as set: nothing here fills it in when autoConfigureConnectedAnchor
        /// is true, as Unity does.
        /// </summary>
        public bool enableCollision, enablePreprocessing = true, autoConfigureConnectedAnchor = true;
        public Vector3 anchor, connectedAnchor;

        internal override string Describe() => "joint to " + (connectedBody != null ? connectedBody.name : "the world");
    }

    public class FixedJoint : Joint { }

    public class ConfigurableJoint : Joint
    {
        public ConfigurableJointMotion xMotion, yMotion, zMotion, angularXMotion, angularYMotion, angularZMotion;
        public SoftJointLimit linearLimit, lowAngularXLimit, highAngularXLimit, angularYLimit, angularZLimit;
        public SoftJointLimitSpring linearLimitSpring, angularXLimitSpring, angularYZLimitSpring;
        public JointProjectionMode projectionMode;

        public ConfigurableJoint() => xMotion = yMotion = zMotion = angularXMotion = angularYMotion = angularZMotion = ConfigurableJointMotion.Free;
    }
}
