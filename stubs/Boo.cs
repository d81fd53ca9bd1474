// Stand-in for Boo's runtime (Boo.Lang.Runtime), which NuGet does not serve: the one operator the
// scripts compiled from Boo call.
namespace Boo.Lang.Runtime
{
	public static class RuntimeServices
	{
		public static string op_Addition(string lhs, string rhs)
		{
			return lhs + rhs;
		}
	}
}
