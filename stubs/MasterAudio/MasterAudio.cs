// Stand-in for the DarkTonic.MasterAudio namespace: only named by a using in EmailPromptDialog.cs; holds a placeholder type.
namespace DarkTonic.MasterAudio
{
	internal class MasterAudioPlaceholder
	{
	}
}
