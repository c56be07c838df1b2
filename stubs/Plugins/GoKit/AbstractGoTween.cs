// Stand-in for GoKit's AbstractGoTween: what every tween shares (id, update type, completion, destroy).
using System;
using System.Collections;

public abstract class AbstractGoTween
{
    public int id;
    internal GoUpdateType updateType;
    internal Action<AbstractGoTween> onCompleteHandler;
    internal bool finished;

    // Advances the tween by dt seconds; returns false once it is finished.
    internal abstract bool Tick(float dt);

    public void destroy()
    {
        finished = true;
    }

    // Yields each frame until the tween completes or is destroyed.
    public IEnumerator waitForCompletion()
    {
        while (!finished)
        {
            yield return null;
        }
    }

    protected void Complete()
    {
        finished = true;
        if (onCompleteHandler != null)
        {
            onCompleteHandler(this);
        }
    }
}
