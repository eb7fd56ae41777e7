using System;
using UnityEngine;

namespace LoG
{
    /// <summary>
    /// Holds Addressables tags for preloading. The single-argument constructor defaults to loading
    /// on both client and server.
    /// </summary>
    public class PreloadAssetAttribute : Attribute
    {
        /// <summary>
        /// Tags for Addressables assets to preload based on the provided load mode,
        /// which supports batch loading. 
        /// </summary>
        public readonly string[] Tags;
                
        /// <summary>
        /// The mode indicating where the asset needs to be loaded, either on client or server, or both.
        /// The mode is used to deduce if the asset is needed on the current machine. 
        /// </summary>
        public readonly PreloadAssetMode Mode;

        public PreloadAssetAttribute(params string[] tags)
        {
            Mode = PreloadAssetMode.ClientAndServer;
            // The tags array is stored as given; with no tags it is an empty array.
            Tags = tags;
        }
        
        public PreloadAssetAttribute(PreloadAssetMode mode, params string[] tags)
        {
            Mode = mode;
            Tags = tags;
        }
    }
}
