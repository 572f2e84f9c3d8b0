/*
 * Places gem displays at positions chosen by how many gems are shown and enables the first
 * enabledCount of them. A displayed count is applied only when it changes and a mapping with that
 * Count exists; otherwise the current gems stay. Because enabledCount is remembered, the two
 * setters give the same result in either order.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class GemDisplayContainer : MonoBehaviour
{
    [System.Serializable]
    public class LocationMapping
    {
        public int Count;
        public Transform[] Locations;
    }
    
    public GemDisplay GemPrefab;
    public LocationMapping[] LocationMappings;
    
    public IList<GemDisplay> GemInstances { get { return instances; } }
    
    private List<GemDisplay> instances = new List<GemDisplay>();
    private int displayedCount;
    private int enabledCount;

    public void SetDisplayedCount(int count)
    {
        if (count != displayedCount)
        {
            // An unmatched count leaves displayedCount unchanged, so a later call with the same
            // count is tried again.
            LocationMapping mapping = LocationMappings.FirstOrDefault(x => x.Count == count);
            if (mapping != null)
            {
                displayedCount = count;
                foreach (GemDisplay gem in instances)
                {
                    Destroy(gem.gameObject); // For single deck could be object pool, but there are three gems on every deck screen, so this is acceptable.
                }
                instances.Clear();
                // The number of gems created comes from Locations.Length, not from the mapping's
                // Count.
                for (int i = 0; i < mapping.Locations.Length; ++i)
                {
                    GemDisplay gem = GameObjectUtils.InstantiateChild<GemDisplay>(
                        prefab: GemPrefab, 
                        parent: mapping.Locations[i].gameObject);
                    gem.Enabled = i < enabledCount;
                    instances.Add(gem);
                }
            }
        }
    }
    
    public void SetEnabledCount(int count)
    {
        if (enabledCount != count)
        {
            enabledCount = count;
            // Example: 3 gems with count 2 enables gems 0 and 1 and disables gem 2.
            for (int i = 0; i < instances.Count; ++i)
            {
                instances[i].Enabled = i < count;
            }            
        }
    }
}
