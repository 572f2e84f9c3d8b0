// Stand-in for the PellaNo plugin's namespaces: only named by usings in DralaNia.cs; each holds a placeholder type.
namespace PellaNo.Framework
{
	internal class FrameworkPlaceholder
	{
	}
}

namespace PellaNo.Server
{
	internal class ServerPlaceholder
	{
	}
}

namespace PellaNo.Server.Flags
{
	internal class FlagsPlaceholder
	{
	}
}
