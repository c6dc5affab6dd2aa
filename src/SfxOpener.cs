/*
 * On Start, sets GameManager's isPlaying flag, which switches on the current map's audio.
 */
using UnityEngine;
using UnityEngine.UI;

public class SfxOpener : MonoBehaviour
{
    void Start()
    {
        FindAnyObjectByType<GameManager>().isPlaying = true;
    }
}
