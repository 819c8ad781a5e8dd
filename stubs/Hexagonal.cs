// Stand-in for the outside Hexagonal.Math helper that GetHex calls; no package registry serves it.
// It gives the two legs of the right triangle cut from a regular hexagon of edge side.
namespace Hexagonal {
	public static class Math {
		/// <summary>The short leg: side · sin 30°.</summary>
		public static float CalculateH(float side) {
			return (float)(System.Math.Sin(System.Math.PI / 6.0) * side);
		}

		/// <summary>The long leg: side · cos 30°.</summary>
		public static float CalculateR(float side) {
			return (float)(System.Math.Cos(System.Math.PI / 6.0) * side);
		}
	}
}
