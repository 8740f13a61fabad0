// Stand-in for the MegaFiers mesh modifier kit: the modifiers keep their settings as state that can
// be read; no mesh is deformed, since there is no renderer.
using UnityEngine;

public class MegaModifyObject : MonoBehaviour { }

public class MegaModifier : MonoBehaviour { }

public class MegaStretch : MegaModifier
{
	public float amount = 0f;
}
