/*
 * Gives an explosion's particles random start colours chosen between two given colours, which
 * Enemy sets to its own colour.
 */
using UnityEngine;

public class ExplosionColours : MonoBehaviour
{

    [SerializeField] ParticleSystem particles;
    ParticleSystem.MinMaxGradient gradient;
    public void SetColors(Color color1, Color color2) {
        ParticleSystem.MainModule psmain = particles.main;
        gradient.mode = ParticleSystemGradientMode.TwoColors;
        gradient.colorMin = color1;
        gradient.colorMax= color2;
        psmain.startColor = gradient;
    }
   
}
