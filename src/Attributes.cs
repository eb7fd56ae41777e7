/*
 * Declares three attributes that carry inspector display hints: a disable marker, a color choice,
 * and list selection settings made of colors and a method name. The first two are conditional on
 * UNITY_EDITOR, so their usages are kept in compiled metadata only when that symbol is defined,
 * while ListItemSelectorAttribute is kept in every build.
 */
using System;
using UnityEngine;

namespace LoG
{
    /// <summary>
    /// Disable a field in inspector.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    public sealed class DisableInInspectorAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    public class EditorColorAttribute : Attribute
    {
        public readonly EditorColor ColorId;
        public readonly EditorColorType ColorType = EditorColorType.Full;

        public EditorColorAttribute(EditorColor colorId, EditorColorType colorType = EditorColorType.Full)
        {
            this.ColorId = colorId;
            this.ColorType = colorType;
        }
    }

    public class ListItemSelectorAttribute : Attribute
    {
        public Color SelectedBackgroundColor;
        public Color SelectedBorderColor;
        public readonly string SetSelectedMethod;

        /// <summary>
        /// Defaults to white with alpha 31 of 255 for the background and 127 of 255 for the border,
        /// roughly 12% and 50% opacity.
        /// </summary>
        public ListItemSelectorAttribute(string setSelectedMethod)
            : this(setSelectedMethod, new Color32(255, 255, 255, 31), new Color32(255, 255, 255, 127))
        { }

        public ListItemSelectorAttribute(string setSelectedMethod, Color selectedBackgroundColor, Color selectedBorderColor)
        {
            this.SetSelectedMethod = setSelectedMethod;
            this.SelectedBackgroundColor = selectedBackgroundColor;
            this.SelectedBorderColor = selectedBorderColor;
        }
    }
}
