/*
 * Tags one property with a key enumerator name and an optional dependent one, null unless set.
 */
using System;

[AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
public class IndexPropertyAttribute : Attribute
{
    public string KeyEnumerator = null;
    public string DependedKeyEnumerator = null;

    public IndexPropertyAttribute(string KeyEnumerator)
    {
        this.KeyEnumerator = KeyEnumerator;
    }
}
