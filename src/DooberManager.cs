using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Makes and tracks every flying coin ("doober"). Doobers can be collected early (all at once or by
/// a touch) and muted; hasDoobers tells whether any is still on its way.
/// </summary>
public class DooberManager : MonoBehaviour
{
    public DooberMagazineMapping Magazine = new DooberMagazineMapping();

    private List<CoinDooberBehaviour> doobers = new List<CoinDooberBehaviour>();
    private List<CoinDooberBehaviour> touches = new List<CoinDooberBehaviour>();

    /// <summary>
    /// count new doobers at position, headed for receiver; their coins are set by Initialize.
    /// </summary>
    public List<GameObject> Spawn(DooberMagazineMapping.DooberType type, int count, Vector3 position, DooberReceiver receiver)
    {
        List<GameObject> spawned = new List<GameObject>();
        for (int i = 0; i < count; i++)
        {
            GameObject obj = Magazine.Create(type, position);
            CoinDooberBehaviour doober = obj.GetComponent<CoinDooberBehaviour>();
            doober.Launch(this, receiver);
            doobers.Add(doober);
            spawned.Add(obj);
        }
        return spawned;
    }

    public bool hasDoobers()
    {
        doobers.RemoveAll(d => d == null);
        return doobers.Count > 0;
    }

    /// <summary>
    /// Sends every doober home now; immediate pays them to their receivers this instant.
    /// </summary>
    public void CollectDoobers(bool immediate)
    {
        foreach (CoinDooberBehaviour doober in doobers.ToArray())
        {
            if (doober == null)
            {
                continue;
            }
            if (immediate)
            {
                doober.Deliver();
            }
            else
            {
                doober.Collect();
            }
        }
    }

    public void MuteDoobers()
    {
        foreach (CoinDooberBehaviour doober in doobers)
        {
            if (doober != null)
            {
                doober.MuteSFX = true;
            }
        }
    }

    /// <summary>
    /// Drops touches not yet acted on, so a touch made before new doobers appear collects none.
    /// </summary>
    public void ClearTouches()
    {
        touches.Clear();
    }

    public void Touch(CoinDooberBehaviour doober)
    {
        if (!touches.Contains(doober))
        {
            touches.Add(doober);
        }
    }

    public void Remove(CoinDooberBehaviour doober)
    {
        doobers.Remove(doober);
        touches.Remove(doober);
    }

    void Update()
    {
        foreach (CoinDooberBehaviour doober in touches.ToArray())
        {
            if (doober != null)
            {
                doober.Collect();
            }
        }
        touches.Clear();
    }
}
