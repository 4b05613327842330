/*
 * Keeps a message and a show flag alive across scene loads, so code running before a reload can
 * leave text that UIManager shows after it.
 */
using UnityEngine;

public class WarningMessage : MonoBehaviour
{
    private static WarningMessage instance;
    public string Message = "";
    public bool isPrintMessage = false;

    /// <summary>
    /// Created on first use when none exists, and kept across scene loads.
    /// </summary>
    public static WarningMessage Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject obj = new GameObject("WarningMessage");
                instance = obj.AddComponent<WarningMessage>();
                DontDestroyOnLoad(obj);
            }

            return instance;
        }
    }

    /// <summary>
    /// Only the first instance survives; later copies destroy themselves so a single message and
    /// flag are shared.
    /// </summary>
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
    }

    
}
