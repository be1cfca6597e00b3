// Stand-in for the asset library's HUDFPS script (a frames-per-second display). The game only
// switches it off through `enabled`, so it holds nothing else.
using UnityEngine;

public class HUDFPS : MonoBehaviour {
}
