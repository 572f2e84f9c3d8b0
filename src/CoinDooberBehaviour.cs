using UnityEngine;

/// <summary>
/// One flying coin. It bursts out from where it was launched, waits SecondsAlive (or until
/// collected or touched), then flies to its receiver over FlightSeconds of game time and pays its
/// coins there.
/// </summary>
public class CoinDooberBehaviour : MonoBehaviour
{
    /// <summary>
    /// Seconds from launch until the doober heads home by itself.
    /// </summary>
    public float SecondsAlive = 1.5f;
    public float BurstRadius = 0.5f;
    public float BurstSeconds = 0.25f;
    public float FlightSeconds = 0.5f;

    private DooberManager manager;
    private DooberReceiver receiver;
    private Vector3 start;
    private Vector3 burst;
    private Vector3 flightStart;
    private float age;
    private float flight;
    private bool flying;
    private bool delivered;

    public int Coins { get; private set; }

    public bool MuteSFX { get; set; }

    public void Initialize(int coins)
    {
        Coins = coins;
    }

    public void Launch(DooberManager manager, DooberReceiver receiver)
    {
        this.manager = manager;
        this.receiver = receiver;
        start = transform.position;
        burst = start + new Vector3(Random.Range(-BurstRadius, BurstRadius), Random.Range(-BurstRadius, BurstRadius), 0f);
    }

    public void Collect()
    {
        if (!flying)
        {
            flying = true;
            flightStart = transform.position;
        }
    }

    /// <summary>
    /// Pays the coins to the receiver now (a receiver destroyed meanwhile gets nothing) and removes
    /// the doober.
    /// </summary>
    public void Deliver()
    {
        if (delivered)
        {
            return;
        }
        delivered = true;
        if (receiver != null)
        {
            receiver.ReceiveDoober(this);
        }
        if (manager != null)
        {
            manager.Remove(this);
        }
        Destroy(gameObject);
    }

    void Update()
    {
        if (delivered)
        {
            return;
        }
        if (!flying)
        {
            age += Time.deltaTime;
            transform.position = Vector3.Lerp(start, burst, BurstSeconds > 0f ? Mathf.Clamp(age / BurstSeconds, 0f, 1f) : 1f);
            if (age >= SecondsAlive)
            {
                Collect();
            }
            return;
        }

        flight += FlightSeconds > 0f ? Time.deltaTime / FlightSeconds : 1f;
        Vector3 target = receiver != null ? receiver.transform.position : flightStart;
        transform.position = Vector3.Lerp(flightStart, target, Mathf.Clamp(flight, 0f, 1f));
        if (flight >= 1f)
        {
            Deliver();
        }
    }

    void OnMouseDown()
    {
        if (manager != null)
        {
            manager.Touch(this);
        }
    }
}
