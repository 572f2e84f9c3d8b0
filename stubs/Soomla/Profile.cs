// Stand-in for the Soomla.Profile namespace: only named by a using; holds a placeholder type.
namespace Soomla.Profile
{
	internal class ProfilePlaceholder
	{
	}
}
