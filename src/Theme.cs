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
    /// A random tile material.
    /// </summary>
    public Material Random
    {
        get
        {
            if (materials == null)
            {
                materials = new Material[tileColours.Length];
                for (int i = 0; i < materials.Length; i++)
                {
                    materials[i] = new Material(Shader.Find("Standard"));
                    materials[i].name = name + " " + i;
                    materials[i].SetColor("_Color", tileColours[i]);
                }
            }
            return materials.Random();
        }
    }

    public Color BackgroundColor
    {
        get { return backgroundColour; }
    }
}
