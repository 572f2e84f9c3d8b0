// Stand-in for the FullSerializer namespace: only named by a using in RatingSchedule.cs; holds a placeholder type.
namespace FullSerializer
{
	internal class FullSerializerPlaceholder
	{
	}
}
