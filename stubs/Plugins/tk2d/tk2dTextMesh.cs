// Stand-in for 2D Toolkit's tk2dTextMesh, tk2dFontData and tk2dFontChar.
using System;
using UnityEngine;

[Serializable]
public class tk2dFontChar
{
    public float advance;
}

// Kept on a prefab named "<Font>data" and loaded with Resources.Load, as FontSetter does.
public class tk2dFontData : MonoBehaviour
{
    public float lineHeight = 1f;
    public tk2dFontChar[] chars = new tk2dFontChar[0];

    // A character the font does not hold advances half a line.
    public float Advance(char c)
    {
        return c < chars.Length && chars[c] != null ? chars[c].advance : lineHeight * 0.5f;
    }
}

// The text shows after Commit: it lays the text out in lines from the top left of the object,
// and its mesh bounds (and so its renderer's) span the laid-out text.
public class tk2dTextMesh : MonoBehaviour
{
    [SerializeField] private string _text = string.Empty;
    [SerializeField] private Color _color = Color.white;
    [SerializeField] private Color _color2 = Color.white;
    [SerializeField] private bool _useGradient;
    [SerializeField] private Vector3 _scale = Vector3.one;
    [SerializeField] private tk2dFontData _font;
    [SerializeField] private int _sortingOrder;
    private int meshOwner;

    public string text
    {
        get { return _text; }
        set { _text = value ?? string.Empty; }
    }

    public Color color
    {
        get { return _color; }
        set { _color = value; }
    }

    public Color color2
    {
        get { return _color2; }
        set { _color2 = value; }
    }

    public Color colorCommit
    {
        get { return _color; }
        set
        {
            _color = value;
            Commit();
        }
    }

    public bool useGradient
    {
        get { return _useGradient; }
        set { _useGradient = value; }
    }

    public Vector3 scale
    {
        get { return _scale; }
        set { _scale = value; }
    }

    public tk2dFontData font
    {
        get { return _font; }
        set { _font = value; }
    }

    public int SortingOrder
    {
        get { return _sortingOrder; }
        set { _sortingOrder = value; }
    }

    void Start()
    {
        Commit();
    }

    public void Commit()
    {
        float lineHeight = _font != null ? _font.lineHeight : 1f;
        string[] lines = _text.Split('\n');
        float width = 0;
        foreach (string line in lines)
        {
            float w = 0;
            foreach (char c in line)
            {
                w += _font != null ? _font.Advance(c) : lineHeight * 0.5f;
            }
            width = Mathf.Max(width, w);
        }
        Vector3 size = new Vector3(width * Mathf.Abs(_scale.x), lines.Length * lineHeight * Mathf.Abs(_scale.y), 0);
        MeshFilter filter = GetComponent<MeshFilter>();
        if (filter == null)
        {
            filter = gameObject.AddComponent<MeshFilter>();
        }
        if (GetComponent<MeshRenderer>() == null)
        {
            gameObject.AddComponent<MeshRenderer>();
        }
        // A copy made with Instantiate shares the original's mesh until it builds its own.
        if (filter.sharedMesh == null || meshOwner != GetInstanceID())
        {
            filter.sharedMesh = new Mesh();
            meshOwner = GetInstanceID();
        }
        filter.sharedMesh.bounds = new Bounds(new Vector3(size.x * 0.5f, -size.y * 0.5f, 0), size);
    }
}
