// Stand-in for Vectrosity: the game only declares an unused `VectorLine` field (SimpleSeeker), so the namespace holds that type,
// empty; no line is ever made or drawn.
namespace Vectrosity
{
	public class VectorLine
	{
	}
}
