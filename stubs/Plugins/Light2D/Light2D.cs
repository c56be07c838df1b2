// Stand-in for the 2D lighting toolkit's Light2D component: a plain stand-in; the game only names the type (Light2DEvent).
using UnityEngine;

public class Light2D : MonoBehaviour
{
}
