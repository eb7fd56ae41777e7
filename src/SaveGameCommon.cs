/*
 * Looks up the SaveGameVersionAttribute on a SaveGameCategory enum member and decides whether a
 * stored version matches it; a category without the attribute accepts any version.
 */
using System;

namespace LoG
{
    public abstract class SaveGameCommon
    {
        private static T GetCategoryAttribute<T>(SaveGameCategory category) where T : Attribute
        {
            // Finds the enum field by name; a value with no named member gives an empty array, and
            // the [0] index throws.
            var attributes = typeof(SaveGameCategory).GetMember(category.ToString())[0].GetCustomAttributes(typeof(T), false);
            return attributes.Length > 0 ? (T)attributes[0] : default;
        }

        protected static bool IsValidVersion(SaveGameCategory category, int version)
        {
            return IsValidVersion(category, version, out _);
        }

        protected static bool IsValidVersion(SaveGameCategory category, int version, out int expectedVersion)
        {
            // With attribute version 3 and a stored 2, this returns false and sets expectedVersion
            // to 3.
            var attribute = GetCategoryAttribute<SaveGameVersionAttribute>(category);
            if (attribute != null)
            {
                expectedVersion = attribute.Version;
                return version == expectedVersion;
            }
            expectedVersion = 0;
            return true;
        }
    }
}
