using UnityEngine;

/// <summary>
/// A level look: tile colours (made into materials on first use) and the camera background colour.
/// </summary>
public class Theme : ScriptableObject
{
    [SerializeField]
    private Color[] tileColours = new Color[0];
    [SerializeField]
    private Color backgroundColour = Color.black;

    private Material[] materials;

    /// <summary>
    /// A random tile material; null when the theme has no colours.
    /// </summary>
    public Material Random
    {
        get
        {
            if (materials == null || materials.Length != tileColours.Length)
            {
                materials = new Material[tileColours.Length];
                for (int i = 0; i < materials.Length; i++)
                {
                    materials[i] = new Material(Shader.Find("Standard"));
                    materials[i].name = name + " " + i;
                    materials[i].SetColor("_Color", tileColours[i]);
                }
            }
            return materials.Length == 0 ? null : materials[UnityEngine.Random.Range(0, materials.Length)];
        }
    }

    public Color BackgroundColor
    {
        get { return backgroundColour; }
    }
}
