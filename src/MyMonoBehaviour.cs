using UnityEngine;

/// <summary>
/// MonoBehaviour of the game's own objects.
/// </summary>
public class MyMonoBehaviour : MonoBehaviour
{
    /// <summary>
    /// Destroys the GameObject that carries this behaviour.
    /// </summary>
    public void suicide()
    {
        Destroy(gameObject);
    }
}
