/*
 * Static helpers around Unity's Resources API that load either a single asset or every asset under
 * a path. The list variants append what was loaded and skip the append when nothing came back.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


namespace Tools
{
    [Serializable]
    public class AssetLoader
    {
        public AssetLoader() { }

        /// <summary>
        /// Resources.Load returns null for a missing path, and null passes through the cast. An
        /// object of another type makes the cast throw InvalidCastException.
        /// </summary>
        public static ResourceType GetResource<ResourceType>(string path) where ResourceType : UnityEngine.Object
        {
            ResourceType resource = (ResourceType)Resources.Load(path);
            return resource;
        }

        /// <summary>
        /// Appends only when the load found an asset of the requested type, so a failed load leaves
        /// the list unchanged.
        /// </summary>
        public static void AddResourceToList<ResourceType>(List<ResourceType> OUT, string path) where ResourceType : UnityEngine.Object
        {
            ResourceType resource = GetResource<ResourceType>(path);
            if (resource != null)
            {
                OUT = HelperMethods.InstantiateListIfNeeded(OUT);
                OUT.Add(resource);
            }
        }

        /// <summary>
        /// Resources.LoadAll returns only assets of the requested type under the folder, and an
        /// empty array when there are none.
        /// </summary>
        public static ResourceType[] GetAllResourcesAtPath<ResourceType>(string path) where ResourceType : UnityEngine.Object
        {
            ResourceType[] resources = Resources.LoadAll<ResourceType>(path);
            return resources;
        }

        /// <summary>
        /// An empty result still passes the null check, and AddRange then adds nothing.
        /// </summary>
        public static void AddAllResourcesAtPathToList<ResourceType>(List<ResourceType> OUT, string path) where ResourceType : UnityEngine.Object
        {
            ResourceType[] resources = GetAllResourcesAtPath<ResourceType>(path);
            if(resources != null)
            {
                OUT = HelperMethods.InstantiateListIfNeeded(OUT);
                OUT.AddRange(resources);
            }
        }
    }
}
