/*
 * Wraps a Unity layer index together with its bit mask. Named layers are resolved with
 * LayerMask.NameToLayer when the static fields are initialized. The built-in slots 3, 6 and 7,
 * which have no name, are built directly from their index.
 */
using UnityEngine;

namespace LoG
{
    public struct UnityLayer
    {
        // All
        public static readonly int AllMask = ~0;

        /// <summary>
        /// default(UnityLayer) has Value 0, the Default layer, and Mask 1.
        /// </summary>
        public readonly int Value;

        public int Mask
        {
            get
            {
                // For example, Value 8 gives 256. A layer name that was not found yields -1, and
                // C# masks the shift count to 31, giving int.MinValue.
                return 1 << Value;
            }
        }

        // Built-in
        public static readonly UnityLayer Default  = new UnityLayer("Default");
        public static readonly UnityLayer TransparentFX = new UnityLayer("TransparentFX");
        public static readonly UnityLayer IgnoreRaycast = new UnityLayer("Ignore Raycast");
        public static readonly UnityLayer BuiltinLayer3 = new UnityLayer(3);
        public static readonly UnityLayer Water = new UnityLayer("Water");
        public static readonly UnityLayer UI = new UnityLayer("UI");
        public static readonly UnityLayer BuiltinLayer6 = new UnityLayer(6);
        public static readonly UnityLayer BuiltinLayer7 = new UnityLayer(7);

        // Game Themed Layers
        public static readonly UnityLayer Terrain = new UnityLayer("Terrain");
        public static readonly UnityLayer Cover = new UnityLayer("Cover");
        public static readonly UnityLayer Actor = new UnityLayer("Actor");
        public static readonly UnityLayer LOSBlock = new UnityLayer("LOSBlock");
        public static readonly UnityLayer VisionTarget = new UnityLayer("VisionTarget");
        public static readonly UnityLayer FixedObstacle = new UnityLayer("FixedObstacle");
        public static readonly UnityLayer InvisibleFixedObstacle = new UnityLayer("InvisibleFixedObstacle");
        public static readonly UnityLayer CardUI = new UnityLayer("CardUI");
        public static readonly UnityLayer TriggerVolume = new UnityLayer("TriggerVolume");
        public static readonly UnityLayer CameraGame = new UnityLayer("CameraGame");
        public static readonly UnityLayer CameraUI = new UnityLayer("CameraUI");
        public static readonly UnityLayer Debris = new UnityLayer("Debris");
        public static readonly UnityLayer CharCollision = new UnityLayer("CharCollision");
        public static readonly UnityLayer HitCollisionEnabled = new UnityLayer("HitCollisionEnabled");
        public static readonly UnityLayer HitCollisionDisabled = new UnityLayer("HitCollisionDisabled");
        public static readonly UnityLayer DynamicObstacle = new UnityLayer("DynamicObstacle");

        private UnityLayer(string layerName) 
        {
            // NameToLayer returns -1 when the project defines no layer with that name.
            this.Value = UnityEngine.LayerMask.NameToLayer(layerName);
        }

        private UnityLayer(int layer)
        {
            this.Value = layer;
        }
    }
}
