// Stand-in for 2D Toolkit's tk2dButton: the sprite names, sounds and scale the game's menus read.
using UnityEngine;

public class tk2dButton : MonoBehaviour
{
    public string buttonDownSprite = string.Empty;
    public string buttonUpSprite = string.Empty;
    public string buttonPressedSprite = string.Empty;
    public AudioClip buttonDownSound;
    public AudioClip buttonUpSound;
    public AudioClip buttonPressedSound;
    public float targetScale = 1.1f;
}
