// Stand-in for 2D Toolkit's tk2dBaseSprite, tk2dSprite, tk2dSlicedSprite and tk2dClippedSprite.
using UnityEngine;

public class tk2dBaseSprite : MonoBehaviour
{
    [SerializeField] private tk2dSpriteCollectionData collection;
    [SerializeField] private int _spriteId;
    [SerializeField] private Color _color = Color.white;
    [SerializeField] private Vector3 _scale = Vector3.one;
    [SerializeField] private int _sortingOrder;

    public tk2dSpriteCollectionData Collection
    {
        get { return collection; }
        set { collection = value; }
    }

    /// <summary>
    /// Setting the sprite, color or scale only stores the value here; 2D Toolkit also rebuilds the
    /// sprite's mesh.
    /// </summary>
    public int spriteId
    {
        get { return _spriteId; }
        set { _spriteId = value; }
    }

    public Color color
    {
        get { return _color; }
        set { _color = value; }
    }

    public Vector3 scale
    {
        get { return _scale; }
        set { _scale = value; }
    }

    public int SortingOrder
    {
        get { return _sortingOrder; }
        set { _sortingOrder = value; }
    }

    public void SetSprite(string spriteName)
    {
        // An unknown name silently selects sprite 0 here; 2D Toolkit logs an error and leaves the
        // sprite as it was.
        spriteId = GetSpriteIdByName(spriteName);
    }

    public void SetSprite(tk2dSpriteCollectionData newCollection, int newSpriteId)
    {
        collection = newCollection;
        spriteId = newSpriteId;
    }

    public int GetSpriteIdByName(string name)
    {
        return collection == null ? 0 : collection.GetSpriteIdByName(name);
    }

    public tk2dSpriteDefinition GetCurrentSpriteDef()
    {
        if (collection == null || _spriteId < 0 || _spriteId >= collection.spriteDefinitions.Length)
        {
            return null;
        }
        return collection.spriteDefinitions[_spriteId];
    }
}

public class tk2dSprite : tk2dBaseSprite
{
}

public class tk2dSlicedSprite : tk2dBaseSprite
{
    public float borderLeft;
    public float borderBottom;
    public float borderRight;
    public float borderTop;

    public void SetBorder(float left, float bottom, float right, float top)
    {
        borderLeft = left;
        borderBottom = bottom;
        borderRight = right;
        borderTop = top;
    }
}

public class tk2dClippedSprite : tk2dBaseSprite
{
    [SerializeField] private Rect _clipRect = new Rect(0, 0, 1, 1);

    public Rect ClipRect
    {
        get { return _clipRect; }
        set { _clipRect = value; }
    }
}
