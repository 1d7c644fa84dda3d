// Stand-in for 2D Toolkit (tk2d): sprites, text meshes, animators and UI buttons that keep plain state, no rendering.
using UnityEngine;

public class tk2dSpriteCollectionData : MonoBehaviour { }

public class tk2dSpriteCollection : MonoBehaviour { public tk2dSpriteCollectionData spriteCollection; }

public class tk2dSpriteDefinition { public string name; }

public abstract class tk2dBaseSprite : MonoBehaviour
{
    [SerializeField] Color _color = Color.white;
    [SerializeField] Vector3 _scale = Vector3.one;
    [SerializeField] string _spriteName = "";
    [SerializeField] bool _flipX;
    [SerializeField] int _sortingOrder;
    [SerializeField] tk2dSpriteCollectionData _collection;

    public Color color { get => _color; set => _color = value; }
    public Vector3 scale { get => _scale; set => _scale = value; }
    public bool FlipX { get => _flipX; set => _flipX = value; }
    public int SortingOrder { get => _sortingOrder; set => _sortingOrder = value; }
    public tk2dSpriteCollectionData Collection { get => _collection; set => _collection = value; }
    /// <summary>
    /// Each read builds a fresh definition that holds only the last name given to SetSprite. In
    /// tk2d itself, the definition comes from the sprite collection.
    /// </summary>
    public tk2dSpriteDefinition CurrentSprite => new tk2dSpriteDefinition { name = _spriteName };
    /// <summary>
    /// This accepts any name and always returns true. tk2d's SetSprite returns false when the
    /// collection has no sprite by that name.
    /// </summary>
    public bool SetSprite(string spriteName) { _spriteName = spriteName; return true; }
}

public class tk2dSprite : tk2dBaseSprite { }

public class tk2dSlicedSprite : tk2dBaseSprite
{
    [SerializeField] Vector2 _dimensions;
    public Vector2 dimensions { get => _dimensions; set => _dimensions = value; }
}

public class tk2dTextMesh : MonoBehaviour
{
    [SerializeField] string _text = "";
    [SerializeField] Color _color = Color.white;
    public string text { get => _text; set => _text = value; }
    public Color color { get => _color; set => _color = value; }
}

public class tk2dSpriteAnimation : MonoBehaviour { }

public class tk2dSpriteAnimator : MonoBehaviour
{
    [SerializeField] tk2dSpriteAnimation library;

    public tk2dSpriteAnimation Library { get => library; set => library = value; }
    public tk2dBaseSprite Sprite => GetComponent<tk2dBaseSprite>();
    /// <summary>
    /// Play and Stop do nothing here and no clip is looked up, unlike tk2d, which drives the sprite
    /// through its animation clips.
    /// </summary>
    public void Play() { }
    public void Play(string name) { }
    public void Stop() { }
}

public class tk2dCamera : MonoBehaviour
{
    public Rect ScreenExtents
    {
        get
        {
            var cam = GetComponent<Camera>();
            float h = cam != null ? cam.orthographicSize * 2f : Screen.height, w = h * Screen.width / Screen.height;
            return new Rect(-w / 2f, -h / 2f, w, h);
        }
    }
}

public class tk2dUIItem : MonoBehaviour
{
    /// <summary>Stand-in wiring of the scene's button: object and method name that a click sends.</summary>
    public GameObject sendMessageTarget;
    public string clickMethodName;

    public void SimulateClick()
    {
        if (sendMessageTarget != null && !string.IsNullOrEmpty(clickMethodName)) sendMessageTarget.SendMessage(clickMethodName, SendMessageOptions.DontRequireReceiver);
    }
}

public class tk2dUITweenItem : MonoBehaviour { }
