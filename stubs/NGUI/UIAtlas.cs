// Stand-in for the NGUI library: UIAtlas, the sprite sheet that sprites name their sprites in.
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
}
