/*
 * Tells every active character in the list to switch to its scream animation; inactive ones are
 * skipped, and each active one must carry a MenuCharacter component.
 */
using DarkTonic.MasterAudio;
using UnityEngine;
using System.Collections.Generic;

public class ScreamAnimation : MonoBehaviour
{
    public List<GameObject> Characters = new List<GameObject>();

    public void TriggerScreamAnim()
    {
        for(int i = 0; i < Characters.Count; i++)
        {
            if(Characters[i].activeSelf)
            {
                Characters[i].GetComponent<MenuCharacter>().ChangeToScreamAnim();
            }
        }
    }
    
}
