/*
 * Lists the brick shapes; Environment.GetBrickMesh gives a mesh for each except None.
 */
namespace Rennotra.Stuff {

	public enum BrickType { Whole, TwoCorner, BigCorner, SmallCorner, None }
}
