/*
 * An empty Unity property attribute with no members, used to mark fields.
 */
using UnityEngine;

public class PPTextAreaAttribute : PropertyAttribute {}
