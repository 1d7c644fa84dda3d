/*
 * Switches between two credit pages: OnEnable resets to page one, ToggleDisplay flips the page
 * number, and Update activates exactly one page every frame.
 */
using UnityEngine;

public class CreditsDisplay : MonoBehaviour
{

    public GameObject display1;
    public GameObject display2;
    public int display = 1;

    void OnEnable()
    {
        display = 1;
    }

    void Update()
    {
        if (display == 1)
        {
            display1.SetActive(true);
            display2.SetActive(false);
        }
        else
        {
            display1.SetActive(false);
            display2.SetActive(true);
        }
    }

    public void ToggleDisplay()
    {
        if (display == 1)
        {
            display = 2;
        }
        else
        {
            display = 1;
        }
    }
}
