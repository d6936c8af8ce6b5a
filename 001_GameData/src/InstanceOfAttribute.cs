/*
 * Marks an object field that must hold something of the given type (for example an interface a
 * component implements); the inspector checks what is dropped there.
 */
using System;
using UnityEngine;

public class InstanceOfAttribute : PropertyAttribute
{
	public InstanceOfAttribute(Type type)
	{
	}
}
