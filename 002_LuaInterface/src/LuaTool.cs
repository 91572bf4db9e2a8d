/*
 * Returns 1 when ani holds an animation state called name, otherwise 0.
 */
using UnityEngine;

public class LuaTool
{
	public static int HasAni(Animation ani,string name)
	{
		if (ani == null || string.IsNullOrEmpty(name))
			return 0;
		if (ani[name] != null)
			return 1;
		return 0;
	}
}
