/*
 * Serializable holder of a level's integer settings, each a plain get/set property with no checks.
 */
using System;

[Serializable]
public class SpinLevel
{
    public int Index
    {
        get;
        set;
    }

    public int ProgressCount
    {
        get;
        set;
    }

    public int Marbles
    {
        get;
        set;
    }

    public int RotationLength
    {
        get;
        set;
    }

    public int WinBonus
    {
        get;
        set;
    }
}
