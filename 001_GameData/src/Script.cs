/*
 * An empty MonoBehaviour type with no members of its own.
 */
using UnityEngine;
using RalteNex;


public class Script : MonoBehaviour {
}
