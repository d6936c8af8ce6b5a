/*
 * A property attribute recording an argument type, which defaults to object when none is given.
 */
using UnityEngine;
using System;
using RalteNex;


public class ScriptEventAttribute : PropertyAttribute {

public ScriptEventAttribute(Type argument) {
	Argument = argument;
}

public ScriptEventAttribute() {
	Argument = typeof(object);
}

public Type Argument { get; private set; }

}
