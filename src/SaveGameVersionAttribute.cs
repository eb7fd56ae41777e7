/*
 * Carries the expected save version for a category, which SaveGameCommon reads.
 */
using System;

namespace LoG
{
    public class SaveGameVersionAttribute : Attribute
    {
        public readonly int Version;

        public SaveGameVersionAttribute(int version)
        {
            Version = version;
        }
    }
}
