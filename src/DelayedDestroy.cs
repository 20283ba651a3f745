using UnityEngine;

/// <summary>
/// Destroys a GameObject after a delay.
/// </summary>
public class DelayedDestroy
{
    public static void destroy(GameObject obj, float delay)
    {
        Object.Destroy(obj, delay);
    }
}
