/*
 * A struct, so Equals compares url and mode, which IFrameController uses to skip repeats.
 */
using System;

public enum IFrameMode { Closed, Open }

[Serializable]
public struct IFrameSettings
{
    public string url;
    public IFrameMode mode;
    public IFrameSettings(string url, IFrameMode mode)
    {
        this.url = url;
        this.mode = mode;
    }
}
