// The spline paths monsters, waves and cameras walk (RNS).
using UnityEngine;
using Xunit;

public class SplineTests : Game
{
	/// <summary>
	/// Children are created and positioned before AddComponent&lt;RNS&gt;, so the path's nodes
	/// already exist when the component is attached.
	/// </summary>
	private static RNS Path(params Vector3[] points)
	{
		GameObject go = new GameObject("Path");
		foreach (Vector3 p in points)
		{
			GameObject node = new GameObject("node");
			node.transform.parent = go.transform;
			node.transform.position = p;
		}
		return go.AddComponent<RNS>();
	}

	[Fact]
	public void PathRunsThroughItsNodesByDistance()
	{
		RNS rns = Path(new Vector3(0, 0, 0), new Vector3(10, 0, 0), new Vector3(10, 0, 10));
		// The length is the sum of the legs: 10 along x plus 10 along z gives 20, checked to three
		// decimals.
		Assert.Equal(20, rns.MaxDistance, 3);
		Assert.Equal(Vector3.zero, rns.GetPosition(0));
		Assert.Equal(new Vector3(10, 0, 10), rns.GetPosition(1));
		// The argument is a fraction of the length, not of the node count: 0.5 of 20 is 10 along
		// the path, which is the corner at (10, 0, 10)'s predecessor, (10, 0, 0).
		Vector3 middle = rns.GetPosition(0.5f);
		Assert.Equal(10, middle.x, 1);
		Assert.Equal(0, middle.z, 1);
	}

	[Fact]
	public void PathClampsOutsideItsEnds()
	{
		RNS rns = Path(new Vector3(0, 0, 0), new Vector3(0, 0, 5));
		Assert.Equal(Vector3.zero, rns.GetPosition(-0.5f));
		Assert.Equal(new Vector3(0, 0, 5), rns.GetPosition(2));
		// Only a range is checked for the midpoint's z: 2 to 3.5 around the 2.5 a straight line
		// would give.
		Vector3 middle = rns.GetPosition(0.5f);
		Assert.Equal(0, middle.x, 3);
		Assert.InRange(middle.z, 2, 3.5f);
	}

	[Fact]
	public void AngleAndZoomFollowThePath()
	{
		RNS rns = Path(new Vector3(0, 0, 0), new Vector3(0, 0, 5));
		rns.StartAngle = 10; rns.EndAngle = 30;
		rns._StartOrthographicSize = 4; rns._EndOrthographicSize = 8;
		// Halfway along, both values sit midway between their ends: (10 + 30) / 2 = 20 degrees and
		// (4 + 8) / 2 = 6.
		Assert.Equal(20, rns.GetAngle(0.5f), 3);
		Assert.Equal(6, rns.GetOrtographic(0.5f), 3);
	}
}
