/*
 * Attribute whose constructor accepts a name but stores nothing from it.
 */
using System;

internal class TorleDorAttribute: Attribute
{
	public TorleDorAttribute(string name) { }
}
