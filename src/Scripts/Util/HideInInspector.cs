using System;


/// <summary>
/// Attribute to not draw a field in the inspector
/// </summary>
public class HideInInspector : Attribute

{
}
