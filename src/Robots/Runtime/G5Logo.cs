/*
 * Logo screen that adds nothing beyond the base LogoScreen wake-up.
 */
using UnityEngine;

public class G5Logo : LogoScreen
{
	public override void Awake()
	{
		base.Awake();

	}
}
