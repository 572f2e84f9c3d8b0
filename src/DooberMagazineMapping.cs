using System;
using UnityEngine;

/// <summary>
/// Maps each doober type to the prefab its doobers are made from. A type with no prefab gets a
/// bare object that carries only the coin behaviour.
/// </summary>
[Serializable]
public class DooberMagazineMapping
{
    public enum DooberType
    {
        Coin,
        CoinLight
    }

    [Serializable]
    public class Entry
    {
        public DooberType Type;
        public GameObject Prefab;
    }

    public Entry[] Entries = new Entry[0];

    public GameObject Create(DooberType type, Vector3 position)
    {
        GameObject prefab = null;
        foreach (Entry entry in Entries)
        {
            if (entry.Type == type && entry.Prefab != null)
            {
                prefab = entry.Prefab;
                break;
            }
        }

        GameObject doober;
        if (prefab != null)
        {
            doober = (GameObject)UnityEngine.Object.Instantiate(prefab);
            doober.SetActive(true);
        }
        else
        {
            doober = new GameObject(type.ToString() + "Doober");
        }
        if (doober.GetComponent<CoinDooberBehaviour>() == null)
        {
            doober.AddComponent<CoinDooberBehaviour>();
        }
        doober.transform.position = position;
        return doober;
    }
}
