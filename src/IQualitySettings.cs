/*
 * Abstracts rendering quality values as read-write properties whose names and types match Unity's
 * QualitySettings. They cover pixel lights, shadows, texture limit, filtering, anti-aliasing,
 * vsync, level of detail, particle raycasts and async upload, so the settings can be read or
 * replaced through one interface.
 */
using UnityEngine;

namespace LoG
{
    public interface IQualitySettings
    {
        public int pixelLightCount { get; set; }
        public ShadowQuality shadows { get; set; }
        public ShadowResolution shadowResolution { get; set; }
        public ShadowProjection shadowProjection { get; set; }
        public int shadowCascades { get; set; }
        public float shadowDistance { get; set; }
        public float shadowNearPlaneOffset { get; set; }
        public float shadowCascade2Split { get; set; }
        /// <summary>
        /// Four cascades need three split points, hence a Vector3; two cascades use the single
        /// float above.
        /// </summary>
        public Vector3 shadowCascade4Split { get; set; }
        public ShadowmaskMode shadowmaskMode { get; set; }
        public SkinWeights skinWeights { get; set; }
        public int masterTextureLimit { get; set; }
        public AnisotropicFiltering anisotropicFiltering { get; set; }
        public int antiAliasing { get; set; }
        public bool softParticles { get; set; }
        public bool realtimeReflectionProbes { get; set; }
        public bool billboardsFaceCameraPosition { get; set; }
        public int vSyncCount { get; set; }
        public float lodBias { get; set; }
        public int maximumLODLevel { get; set; }
        public int particleRaycastBudget { get; set; }
        public int asyncUploadTimeSlice { get; set; }
        public int asyncUploadBufferSize { get; set; }
        public float resolutionScalingFixedDPIFactor { get; set; }
    }
}
