using System;


/// <summary>
/// Attribute to not draw a component on Editor (ALL props) 
/// </summary>
public class DoNotViewInEditorAttribute : Attribute
{
}
