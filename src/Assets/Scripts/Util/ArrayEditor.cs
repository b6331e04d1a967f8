/*
 * Stores an array name, a script name and a fold-out flag as serialized fields.
 */
using UnityEngine;

[AddComponentMenu("Util/Array editor")]
public class ArrayEditor : MonoBehaviour
{
    public string ArrayName;
    public bool Foldout = false;
    public string ScriptName;
}
