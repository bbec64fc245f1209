/*
 * Keeps and logs each new iframe setting, ignoring a value equal to the one shown, so repeated
 * hook calls show it once.
 */
using UnityEngine;

public class IFrameController : MonoBehaviour
{
    public static IFrameController instance;
    public IFrameSettings shownSettings;
    private void Start()
    {
        instance = this;
    }
    public void MaybeSetIFrameSettings(IFrameSettings s)
    {
        if (s.Equals(shownSettings)) return;
        shownSettings = s;
        Debug.Log($"Showing iframe: {s.url}, mode: {s.mode}");
    }
}
