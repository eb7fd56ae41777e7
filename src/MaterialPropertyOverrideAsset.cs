/*
 * Stores a reusable list of shader property overrides, plus a shader and an animate flag, as a
 * project asset made from the Create menu; MaterialPropertyOverride writes its PropertyOverrides
 * before a material override's own entries.
 */
using UnityEngine;
using System.Collections.Generic;

namespace LoG
{
    [CreateAssetMenu(fileName = "MaterialPropertyOverrideAsset", menuName = "Material Property Override")]
    public class MaterialPropertyOverrideAsset : ScriptableObject
    {
        [SerializeField]
        public bool _animate;
        [SerializeField]
        private Shader _shader;
        [SerializeField]
        private List<MaterialPropertyOverride.ShaderPropertyValue> _propertyOverrides;

        public Shader Shader { get { return _shader; } }
        public bool Animate { get { return _animate; } }
        public List<MaterialPropertyOverride.ShaderPropertyValue> PropertyOverrides { get { return _propertyOverrides; } }
    }
}
