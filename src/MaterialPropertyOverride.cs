/*
 * Overrides shader properties on a set of renderers through per-slot material property blocks,
 * leaving the shared materials unchanged. Each MaterialOverride is matched to renderer slots by
 * material reference and combines entries from an optional asset with its own list. With animation
 * enabled, a local Time drives blend curves that lerp from the material's values toward the
 * override values; otherwise values are written directly. Apply computes the timeline length once
 * per initialization, LateUpdate reapplies only when Time changes, and Clear or Stop reset _init
 * so the next LateUpdate clears and rebuilds every block.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace LoG
{
    /// <summary>
    /// Lets the overrides show in the editor as well; Time still advances on its own only when
    /// Application.isPlaying is true.
    /// </summary>
    [ExecuteInEditMode]
    public class MaterialPropertyOverride : MonoBehaviour
    {
        /// <summary>
        /// Only the value field matching Type is read, and the curve maps override-local time to a
        /// blend factor where 0 keeps the material value and 1 gives the override value.
        /// </summary>
        [System.Serializable]
        public class ShaderPropertyValue
        {
            public string PropertyName;
            public ShaderPropertyType Type;
            public Vector4 ColorValue;
            public Vector4 VectorValue;
            public float FloatValue;
            public Texture TextureValue;
            /// <summary>
            /// The time of this curve's last key also feeds the timeline length that Apply
            /// computes.
            /// </summary>
            public AnimationCurve BlendCurve = AnimationCurve.Linear(0, 0, 1, 1);
        }

        [System.Serializable]
        public class MaterialOverride
        {
            public bool Active = false;
            [System.NonSerialized]
            public bool ShowAll = false;
            public Material Material;
            public MaterialPropertyOverrideAsset PropertyOverrideAsset;
            public float StartTime;
            public float TimeScale = 1f;
            public List<ShaderPropertyValue> PropertyOverrides = new List<ShaderPropertyValue>();

            /// <summary>
            /// On false, ApplyPropertyOverrides clears that slot's block instead of applying
            /// anything.
            /// </summary>
            public bool Validate()
            {
                if (!Active) return false;
                if (Material == null) return false;
                if (PropertyOverrides == null) return false;
                return true;
            }
        }

        public List<MaterialOverride> MaterialOverrides = new List<MaterialOverride>();
        public List<Renderer> Renderers = new List<Renderer>();
        public List<Material> Materials = new List<Material>();

        public bool UpdateTime;
        public bool Loops;
        public bool AnimationEnabled;
        public float Time;
        private float _prevTime;
        /// <summary>
        /// Latest end point over all curves, each computed as last key time divided by TimeScale
        /// plus StartTime.
        /// </summary>
        private float _maxTime;

        /// <summary>
        /// False makes the next LateUpdate clear and reapply, and makes Apply recompute _maxTime.
        /// </summary>
        private bool _init = false;

        private void OnEnable()
        {
            Apply();
        }

        private void OnDisable()
        {
            Clear();
        }

        /// <summary>
        /// Inspector edits rebuild every block from scratch, but a disabled component leaves the
        /// renderers untouched.
        /// </summary>
        private void OnValidate()
        {
            if (!enabled)
            {
                return;
            }
            Clear();
            Apply();
        }

        /// <summary>
        /// Collects the renderers on this object; if there are none, takes every renderer listed in
        /// the LODGroup's levels, adding one more than once if it appears in several levels.
        /// </summary>
        void Reset()
        {
            Clear();
            Renderers.Clear();
            Renderers.AddRange(GetComponents<Renderer>());
            if (Renderers.Count == 0)
            {
                var lodGroup = GetComponent<LODGroup>();
                if (lodGroup != null)
                {
                    var lods = lodGroup.GetLODs();
                    foreach (var lod in lods)
                    {
                        Renderers.AddRange(lod.renderers);
                    }
                }
            }
            Apply();
        }

        /// <summary>
        /// Removes both the renderer-wide block and each per-slot block; null entries are skipped.
        /// </summary>
        public void Clear()
        {
            _init = false;

            var rendererList = Renderers.Where(r => r != null);
            foreach (var renderer in rendererList)
            {
                renderer.SetPropertyBlock(null);
                for (int i = 0, imax = renderer.sharedMaterials.Length; i < imax; i++)
                {
                    renderer.SetPropertyBlock(null, i);
                }
            }
        }

        /// <summary>
        /// With more than 100 renderers it logs an error and leaves the list empty, because it was
        /// cleared first.
        /// </summary>
        public void Populate()
        {
            Renderers.Clear();
            Renderer[] allRenderers = GetComponentsInChildren<Renderer>();
            if (allRenderers.Length > 100)
            {
                Debug.LogError("Too many renderers.");
                return;
            }
            Renderers.AddRange(allRenderers);
        }

        public void Apply()
        {
            // Example: last key at 1, TimeScale 2, StartTime 0.5 gives 1 / 2 + 0.5 = 1.0 seconds.
            // Every curve needs at least one key, since Last() throws on an empty sequence.
            if (!_init)
            {
                _maxTime = 0f;
                foreach (var materialOverride in MaterialOverrides)
                {
                    foreach (var propertyOverride in materialOverride.PropertyOverrides)
                    {
                        _maxTime = Mathf.Max(_maxTime, propertyOverride.BlendCurve.keys.Last().time / materialOverride.TimeScale + materialOverride.StartTime);
                    }
                    if (materialOverride.PropertyOverrideAsset != null)
                    {
                        foreach (var propertyOverride in materialOverride.PropertyOverrideAsset.PropertyOverrides)
                        {
                            _maxTime = Mathf.Max(_maxTime, propertyOverride.BlendCurve.keys.Last().time / materialOverride.TimeScale + materialOverride.StartTime);
                        }
                    }
                }
            }

            // One block is reused for every renderer and slot; ApplyPropertyOverrides clears it
            // before filling each slot.
            var mpb = new MaterialPropertyBlock();
            foreach (var renderer in Renderers)
            {
                if (renderer == null) continue;
                // A renderer without materials has no slot to override.
                if (renderer.sharedMaterials.Length == 0) continue;

                // See if we can do this all with a single material property block
                bool allMaterialsTheSame = true;
                // Compares each slot against slot 0 and stops at the first mismatch; both branches
                // then call ApplyPropertyOverrides once per slot.
                for (int j = 1, jmax = renderer.sharedMaterials.Length; j < jmax; j++)
                {
                    if (renderer.sharedMaterials[j] != renderer.sharedMaterials[0])
                    {
                        allMaterialsTheSame = false;
                        break;
                    }
                }
                if (allMaterialsTheSame)
                {
                    // Reset
                    renderer.GetPropertyBlock(mpb);
                    for (int j = 0, jmax = renderer.sharedMaterials.Length; j < jmax; j++)
                        ApplyPropertyOverrides(renderer, mpb, j);
                }
                else
                    { // Apply overridden properties in order
                    for (int j = 0, jmax = renderer.sharedMaterials.Length; j < jmax; j++)
                    {
                        ApplyPropertyOverrides(renderer, mpb, j);
                    }
                }
            }

            // Later Apply calls skip the _maxTime pass until _init is reset.
            _init = true;

        }

        /// <summary>
        /// Uses the first MaterialOverride whose Material equals the slot's shared material; with
        /// no match, the slot's existing block is left as it is.
        /// </summary>
        private void ApplyPropertyOverrides(Renderer renderer, MaterialPropertyBlock mpb, int materialIndex)
        {
            if (MaterialOverrides == null)
                return;

            var materialOverride = MaterialOverrides.Find(x => x.Material == renderer.sharedMaterials[materialIndex]);
            if (materialOverride == null)
                return;

            if (!materialOverride.Validate())
            {
                renderer.SetPropertyBlock(null, materialIndex);
                return;
            }

            // Example: Time 1.5, StartTime 0.5, TimeScale 2 gives (1.5 - 0.5) * 2 = 2.0. Before
            // StartTime the negative difference stays unscaled, so curves are sampled at negative
            // times.
            var materialOverrideTime = Time - materialOverride.StartTime;
            if (materialOverrideTime >= 0)
                materialOverrideTime *= materialOverride.TimeScale;

            mpb.Clear();
            // Asset entries are written first and the component's own entries after, so for the
            // same property name the component's value wins.
            if (materialOverride.PropertyOverrideAsset != null)
            {
                ApplyOverrides(mpb, materialOverride.PropertyOverrideAsset.PropertyOverrides, materialOverride.Material, materialOverrideTime);
            }
            ApplyOverrides(mpb, materialOverride.PropertyOverrides, materialOverride.Material, materialOverrideTime);
            renderer.SetPropertyBlock(mpb, materialIndex);
        }

        /// <summary>
        /// Restarts from zero with animation and time advance on; _init is left as it is, so
        /// _maxTime keeps its last computed value.
        /// </summary>
        public void Play(bool loop=false)
        {
            Time = 0;
            Loops = loop;
            UpdateTime = true;
            AnimationEnabled = true;
        }

        /// <summary>
        /// Halts time advance but keeps AnimationEnabled; resetting _init makes the next LateUpdate
        /// clear and reapply at the current Time.
        /// </summary>
        public void Stop(bool resetTime = true)
        {
            if (resetTime)
            {
                Time = 0;
            }
            _init = false;
            UpdateTime = false;
        }

        void LateUpdate()
        {
            // That frame does a full rebuild and no animation.
            if (!_init)
            {
                Clear();
                Apply();
                return;
            }

            if (!AnimationEnabled) return;

            // In edit mode Time changes only when set from the inspector or by callers.
            if (UpdateTime && Application.isPlaying)
            {
                AnimateValues();
            }

            // Blocks are rebuilt only on frames where Time moved since the last one.
            if (Time != _prevTime)
            {
                Apply();
            }
            _prevTime = Time;
        }

        void AnimateValues()
        {
            Time += UnityEngine.Time.deltaTime;
            // Looping subtracts one length: with _maxTime 2, Time 2.1 becomes 0.1. Without
            // looping, Time is clamped to _maxTime and advancing stops.
            if (Time > _maxTime)
            {
                if (Loops)
                {
                    Time -= _maxTime;
                }
                else
                {
                    Time = _maxTime;
                    UpdateTime = false;
                }
            }
        }

        /// <summary>
        /// The non-animated path writes the override values as they are, with no blending.
        /// </summary>
        private void ApplyOverrides(MaterialPropertyBlock mpb, List<ShaderPropertyValue> overrides, Material baseMaterial)
        {
            foreach (var propertyOverride in overrides)
            {
                // A property missing on the base material is skipped.
                if (!baseMaterial.HasProperty(propertyOverride.PropertyName))
                {
                    continue;
                }
                switch (propertyOverride.Type)
                {
                    case ShaderPropertyType.Color:
                        mpb.SetVector(propertyOverride.PropertyName, propertyOverride.ColorValue);
                        break;
                    case ShaderPropertyType.Float:
                    case ShaderPropertyType.Range:
                        mpb.SetFloat(propertyOverride.PropertyName, propertyOverride.FloatValue);
                        break;
                    case ShaderPropertyType.Vector:
                        mpb.SetVector(propertyOverride.PropertyName, propertyOverride.VectorValue);
                        break;
                    case ShaderPropertyType.TexEnv:
                        // A null texture writes nothing, so the material's own texture stays.
                        if (propertyOverride.TextureValue != null)
                        {
                            mpb.SetTexture(propertyOverride.PropertyName, propertyOverride.TextureValue);
                        }
                        break;
                }
            }
        }

        private void ApplyOverrides(MaterialPropertyBlock mpb, List<ShaderPropertyValue> overrides, Material baseMaterial, float time)
        {
            // With animation off, time is ignored and values are written directly.
            if (!AnimationEnabled)
            {
                ApplyOverrides(mpb, overrides, baseMaterial);
                return;
            }

            foreach (var propertyOverride in overrides)
            {
                // Color.Lerp, Mathf.Lerp and Vector4.Lerp clamp blend to 0..1; for a float with
                // base 0, override 10 and blend 0.25, the result is 2.5.
                var blend = propertyOverride.BlendCurve.Evaluate(time);
                if (!baseMaterial.HasProperty(propertyOverride.PropertyName))
                {
                    continue;
                }
                switch (propertyOverride.Type)
                {
                    case ShaderPropertyType.Color:
                        var color = Color.Lerp(baseMaterial.GetColor(propertyOverride.PropertyName), propertyOverride.ColorValue, blend);
                        mpb.SetVector(propertyOverride.PropertyName, color);
                        break;
                    case ShaderPropertyType.Float:
                    case ShaderPropertyType.Range:
                        mpb.SetFloat(propertyOverride.PropertyName, Mathf.Lerp(baseMaterial.GetFloat(propertyOverride.PropertyName), propertyOverride.FloatValue, blend));
                        break;
                    case ShaderPropertyType.Vector:
                        mpb.SetVector(propertyOverride.PropertyName, Vector4.Lerp(baseMaterial.GetVector(propertyOverride.PropertyName), propertyOverride.VectorValue, blend));
                        break;
                    case ShaderPropertyType.TexEnv:
                        // Textures cannot be blended, so the override texture switches in once
                        // blend passes 0.5, halfway along the default linear curve.
                        if (propertyOverride.TextureValue != null && blend > 0.5f)
                        {
                            mpb.SetTexture(propertyOverride.PropertyName, propertyOverride.TextureValue);
                        }
                        break;
                }

            }
        }
    }
}
