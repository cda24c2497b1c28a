/*
 * Base for frame-driven mini-games. Subclasses set type in Initialize, raise isEnd in Update when
 * play stops, and set isWin in Release.
 */
using UnityEngine;

public abstract class IMiniGame
{
    protected MiniGameType type;
    protected bool isEnd;
    protected bool isWin;

    public MiniGameType IsType { get { return type; } }
    public bool IsEnd { get { return isEnd; } }
    public bool IsWin { get { return isWin; } }

    public abstract void Initialize();
    public abstract void Update();
    public abstract void Release();
}
