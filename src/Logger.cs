using UnityEngine;

/// <summary>
/// The game's log, written through the engine's console.
/// </summary>
public class Logger
{
    public static void info(string message)
    {
        Debug.Log(message);
    }

    public static void debug(string message)
    {
        Debug.Log(message);
    }

    public static void error(string message)
    {
        Debug.LogError(message);
    }
}
