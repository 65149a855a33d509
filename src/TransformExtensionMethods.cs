/*
 * Finds a descendant by exact name, depth-first: each child is checked, then its whole subtree,
 * before the next sibling. Returns null when nothing matches.
 */
using UnityEngine;

public static class TransformExtensionMethods {

	public static Transform FindDeepChild(this Transform parent, string name){
		foreach(Transform child in parent){
            if (child.name == name)
            {
                return child;
            }

            Transform found = child.FindDeepChild(name);
            if (found != null)
            {
                return found;
            }
		}
		return null;
	}

}
