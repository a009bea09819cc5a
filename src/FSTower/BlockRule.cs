/*
 * Plain rule data for one block type, with related type lists.
 */
namespace FSTower
{
	class BlockRule
	{
		public BlockType mainType;
		public BlockType[] connectableTypes;
		public BlockType[] eatableTypes;

		/// <summary>
		/// Starts at 3 through an implicit conversion from int.
		/// </summary>
		public AntiCheatTools.ProtectedTypes.intProtected mergeCount = 3;
	}
}
