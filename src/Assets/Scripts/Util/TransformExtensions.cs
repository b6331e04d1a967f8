using UnityEngine;

public static class TransformExtensions
{
	// depth-first search of the whole subtree; null when no descendant has that name
	public static Transform FindChildRecursively(this Transform coTransform, string strName)
	{
		for(int i = 0; i < coTransform.childCount; ++i)
		{
			Transform coChild = coTransform.GetChild(i);
			if(coChild.name == strName)
			{
				return coChild;
			}
			Transform coFound = coChild.FindChildRecursively(strName);
			if(coFound)
			{
				return coFound;
			}
		}
		return null;
	}
}
