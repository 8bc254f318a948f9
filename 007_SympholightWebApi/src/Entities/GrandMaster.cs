/*
 * Holds a single grand master opacity for IGrandmaster; unlike the wrapper entities it stores its
 * own value, which is 0 when built without arguments.
 */
using System.ComponentModel;
using System.Diagnostics;
using Torverex.Contracts;

namespace SympholightWebApi.Entities;

public class GrandMaster : IGrandmaster
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private float _opacity = 0f;

	[ReadOnly(false)]
	public float Opacity
	{
		get
		{
			return _opacity;
		}
		set
		{
			_opacity = value;
		}
	}

	public GrandMaster()
	{
	}

	public GrandMaster(float opacity)
	{
		Opacity = opacity;
	}
}
