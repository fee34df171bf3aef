/*
 * Option sets for tracking, trail render, color and UV modes, and VELOCITYBENDINGTYPEC. Members
 * number from zero in declaration order, so reordering them changes their underlying values.
 */
namespace ParticlePlayground {
    public enum TrackingMethod {
        ManipulatorId,
        ParticleId
    }
    public enum TrailRenderMode {
        Billboard,
        Horizontal,
        Vertical,
        CustomRenderScale
    }
    public enum TrailColorMode {
        Lifetime,
        PointArray
    }
    public enum TrailUvMode {
        Lifetime,
        PointArray
    }
    public enum VELOCITYBENDINGTYPEC {
        SourcePosition,
        ParticleDeltaPosition
    }
}
